/*
 * Drives a legacy Animation component for a clickable prop. Start finds the idle and click clip
 * states and starts an idle at a random point, and Update can alternate between two idle clips.
 * Clicked blends into one of two one-shot click clips, can send a message, and starts ResetAnim,
 * which blends back to the first idle near the clip's end and clears the click state Clicked
 * reads.
 */
using UnityEngine;
using System.Collections;

public class GenericDoodadLegacyAnim : MonoBehaviour {
	public string idleName;
	public string idle2Name;
	public string clickedName;
	public string clicked2Name;

	private AnimationState idle;
	private AnimationState idle2;
	private AnimationState clicked;
	private AnimationState clicked2;

	public float	blendInTime = 0.1f;
	public float	blendOutTime = 0.5f;
	public float	idleBlendTime;
	public bool		useRandomTime = true;
	public bool		useIdle2;
	public bool		useRandomStartIdle;
	public bool		sendEventOnClick;
	public int		eventIndex;
	private bool	clickIsPlaying;
	/// <summary>
	/// Holds 0 after a reset, and 1 or 2 while a click clip runs; Clicked reads it to pick the next
	/// clip.
	/// </summary>
	private int		curClickAnim;
	public bool		lockedWhenClicked;
	public string	eventName = "animEvent";
	public float	idle1Speed = 1f;
	public float	idle2Speed = 1f;

	void Start () {
		if (!useIdle2)
			useRandomStartIdle = false;
		
		try	{ idle = GetComponent<Animation>()[idleName]; }
		catch (System.Exception)	{}
		try	{ idle2 = GetComponent<Animation>()[idle2Name]; }
		catch (System.Exception)	{}
		// The speed and wrap settings share one try block; the click wrap mode comes first, so a
		// missing idle2 leaves it set.
		try	{ 
			clicked = GetComponent<Animation>()[clickedName]; 
			clicked.wrapMode = WrapMode.Once;
			idle.speed = idle1Speed;
			idle2.speed = idle2Speed;
		} 
		catch (System.Exception)	{}
		try	{ clicked2 = GetComponent<Animation>()[clicked2Name]; clicked2.wrapMode = WrapMode.Once; }
		catch (System.Exception)	{}

		if (useRandomStartIdle)	{
			// The int overload excludes 10, so 0-4 out of 0-9 picks the first idle, a 50/50
			// choice.
			if (Random.Range(0, 10) < 5)	{
				GetComponent<Animation>().CrossFade(idleName, 0.0f);
				if (useRandomTime)
					GetComponent<Animation>()[idleName].time = Random.Range(0, idle.length);
			}
			else	{
				GetComponent<Animation>().CrossFade(idle2Name, 0.0f);
				if (useRandomTime)
					GetComponent<Animation>()[idle2Name].time = Random.Range(0, idle2.length);
			}
		}
		else	{
			GetComponent<Animation>().CrossFade(idleName, 0.0f);
			if (useRandomTime)
				GetComponent<Animation>()[idleName].time = Random.Range(0, idle.length);
		}
	}

	void Update() {
		// When either idle is in the last 1% of its cycle, the code blends to the other, so the
		// two clips alternate.
		if (useIdle2)	{
			if (idle.normalizedTime >= 0.99f)	
				GetComponent<Animation>().CrossFade(idle2Name, idleBlendTime);
			if (idle2.normalizedTime >= 0.99f)	
				GetComponent<Animation>().CrossFade(idleName, idleBlendTime);
		}
	}

	public void Clicked ()	{
		if (clickIsPlaying && lockedWhenClicked == true)
			return;
		
		// Cancels a pending ResetAnim from an earlier click, so it cannot blend to idle mid-clip
		// or reset curClickAnim.
		StopAllCoroutines();
		// Clicks alternate only while a click is still playing: 0 or 2 plays clip 1, and 1 plays
		// clip 2; once ResetAnim sets 0, the next click starts with clip 1.
		if (curClickAnim != 1)	{
			GetComponent<Animation>().CrossFadeQueued(clickedName, blendInTime, QueueMode.PlayNow);
			StartCoroutine(ResetAnim(clicked.length, idleName));
			clickIsPlaying = true;
			curClickAnim = 1;
		}
		else	{
			GetComponent<Animation>().CrossFadeQueued(clicked2Name, blendInTime, QueueMode.PlayNow);
			StartCoroutine(ResetAnim(clicked2.length, idleName));
			clickIsPlaying = true;
			curClickAnim = 2;
		}
		
		if (sendEventOnClick)	{
			transform.SendMessage(eventName, eventIndex, SendMessageOptions.DontRequireReceiver);
		}
	}
		
	IEnumerator ResetAnim(float waitTime, string name)	{
		// The blend-out is capped so it starts after the blend-in plus 0.05 s. For example, a 0.4
		// s clip with blendIn 0.1 and blendOut 0.5 caps to 0.25, so the wait is 0.15 s.
		float clampedBlendOut = Mathf.Clamp(blendOutTime, 0.0f, (waitTime - blendInTime) - 0.05f);
		yield return new WaitForSeconds(waitTime - clampedBlendOut);
		GetComponent<Animation>().CrossFade(name,clampedBlendOut);
		clickIsPlaying = false;
		curClickAnim = 0;
	}
}
