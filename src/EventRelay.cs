/*
 * Gives animation events three entry points. Each forwards its configured message name either up
 * to this object and its ancestors or only to this object's components. Because receivers are not
 * required, a name nobody handles is silently dropped. All three names default to "LoadLevel".
 */
using UnityEngine;

public class EventRelay : MonoBehaviour {
	public bool sendToParent = true;
	public string eventToSend = "LoadLevel";
	public string event2ToSend = "LoadLevel";
	public string event3ToSend = "LoadLevel";
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Animation events call this by method name, so renaming it breaks those events. The same
	/// applies to animEvent2 and animEvent3.
	/// </summary>
	public void animEvent(){
		if (sendToParent == true){
			SendMessageUpwards (eventToSend, SendMessageOptions.DontRequireReceiver);
		}else{
	        SendMessage (eventToSend, SendMessageOptions.DontRequireReceiver);	
		
		}
	}
	
	public void animEvent2(){
		if (sendToParent == true){
			SendMessageUpwards (event2ToSend, SendMessageOptions.DontRequireReceiver);
		}else{
	        SendMessage (event2ToSend, SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	public void animEvent3(){
		if (sendToParent == true){
			SendMessageUpwards (event3ToSend, SendMessageOptions.DontRequireReceiver);
		}else{
	        SendMessage (event3ToSend, SendMessageOptions.DontRequireReceiver);	
		}
	}
}
