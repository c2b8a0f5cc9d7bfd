/*
 * Plays an idle clip with a one-shot click clip. An additive click on layer 1 blends over the idle
 * and needs no return. A replacing click gets a ResetAnim coroutine that blends back to idle
 * before the clip ends.
 */
using UnityEngine;
using System.Collections;

public class T2StarLegacy : MonoBehaviour {
	public string	idleName;
	public string	clickedName;
	public bool		clickIsAdditive;
	public float	idleBlendTime;
	
	private AnimationState idle;
	private AnimationState clicked;

	public float	blendInTime = 0.1f;
	public float	blendOutTime = 0.5f;
	public bool		useRandomTime = true;
	
	// Use this for initialization
	void Start () {
		idle = GetComponent<Animation>()[idleName];
		clicked = GetComponent<Animation>()[clickedName];
		
		if (clickIsAdditive)	{
			clicked.layer = 1;
			clicked.blendMode = AnimationBlendMode.Additive;
		}
		
		clicked.wrapMode = WrapMode.Once;
		
		GetComponent<Animation>().CrossFade(idleName, 0.0f);
		if (useRandomTime)
			GetComponent<Animation>()[idleName].time = Random.Range(0, idle.length);
	}
	
	public void Clicked ()	{
		if (!clickIsAdditive)	{
			StopAllCoroutines();
			GetComponent<Animation>().Play(clickedName);
			StartCoroutine(ResetAnim(clicked.length, idleName));
		}
		else
			GetComponent<Animation>().Play(clickedName);
	}
		
	IEnumerator ResetAnim(float waitTime, string name)	{
		// For example, a 1 s click with blendIn 0.1 and blendOut 0.5 keeps the 0.5, so the blend
		// back starts after 0.5 s.
		float clampedBlendOut = Mathf.Clamp(blendOutTime, 0.0f, (waitTime - blendInTime) - 0.05f);
		yield return new WaitForSeconds(waitTime - clampedBlendOut);
		GetComponent<Animation>().CrossFade(name, clampedBlendOut);
	}
}
