/*
 * Reveals credit entries one by one and scrolls them. Start hides every entry and gives each a
 * delay one `delayPerEntry` later than the one before. Update moves only the entries already
 * shown, and a "Done" message goes out after `durationBeforeExit` seconds.
 */
using UnityEngine;
using System.Collections;

public class CreditsAnimationCoordinator : MonoBehaviour {
	public float delayPerEntry = 1.0f;
	public float scrollSpeed = 0.1f;
	public float startDelay;
	private float curDelay;
	string animName = "creditsEntry_var";

	private CreditsEntryComponent[] ListItems;
	public float durationBeforeExit = 30;

	private int activatedCount;
	// Use this for initialization
	void Start () {
		curDelay = startDelay;
		// Holds the entries in child order, including any on this object itself; children that are
		// inactive at Start are not found.
		ListItems = GetComponentsInChildren<CreditsEntryComponent> ();

		StartCoroutine (SendDone (durationBeforeExit));

		foreach(CreditsEntryComponent cEntry in ListItems)
		{
			print (cEntry.transform.name);
			cEntry.transform.gameObject.SetActive (false);
			// With startDelay 2 and delayPerEntry 1, the entries appear at 2, 3 and 4 seconds.
			StartCoroutine(StartAnim(cEntry.transform, curDelay));
			curDelay += delayPerEntry;
		}

	}
	
	// Update is called once per frame
	void Update () {
		int curAnimatedItem = 0;
		foreach(CreditsEntryComponent cEntry in ListItems)
		{
			
			// This works because entries activate in list order while delays grow: the first
			// `activatedCount` entries are exactly the ones shown.
			if(curAnimatedItem < activatedCount)
			{
				cEntry.transform.position -= Vector3.up * scrollSpeed * Time.deltaTime;
			}
			curAnimatedItem++;
		}
	}

	IEnumerator StartAnim (Transform target, float delay){
		yield return new WaitForSeconds (delay);
		activatedCount++;
		target.gameObject.SetActive (true);
		var anim = target.GetComponent<Animation>();
		if(anim != null)
		{
			// Random.Range on ints excludes the upper bound, so the clip suffix is 1 to 4.
			anim.Play(animName+Random.Range(1,5));

		}
		
		
	}

	IEnumerator SendDone( float delay)
	{
		yield return new WaitForSeconds (delay);
		SendMessage("Done", SendMessageOptions.DontRequireReceiver);
	}

}
