/*
 * Animates a tutorial prompt through spawn, looping idle and despawn clips. Spawn and SpawnDelayed
 * play the spawn clip and hand off to ResetAnim, which activates the object and switches to the
 * idle loop once the spawn clip's length has passed. Despawn plays the despawn clip and can
 * deactivate the object after it.
 */
using UnityEngine;
using System.Collections;

public class TutorialLegacyAnims : MonoBehaviour {
	private AnimationState spawnState;
	private AnimationState idleState;
	private AnimationState despawnState;
	
	public string spawnAnimName = "tutorial_fireTVRemote_spawn";
	public string idleAnimName = "tutorial_fireTVRemote_moveRight";
	public string despawnAnimName = "tutorial_fireTVRemote_despawn";
	
	public bool disableAfterAnim = true;
	public float startDelay = 1.0f;
	
	// Use this for initialization
	void Start () {
		spawnState = GetComponent<Animation>()[spawnAnimName];
		spawnState.wrapMode = WrapMode.Once;
		
		idleState = GetComponent<Animation>()[idleAnimName];
		idleState.wrapMode = WrapMode.Loop;
		
		despawnState = GetComponent<Animation>()[despawnAnimName];
		despawnState.wrapMode = WrapMode.Once;
		
		// Applies the current pose once, then Stop leaves no clip playing until Spawn is called.
		GetComponent<Animation>().Sample();
		GetComponent<Animation>().Stop();
	}
	
	IEnumerator ResetAnim(float waitTime, string name)	{
		gameObject.SetActive(true);
		yield return new WaitForSeconds(waitTime);
		GetComponent<Animation>().CrossFade(name, 0.0f);
	}
	
	IEnumerator SpawnDelay(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime);
		GetComponent<Animation>().CrossFade(name, 0.0f);
		// Starts the same spawn-to-idle handoff as Spawn, after the delay.
		StartCoroutine(ResetAnim(spawnState.length, idleAnimName));
	}
	
	IEnumerator DisableAfterAnim(float waitTime)	{
		yield return new WaitForSeconds(waitTime);
		gameObject.SetActive(false);
	}
	
	public void Spawn ()	{
		GetComponent<Animation>().CrossFade(spawnAnimName, 0.0f);
		StartCoroutine(ResetAnim(spawnState.length, idleAnimName));
	}
	
	public void SpawnDelayed (float delay)	{
		StartCoroutine(SpawnDelay(delay, spawnAnimName));
	}
	
	public void Despawn ()	{
		GetComponent<Animation>().CrossFade(despawnAnimName, 0.0f);
		if (disableAfterAnim)
			StartCoroutine(DisableAfterAnim(despawnState.length));
	}
}
