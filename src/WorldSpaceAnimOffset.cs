using UnityEngine;

/// <summary>
/// Offsets animation start time by world position so identical tiles don't animate in lockstep,
/// with optional random states and speeds.
/// </summary>
public class WorldSpaceAnimOffset : MonoBehaviour {

	
	public float blendTreeBlendTime = 0.5f;
	public bool nonLoopingStartState = false;
	public int numberOfStates = 1;

	public float minSpeed = 0.5f;
	public float maxSpeed = 2;

	public bool useRandomState = false;
	public bool useRandomStateBlendTree = false;
	public bool useRandomSpeed = false;


	Animator animator;
	/// <summary>
	/// Captured in Start and reused when replaying the state later.
	/// </summary>
	AnimatorStateInfo curStateInfo; //for some reason, I need to cache this, sometimes at runtime its blank

	float curStateIndex;
	float prevStateIndex;
	private float curStateIndexLerp;

	float startTime;
	
	//cached refs
	bool nonLoopingHasFired;

	//offset animation time for all tilesprites
	float timer;

	// Use this for initialization
	void Start () {
		//This is for the legacy Animation component

		if (GetComponent<Animation>())
		{
			// Position x + y of 5 gives normalized time 0.5.
			GetComponent<Animation>()[GetComponent<Animation>().clip.name].normalizedTime = (transform.position.x + transform.position.y)*.1f;

			if (useRandomSpeed)
			{
				GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = Random.Range(minSpeed, maxSpeed);
			}
		}





		//This is the only logic NEEDED for animator states and trans

		//cache animator reference
		animator = GetComponent<Animator>();

		//for non-looping anims, immediately stop the anim	
		if (nonLoopingStartState && animator) { animator.StopPlayback(); }
		

		if (animator)
		{
			curStateInfo = animator.GetCurrentAnimatorStateInfo(0);


			if (useRandomState)
			{
				// State ids are 1-based: 1..numberOfStates.
				int random = UnityEngine.Random.Range(1,numberOfStates+1);
				animator.SetInteger("stateid", random);


				AnimatorStateInfo stateInfo = animator.GetNextAnimatorStateInfo(0);
				
				// Wrapped to 0..1; the same value doubles as the start delay for non-looping
				// states.
				float offset = Mathf.Repeat((transform.position.x + transform.position.y) * .1f, 1);
				timer = offset;

				if (!nonLoopingStartState)
				{
					animator.Play(stateInfo.nameHash, 0, offset);
				}
				
				
			}

			else if (useRandomStateBlendTree)
			{
				// Int Range gives a blend index in 0..numberOfStates-1.
				curStateIndex = Random.Range(0, numberOfStates);
				curStateIndexLerp = curStateIndex;

				float offset = Mathf.Repeat((transform.position.x + transform.position.y) * .1f, 1);
				timer = offset;

				animator.SetFloat("stateIndex", curStateIndexLerp);

				if (useRandomSpeed)
				{
					animator.speed = Random.Range(minSpeed, maxSpeed);
				}	
				
				animator.Play(curStateInfo.nameHash, 0, offset);

				
			}
			else
			{
				float offset = Mathf.Repeat((transform.position.x + transform.position.y) * .1f, 1);
				timer = offset;

				if (!nonLoopingStartState)
				{
					animator.Play(curStateInfo.nameHash, 0, offset); //use previous stateInfos to maintain timing?
				}
				

			}

			if (useRandomSpeed)
			{
				animator.SetFloat("speed", Random.Range(minSpeed, maxSpeed));
			}

		}
	}

	/// <summary>
	/// Update assumes an Animator is present whenever the blend-tree flag is set.
	/// </summary>
	void Update () {

		if (useRandomStateBlendTree)
		{
			curStateInfo = animator.GetCurrentAnimatorStateInfo(0);

			//once anim has finished
			if (curStateInfo.normalizedTime >= 1)
			{

			    prevStateIndex = curStateIndex;


				int random = UnityEngine.Random.Range(0, 2);

				//pick a new random adjacent stateInfo
				if ((random == 1 && curStateIndex < numberOfStates-1) || (curStateIndex == 0))// already at the bottom loop
				{
					curStateIndex = Mathf.Clamp(curStateIndex + 1, 0, numberOfStates);
				}
				else if (random == 0 || (curStateIndex == numberOfStates-1))// already at the top of the tree
				{
					curStateIndex = Mathf.Clamp(curStateIndex - 1, 0, numberOfStates);
				}




				//reset to 0
				animator.Play(curStateInfo.nameHash, 0, 0); //use previous stateInfos to maintain timing?


				//reset anim time
				startTime = Time.time;
			}


			//blend between to the new state

			if (curStateIndexLerp != curStateIndex)
			{
				float Factor = (Time.time - startTime) / (blendTreeBlendTime);
				// Scaled by animator speed so faster animators finish the blend sooner.
				curStateIndexLerp = Mathf.SmoothStep(prevStateIndex, curStateIndex, Factor*animator.speed); //needs this to interp correctly 
				
				animator.SetFloat("stateIndex", curStateIndexLerp);
				
			}
		}

		if (nonLoopingStartState && animator)
		{
			timer -= Time.deltaTime;

			// Plays once after the position-based delay, staggering non-looping starts.
			if (timer <= 0 && !nonLoopingHasFired)
			{
				animator.Play(curStateInfo.nameHash, 0, 0); //use previous stateInfos to maintain timing?
				nonLoopingHasFired = true;
			}

		}
	}
}
