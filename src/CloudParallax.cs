using UnityEngine;

/// <summary>
/// Moves an object with camera parallax scaled by its depth, or scrolls it at a constant speed,
/// wrapping between leftBound and rightBound.
/// </summary>
public class CloudParallax : MonoBehaviour {
	private Vector3 startPos;
	private Vector3 scrollOffset;
	public float rightBound = 30f; 			//bounds of repeating
	public float leftBound = -10f; //bounds of repeating
	public bool onlyHorizontalParallax;
	public bool scrollOnly; //if set to true no parallex, will use scroll speed
	public float scrollSpeed;
	public bool scrollLeft;
	public bool disableWrap; //disables the leftBound-rightBound wrapping
	private float verticalCenter = 5f;
	private  Vector3 camPosXY = Vector3.zero;
	private Vector3 gridLogicSize = Vector3.zero;
	private Vector3 gridLogicCenter = Vector3.zero;
	private float newScrollSpeed;
	private Vector3 newPos;

	private float depth;


	void Start () {
		GameObject gLogic = GameObject.Find("GridLogic");
		if(gLogic != null){

			verticalCenter = gLogic.GetComponent<Collider>().bounds.center.y;
		}
		// Parallax is measured from this point, so the camera there leaves the object at its start
		// position.
		gridLogicCenter = new Vector3((rightBound + leftBound)*.5f, verticalCenter, 0f); 

		startPos = transform.localPosition;
		// Deeper objects (larger z) move more with the camera; z = 20 gives a factor of 2.
		depth = transform.position.z * 0.1f;
		// Speed drops as z grows and is zero once z reaches scrollSpeed; scrollSpeed 5 at z = 2
		// gives 0.03 per fixed step.
		newScrollSpeed = Mathf.Clamp(scrollSpeed - transform.position.z, 0, scrollSpeed)*0.01f;
		if(scrollLeft){
			newScrollSpeed = newScrollSpeed * -1f;
		}
	}


	void FixedUpdate()
	{
		// The 1-unit margin past each bound keeps a wrapped object from flipping back at once.
		// With wrapping disabled, movement stops past the margin.
		if(startPos.x < leftBound-1){ //if out of screen
			if(!disableWrap){
				startPos.x = rightBound; //move back
			}
		}
		else if(startPos.x > rightBound +1){
			if(!disableWrap){
				startPos.x = leftBound; //move back
			}
		}
		else{
			startPos.x += newScrollSpeed;
		}
	}

	void LateUpdate()
	{
		if(scrollOnly){
			newPos = startPos; //so they'll be ale to scroll and also allow wrapping at the same time.
		}
		else{
			camPosXY = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0f) - gridLogicCenter;   	
			//lateral Parallax
			if(onlyHorizontalParallax){
				camPosXY.y = 0f;
			}
			//parallax clould as a funtion of sceen center, depth, and start pos
			newPos = startPos + (camPosXY * depth);

		}
		transform.localPosition = newPos; //new position
	}
}
