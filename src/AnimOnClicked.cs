/*
 * Turns clicks, touches or mouse hovering on this object's collider into animation parameters on
 * the Animators found below this object, or below the root when sendToRoot is set. It also sends a
 * "Clicked" message to each legacy Animation component found the same way. Update and the OnMouse
 * callbacks only raise setTrigger, and LateUpdate consumes it and clears it, so each detected
 * input acts for one frame. In bool mode, canTrigger acts as a latch: it stops the bool from being
 * set again until a mouse release, a mouse exit or a touch dragged off the collider re-arms it.
 */
using UnityEngine;

public class AnimOnClicked : MonoBehaviour {
	private Animator[] anim;
	private Animation[] animL;
	private AnimatorStateInfo animStateInfo ;
	private bool setTrigger=false;
	private bool canTrigger=true;
	
	public bool sendNormalizedTime;
	public string animTriggerName = "clicked";
	public int layerIndex=0;
	public bool sendToRoot;
	public bool triggerIsBool;
	
	public bool useOnMouseDown;
	public bool useOnMouseOver;
	
	// Use this for initialization
	void Start () {
		if (sendToRoot){
			anim = transform.root.GetComponentsInChildren<Animator>();

			animL = transform.root.GetComponentsInChildren<Animation>();
		}else{
			anim = GetComponentsInChildren<Animator>();
			animL = GetComponentsInChildren<Animation>();
		}
	}
	
	
	// Update is called once per frame
	void Update () {
		
		// Only single-touch input is read. With useOnMouseDown off, a touch fires on its Began
		// phase if its ray hits this collider within 100 units. With it on, a moving touch fires
		// while over the collider and re-arms canTrigger once dragged off.
		if( Input.touchCount == 1 ) //for touch pressing
		{
		    if( useOnMouseDown == false ) //using touch down event if the object has this collider
		    {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {   // on touch down
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    RaycastHit hit = new RaycastHit();
                    if (GetComponent<Collider>() && GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
                    {
                        setTrigger = true;
                    }
                }
            }
            else //if mouse down option is set we have to check collision with current position
            {          
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {   // on touch moved
                    Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                    RaycastHit hit = new RaycastHit();
                    if (GetComponent<Collider>() && GetComponent<Collider>().Raycast(ray, out hit, 100.0f))
                    {
                        setTrigger = true;
                    }
                    else
                    {
                         canTrigger = true;
                    }
                }
            }
		}
		
		// Each Animator must have a float parameter named currentTime. The integer part of
		// normalizedTime counts completed loops, so 2.25 means a quarter of the way into the third
		// loop.
		if (sendNormalizedTime == true & anim != null){
			foreach (Animator _anim in anim){
				animStateInfo = _anim.GetCurrentAnimatorStateInfo(layerIndex);
				
				_anim.SetFloat("currentTime",animStateInfo.normalizedTime);
			}
		}

	}
	
	void OnMouseDown(){
		setTrigger = true;
	}
	void OnMouseUp(){
		canTrigger = true;
	}
	void OnMouseExit(){
		canTrigger = true;
	}
	void OnMouseOver(){

		// With useOnMouseDown, holding the left button over the collider raises the trigger on
		// every frame. With useOnMouseOver, hovering alone does.
		if (useOnMouseDown == true && Input.GetMouseButton(0)){
			setTrigger = true;
		}
		if (useOnMouseOver == true){
			setTrigger = true;
		}
	}
	
	void LateUpdate () {
		
		if (triggerIsBool == true){
			// Trace of a held press: in the first frame setTrigger and canTrigger are both true,
			// so this is skipped and the bool is set below. In the next frame canTrigger is false,
			// so the bool is cleared here. It stays off until canTrigger is re-armed.
			if ((setTrigger == false || canTrigger == false) && anim != null){
				foreach (Animator _anim in anim){
					if (_anim.GetBool(animTriggerName) == true){
						_anim.SetBool(animTriggerName,false);
					}
				}
			}
			
		}
		
		// Trigger mode ignores canTrigger, so a held or hovering input fires SetTrigger on every
		// frame.
		if (setTrigger == true && triggerIsBool == false){
			if (anim != null){
				foreach (Animator _anim in anim){
					_anim.SetTrigger(animTriggerName);
				}
			}
		}
		// canTrigger is only cleared when the Animator array exists.
		if (setTrigger == true && triggerIsBool == true && canTrigger == true){
			if (anim != null){
				foreach (Animator _anim in anim){
					_anim.SetBool(animTriggerName,true);
				}
				canTrigger = false;
			}
		}
		
		//send this to old animation system
		if (setTrigger == true){
			if (animL != null){
				foreach (Animation _animL in animL){
					_animL.transform.SendMessage("Clicked", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		// Cleared every frame, so the next frame fires only if input raises the flag again.
		setTrigger = false;
	}
}
