/*
 * Runs a cleared level node: a locked idle on layer 0 that starts at a random point, and wind
 * clips on layer 1 whose weight follows an added WMWind_Legacy. Each click plays a click clip and
 * blends back to the matching idle 0.3 s before that clip ends.
 */
using UnityEngine;
using System.Collections;

public class LevelNodeLegacyCleared : MonoBehaviour {
	public Transform Object1;
	public Transform Object2;
	
	private AnimationState locked_idle;
	private AnimationState cleared_idle_windy;
	private AnimationState locked_idle_clicked;
	private AnimationState cleared_idle_windy_clicked;
	
	public string locked_idleName;
	public string cleared_idle_windyName;
	public string locked_idle_clickedName;
	public string cleared_idle_windy_clickedName;
	
	public bool useWind = true;

	private Animation anim;
	private WMWind_Legacy windScript;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animation>();
		
		locked_idle = GetComponent<Animation>()[locked_idleName];
		locked_idle.weight = 1.0f;
		anim.Play(locked_idleName);
		locked_idle.normalizedTime = Random.Range(0.0f, 1.0f);
		
		locked_idle_clicked = GetComponent<Animation>()[locked_idle_clickedName];
		locked_idle_clicked.weight = 0.0f;
		
		cleared_idle_windy = GetComponent<Animation>()[cleared_idle_windyName];
		cleared_idle_windy.layer = 1;
		cleared_idle_windy.weight = 0.0f;
		
		cleared_idle_windy_clicked = GetComponent<Animation>()[cleared_idle_windy_clickedName];
		cleared_idle_windy_clicked.layer = 1;
		cleared_idle_windy_clicked.weight = 0.0f;
		
		// Without wind the layer 1 clips are disabled, leaving only the locked idle and its click.
		if (useWind)	{
			windScript = gameObject.AddComponent<WMWind_Legacy>();
			cleared_idle_windy.enabled = true;
			cleared_idle_windy_clicked.enabled = true;
		}
		else	{
			cleared_idle_windy.enabled = false;
			cleared_idle_windy_clicked.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (useWind)	{
			cleared_idle_windy.weight = windScript.newWind;
			cleared_idle_windy_clicked.weight = windScript.newWind;
		}
	}
	
	public void Clicked ()	{
		// Drops a pending return from an earlier click so it cannot cut into the new click clip.
		StopAllCoroutines();
		// The windy click plays only when the current wind is at least 0.5; otherwise the locked
		// click plays and returns to the locked idle.
		if (useWind && windScript.newWind >= 0.5f)	{
			anim.CrossFadeQueued(cleared_idle_windy_clickedName, 0.05f, QueueMode.PlayNow);
			StartCoroutine(ResetAnim(cleared_idle_windy_clicked.length, cleared_idle_windyName));
		}
		else	{
			anim.CrossFadeQueued(locked_idle_clickedName, 0.05f, QueueMode.PlayNow);
			StartCoroutine(ResetAnim(locked_idle_clicked.length, locked_idleName));
		}
	}
	
	IEnumerator ResetAnim(float waitTime, string name)	{
		yield return new WaitForSeconds(waitTime - 0.3f);
		GetComponent<Animation>().CrossFade(name,0.3f);
	}
	
	/// <summary>
	/// Flips the active state of both objects; with one active and one not, they swap.
	/// </summary>
	void LevelNodeSwitch()	{
		Object1.gameObject.SetActive(!Object1.gameObject.activeSelf);
		Object2.gameObject.SetActive(!Object2.gameObject.activeSelf);
	}
}
