/*
 * Plays a level node's idle animations and blends in a wind layer whose weight follows a
 * WMWind_Legacy component it adds to the same object.
 */
using UnityEngine;

public class LevelNodeLegacyAnim : MonoBehaviour {
	private WMWind_Legacy windScript;
	
	private AnimationState cleared;
	private AnimationState clearedIdle;
	private AnimationState clearedIdleWindy;
	private AnimationState clearedIdleWindyClicked;
	private AnimationState lockedIdle;
	private AnimationState lockedIdleClicked;
	private AnimationState unlocked;
	private AnimationState hiddenIdle;
	
	public string clearedName;
	public string clearedIdleName;
	public string clearedIdleWindyName;
	public string clearedIdleWindyClickedName;
	public string lockedIdleName;
	public string lockedIdleClickedName;
	public string unlockedName;
	public string hiddenIdleName;
	
	public bool useWind = true;
	
	// Use this for initialization
	void Start () {
		clearedIdleWindy = GetComponent<Animation>()[clearedIdleWindyName];
		if (useWind)	{
			windScript = gameObject.AddComponent<WMWind_Legacy>();
			clearedIdleWindy.enabled = true;
		}
		else	{
			clearedIdleWindy.enabled = false;
		}
		// On layer 1 the wind clip sits above the layer 0 clips, and weight 0 keeps it invisible
		// until wind arrives.
		clearedIdleWindy.layer = 1;
		clearedIdleWindy.weight = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {
		// Uses fixed clip names, not the public name fields: near the end of the cleared clip it
		// blends to the cleared idle.
		if (GetComponent<Animation>()["lvlnode_cleared"].normalizedTime > 0.9f)
			GetComponent<Animation>().CrossFade("lvlnode_cleared_idle", 0.1f);
		
		if (useWind)
			clearedIdleWindy.weight = windScript.newWind;
	}
	
	public void Clicked ()	{
		GetComponent<Animation>().CrossFade(clearedIdleWindyClickedName);
	}
}
