using UnityEngine;

/// <summary>
/// Sets levelDone on this animator when GridLogic reports the level finished; with no GridLogic
/// object it never fires.
/// </summary>
public class CrittersBoolOnLevelDone : MonoBehaviour {
	private Animator anim;
	private GameObject gridlogic;
	
	// Use this for initialization
	void Start () {
		gridlogic = GameObject.Find("GridLogic");
		anim = gameObject.GetComponent<Animator>();
		
		if(gridlogic != null){
			gridlogic.GetComponent<GridLogic>().FinnishedLevel += SetBool;
			
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void SetBool(){
		
		anim.SetBool("levelDone",true);
		
	}
}
