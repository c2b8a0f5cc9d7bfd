/*
 * Sets the named initial-pose bool on this object's Animator once at start. After that,
 * numeric-keypad presses (8, 2, 6, 4) step two push values within -1 to 1, keypad 5 resets both,
 * and each frame the values are written to the Animator floats y_push and x_push.
 */
using UnityEngine;

public class BoxLatticeSetInitPose : MonoBehaviour {
    protected Animator anim;

      
    public string InitPoseName; 
    private float x_push =0 ;
	private float y_push = 0;
    void Start () {

        anim = GetComponent<Animator>();

        // Only a null name reaches the else branch; an empty string is passed on to SetBool.
        if (InitPoseName != null)
        {
            anim.SetBool(InitPoseName, true);
        }
        else
        {
            print("no init pose set, fix that shit brah!");

        }
    }
	
    
	void Update () {
		
		bool p_Up = Input.GetKeyDown(KeyCode.Keypad8);
		bool p_Down = Input.GetKeyDown(KeyCode.Keypad2);
		bool p_Right = Input.GetKeyDown(KeyCode.Keypad6);
		bool p_Left = Input.GetKeyDown(KeyCode.Keypad4);
		bool p_Reset = Input.GetKeyDown(KeyCode.Keypad5);
		
		if(p_Up == true){
			// Each key press moves a value by one step and clamps it, so pressing Up at 1 leaves
			// it at 1.
			y_push = Mathf.Clamp(y_push+1,-1,1);	
		}
		if(p_Down == true){
			y_push = Mathf.Clamp(y_push-1,-1,1);	
		}
		if(p_Right == true){
			x_push = Mathf.Clamp(x_push+1,-1,1);	
		}
		if(p_Left == true){
			x_push = Mathf.Clamp(x_push-1,-1,1);
		}
		if(p_Reset == true){
			y_push = 0f;
			x_push = 0f;
		}
		
		anim.SetFloat("y_push",y_push);
		anim.SetFloat("x_push",x_push);
	}
}
