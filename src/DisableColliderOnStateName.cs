/*
 * Each frame, disables the collider while the Animator's current state on layer 0 matches
 * stateName, and re-enables it for any other state.
 */
using UnityEngine;

public class DisableColliderOnStateName : MonoBehaviour {
	public Animator anim;
	public Collider col;
	public string stateName;
	private int stateNameHash;
	
	// Use this for initialization
	void Start () {
		// When no collider is assigned in the inspector, the one on this object is used.
		if (col == null){
		   col = GetComponent<Collider>();   
		}
		stateNameHash = Animator.StringToHash(stateName);
	}
	
	// Update is called once per frame
	void Update () {
		
		// The state is matched by hash only, and the collider's enabled flag is written only when
		// it needs to change.
		if (anim.GetCurrentAnimatorStateInfo(0).nameHash == stateNameHash){
			if (col.enabled == true){
				 col.enabled = false;
			}
		}else{
		    if (col.enabled == false){
				col.enabled = true;
			}
		}
	}
}
