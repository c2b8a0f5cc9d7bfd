using UnityEngine;

/// <summary>
/// Spawns a boat at a random child marker with a one-in-N chance; markers whose name contains
/// "Left" use the left-facing prefab.
/// </summary>
public class WMSteamboatManager : MonoBehaviour {

	public GameObject 	PrefabToSpawn;		//put the ship here
	public GameObject 	PrefabToSpawnLeft;		//put the ship here


	public Vector2 		timeDelayRange = new Vector2(1,5);
	public int 			spawnChanceOneIn = 3;


	Vector3 			spawnPos = Vector3.zero;

	GameObject 			prefabInstance;

	int 				steamBoatToUse;

	float 				timeLeft	= 0;
	bool 				hasTriggered;
	Animator 			activeSteamboatAnim;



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
			// Any child marker, the first included.
			steamBoatToUse = Random.Range(0, transform.childCount);

			//spawn selected prefab at position
			int i = 0;
			foreach (Transform t in transform)
			{
				if (i == steamBoatToUse)
				{
				if (t.name.Contains("Left"))
				{
						prefabInstance = (GameObject)Instantiate(PrefabToSpawnLeft, t.transform.position, t.transform.rotation);
				}
					else
				{
						prefabInstance = (GameObject)Instantiate(PrefabToSpawn, t.transform.position, t.transform.rotation);
				}

					// Stored but no trigger is ever fired here; the prefab's own default animation
					// plays.
					activeSteamboatAnim = prefabInstance.gameObject.GetComponent<Animator>();
				}
				i++;
			}


		}

	}
	

	// Update is called once per frame
	void Update () {

	}
}
