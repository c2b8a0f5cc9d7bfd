/*
 * Makes an icicle prop react to clicks with alternating click clips, then break and grow back
 * after enough clicks. Clicked picks the clip and counts clicks. A break starts a coroutine chain:
 * BreakAnim blends to the growback clip and sends Attach, then GrowBackAnim re-enables clicks and
 * returns to idle. PlayFX, Detatch and Attach are sent with RequireReceiver, so a component on
 * this object must handle them.
 */
using UnityEngine;
using System.Collections;

public class IciclesLegacyAnims : MonoBehaviour {
	private Animation anim;
	private AnimationState idleState;
	private AnimationState clicked1State;
	private AnimationState clicked2State;
	private AnimationState breakState;
	private AnimationState growbackState;
	
	public string idleName = "T4Icicles_idle";
	public string clicked1Name = "T4Icicles_clicked";
	public string clicked2Name = "T4Icicles_clicked2";
	public string breakName = "T4Icicles_break";
	public string growbackName = "T4Icicles_growback";
	public int clicksToBreak = 5;
	
	private int clicks = 0;
	
	private bool canClick = true;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();
		idleState = anim[idleName];
		clicked1State = anim[clicked1Name];
		clicked2State = anim[clicked2Name];
		breakState = anim[breakName];
		growbackState = anim[growbackName];
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void Clicked ()	{
		if (canClick)	{
			// With clicksToBreak 5, clicks 0-4 each play a click clip, the sixth click breaks, and
			// the count restarts at 0.
			if (clicks < clicksToBreak)	{
				StopAllCoroutines();
				// A click after the first clip has passed 10% plays the other clip.
				if (clicked1State.normalizedTime > 0.1f)	{
					anim.CrossFade(clicked2Name, 0.0f);
					gameObject.SendMessage("PlayFX", SendMessageOptions.RequireReceiver);
					StartCoroutine(ResetAnim(clicked2State.length, idleName));
				}
				else	{
					anim.CrossFade(clicked1Name, 0.0f);
					gameObject.SendMessage("PlayFX", SendMessageOptions.RequireReceiver);
					StartCoroutine(ResetAnim(clicked1State.length, idleName));
				}
				clicks++;
			}
			else	{
				StopAllCoroutines();
				// Blocks clicks until GrowBackAnim ends, so no click can stop the coroutines of
				// the break chain.
				canClick = false;
				clicks = 0;
				anim.CrossFade(breakName, 0.0f);
				gameObject.SendMessage("PlayFX", SendMessageOptions.RequireReceiver);
				gameObject.SendMessage("Detatch", SendMessageOptions.RequireReceiver);
				StartCoroutine(BreakAnim(breakState.length, growbackName));
			}
		}
	}
	
	IEnumerator ResetAnim(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime - 0.1f);
		anim.CrossFade(name, 0.1f);
	}
	
	IEnumerator BreakAnim(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime - 0.1f);
		anim.CrossFade(name, 0.1f);
		gameObject.SendMessage("Attach", SendMessageOptions.RequireReceiver);
		StartCoroutine(GrowBackAnim(growbackState.length, idleName));
	}
	
	IEnumerator GrowBackAnim(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime - 0.1f);
		canClick = true;
		anim.CrossFade(name, 0.1f);
	}
}
