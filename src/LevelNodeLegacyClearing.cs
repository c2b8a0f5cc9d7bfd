/*
 * Plays a level node's clearing sequence once, then acts as a cleared node with wind and click
 * reactions. Start launches ClearedAnim. It marks the node as clearing, plays the cleared clip
 * after clearedDelay, starts FXAndModelSwap fxOffset seconds later, and blends back to the locked
 * idle. While isClearing is set, clicks are ignored and the wind weight holds. Afterwards Update
 * ramps windWeight up and scales the wind layers by it.
 */
using UnityEngine;
using System.Collections;

public class LevelNodeLegacyClearing : MonoBehaviour {
	public Transform Object1;
	public Transform Object2;
	
	private AnimationState locked_idle;
	private AnimationState cleared_idle_windy;
	private AnimationState locked_idle_clicked;
	private AnimationState cleared_idle_windy_clicked;
	private AnimationState cleared;
	
	public string locked_idleName;
	public string cleared_idle_windyName;
	public string locked_idle_clickedName;
	public string cleared_idle_windy_clickedName;
	public string clearedName;
	
	public float clearedDelay = 0.5f;
	public float fxOffset = 0.3f;
	
	public bool useWind = true;

	private Animation anim;
	private WMWind_Legacy windScript;
	/// <summary>
	/// ClearedAnim sets this in its first step, which runs inside Start, so it is already true on
	/// the first Update.
	/// </summary>
	private bool isClearing;
	private float windWeight;
	private float windAmount;
	
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();

		cleared = GetComponent<Animation>()[clearedName];
		
		locked_idle = GetComponent<Animation>()[locked_idleName];
		locked_idle.weight = 1.0f;
		anim.Play(locked_idleName);
		locked_idle.normalizedTime = Random.Range(0.0f, 1.0f);
		
		locked_idle_clicked = GetComponent<Animation>()[locked_idle_clickedName];
		locked_idle_clicked.weight = 0.0f;
		
		cleared_idle_windy = GetComponent<Animation>()[cleared_idle_windyName];
		cleared_idle_windy.layer = 1;
		cleared_idle_windy.weight = 1.0f;
		
		cleared_idle_windy_clicked = GetComponent<Animation>()[cleared_idle_windy_clickedName];
		cleared_idle_windy_clicked.layer = 1;
		cleared_idle_windy_clicked.weight = 0.0f;
		
		if (useWind)	{
			windScript = gameObject.AddComponent<WMWind_Legacy>();
			cleared_idle_windy.enabled = true;
			cleared_idle_windy_clicked.enabled = true;
		}
		else	{
			cleared_idle_windy.enabled = false;
			cleared_idle_windy_clicked.enabled = false;
		}
		
		StartCoroutine(ClearedAnim(cleared.length, locked_idleName));
	}
	
	// Update is called once per frame
	void Update () {
		if (!isClearing)	{
			if (windWeight < 1.0f)
				windWeight = Mathf.Clamp(windWeight + (1.0f * Time.deltaTime), 0.0f, 1.0f);
		}
		
		if (useWind)	{
			// For example, newWind 0.8 and windWeight 0.5 give 0.4, below the 0.5 click threshold,
			// so a click then plays the locked click clip.
			windAmount = windScript.newWind * windWeight;
			cleared_idle_windy.weight = windAmount;
			cleared_idle_windy_clicked.weight = windAmount;
		}
	}
	
	public void Clicked ()	{
		if (!isClearing)	{
			// Only reached when not clearing, so a click never cancels the ClearedAnim chain.
			StopAllCoroutines();
			if (useWind && windAmount >= 0.5f)	{
				anim.CrossFadeQueued(cleared_idle_windy_clickedName, 0.05f, QueueMode.PlayNow);
				StartCoroutine(ResetAnim(cleared_idle_windy_clicked.length, cleared_idle_windyName));
			}
			else	{
				anim.CrossFadeQueued(locked_idle_clickedName, 0.05f, QueueMode.PlayNow);
				StartCoroutine(ResetAnim(locked_idle_clicked.length, locked_idleName));
			}
		}
	}
	
	IEnumerator ResetAnim(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime - 0.3f);
		GetComponent<Animation>().CrossFade(name,0.3f);
	}
	
	IEnumerator ClearedAnim(float waitTime, string name)	{
		isClearing = true;
		yield return new WaitForSeconds(clearedDelay);
		anim.CrossFadeQueued(clearedName, 0.05f, QueueMode.PlayNow);
		StartCoroutine(FXAndModelSwap(fxOffset));
		
		// This wait starts right after the cleared clip is queued, so the return blend begins 0.3
		// s before that clip ends.
		yield return new WaitForSeconds(waitTime - 0.3f);
		GetComponent<Animation>().CrossFade(name,0.3f);
		
		yield return new WaitForSeconds(0.3f);
		isClearing = false;
	}
	
	IEnumerator FXAndModelSwap(float waitTime)	{
		yield return new WaitForSeconds(waitTime);
		transform.SendMessage("PlayFX", SendMessageOptions.RequireReceiver);
		// Swaps the two models fxOffset seconds into the cleared clip, at the same moment as the
		// effect.
		LevelNodeSwitch();
	}
	
	void LevelNodeSwitch()	{
		Object1.gameObject.SetActive(!Object1.gameObject.activeSelf);
		Object2.gameObject.SetActive(!Object2.gameObject.activeSelf);
	}
}
