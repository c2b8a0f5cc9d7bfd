using UnityEngine;

/// <summary>
/// With a one-in-N chance, spawns the prefab at a random child's position and fires its "surface"
/// trigger after a random delay.
/// </summary>
public class WMKrakenManager : MonoBehaviour {

	public GameObject 	PrefabToSpawn;

	public Vector2 		timeDelayRange = new Vector2(1,5);
	public int 			spawnChanceOneIn = 3;


	Vector3 			spawnPos = Vector3.zero;
	GameObject 			prefabInstance;
	bool 				willSurface;
	int 				krakenToUse;

	float 				timeLeft	= 0;
	bool 				hasTriggered;
	Animator 			activeKrakenAnim;



	// Use this for initialization
	void Start () {

		timeLeft = Random.Range(timeDelayRange.x, timeDelayRange.y);

		//turn off all child objects
		foreach (Transform t in transform)
		{
			t.gameObject.SetActive(false);
		}

		//1 in x chance of spawning a prefab
		if ((Random.Range(1, spawnChanceOneIn+1)) == 1)
		{
			willSurface = true;

			krakenToUse = Random.Range(0, transform.childCount);

			//spawn selected prefab at position
			int i = 0;
			foreach (Transform t in transform)
			{
				if (i == krakenToUse)
				{
					// The spawned instance is not parented to this object.
					prefabInstance = (GameObject)Instantiate(PrefabToSpawn, t.transform.position, t.transform.rotation);
					activeKrakenAnim = prefabInstance.gameObject.GetComponent<Animator>();
				}
				i++;
			}


		}


	}
	

	// Update is called once per frame
	void Update () {

		if (willSurface)
		{
			if (timeLeft > 0)
			{
				timeLeft -= Time.deltaTime;
			}
			else
			{
				if (!hasTriggered)
				{
					hasTriggered = true;			//make sure we don't re-trigger it

					// The prefab needs an Animator, otherwise this throws once the delay has
					// passed.
					activeKrakenAnim.SetTrigger("surface");
				}

			}

		}



	}
}
