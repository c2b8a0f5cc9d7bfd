using UnityEngine;

/// <summary>
/// Jitters the local position around where it started towards random points of length shakeStrength
/// times weight, picking a new point every frequency seconds.
/// </summary>
public class CameraShaker : MonoBehaviour {
    public float burstStrength = 0.15f;
	public float shakeStrength = 0.15f;
	public float frequency = 0.15f;
	public float duration = 1f;
	public float startTime ;
	public float blendInTime;
	public float blendOutTime;
	private bool blendInDone; //whether we've gotten the minium strength yet
	private float durationTimer;
	private bool durationDone;
	private float startTimer;
	private float blendTimer;
	private float blendOutTimer;
	
	private Vector3 curShakeValue  = Vector3.zero;
	private Vector3 nextTargetVal= Vector3.zero;
	private float speed;
	private float sampleDist;
	private float timer = 0;
	public float weight;
	private Vector3 curPos = Vector3.zero;
	void Start () {
		if(blendInTime == 0){
			blendInTime = 0.001f;
		}
		if(blendOutTime == 0){
			blendOutTime = 0.001f;
		}
		curPos =transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
	
	
	}
	
	void LateUpdate () {
		
			//CALCULATE NEXT SHAKE VALUE
			if(timer >= frequency){
				//old vector
				Vector3 OldVector = nextTargetVal;
				//new vector
				nextTargetVal.x = UnityEngine.Random.Range(-shakeStrength,shakeStrength);
				nextTargetVal.y = UnityEngine.Random.Range(-shakeStrength,shakeStrength);
				
				//normalize and apply strengths	
				nextTargetVal= nextTargetVal.normalized * shakeStrength* weight;
				
				//calculate speed
				float dist = Vector3.Distance(OldVector,  nextTargetVal);
				// Speed is set so the camera reaches the new point in one period; clamping keeps a
				// zero frequency from dividing by zero.
				speed = dist / Mathf.Clamp(frequency,0.001f,10);
				
				timer = 0;
			}	
		
		//if the effect is enabled, or until a stopped shake has settled back
		if(weight != 0 || curShakeValue != Vector3.zero){
			//MOVE CAMERA
		    curShakeValue =  Vector3.MoveTowards(curShakeValue,nextTargetVal, speed*Time.deltaTime );
		    transform.localPosition = (curPos)+curShakeValue;
		}
		
		//SHAKE TIMER	
		timer += Time.deltaTime;
		startTimer += Time.deltaTime;

	}
}
