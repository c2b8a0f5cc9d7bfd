using UnityEngine;

/// <summary>
/// Keeps this object at identity rotation every LateUpdate, after other movement. While attached it
/// also pins the object to attachPoint; Detatch frees it until Attach is called.
/// </summary>
public class CoconutAttacher : MonoBehaviour {
	public Transform attachPoint;
	private bool isAttached = true;
	// Use this for initialization
	void Start () {
		transform.rotation = Quaternion.identity;
	}
	
	void LateUpdate () {
		
		transform.rotation = Quaternion.identity; //dont rotate me BROH!
		
		if(isAttached == true){
			transform.position = attachPoint.position;
		}
	}
	
	public void Attach(){
		
		isAttached = true;
	}
	
	public void Detatch(){
		isAttached = false;
	}
}
