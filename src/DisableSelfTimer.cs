using UnityEngine;

public class DisableSelfTimer : MonoBehaviour {
	public float timer = 10f;
	private float curTimer;
	// Use this for initialization
	void Start () {
		curTimer = timer;
	}
	
	// Update is called once per frame
	void Update () {
	
		curTimer -= Time.deltaTime;
		if (curTimer < 0){
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Restarts the countdown on every re-enable, so an object reused after hiding gets the full
	/// time again.
	/// </summary>
	void OnEnable(){
		curTimer = timer;
	}
}
