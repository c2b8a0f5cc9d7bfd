/*
 * Spawns a short-lived wind effect at a random point inside this object's collider bounds, then
 * again after each random delay drawn from spawnFreqRange.
 */
using UnityEngine;

public class WMWindFXSpawner : MonoBehaviour {


	public GameObject WindPrefab;
	public GameObject WindPrefab2;

	public Vector2 spawnFreqRange = new Vector2(1,2);
	public float prefabLifeTime = 1.5f;
	private float timer = 10f;
	// Use this for initialization
	void Start () {
		timer = Random.Range(spawnFreqRange.x,spawnFreqRange.y);
	}
	
	// Update is called once per frame
	void Update () {
	
		if (timer <= 0f)
		{
			//spawn an instance of the wind prefab
			Vector3 spawnPos = Vector3.zero;
			// Bounds are in world space, inset 5 on the left, 3 on the right, and 2 at top and
			// bottom.
			spawnPos.x = Random.Range(GetComponent<Collider>().bounds.min.x + 5, GetComponent<Collider>().bounds.max.x - 3);
			spawnPos.y = Random.Range(GetComponent<Collider>().bounds.min.y + 2, GetComponent<Collider>().bounds.max.y - 2);
			spawnPos.z = -2;

			//1 in 4 dif prefab
			GameObject prefabInstance;
			// The integer Range gives 0 to 3, so WindPrefab has a one-in-four chance.
			if (Random.Range(0,4) == 1)
			{
				prefabInstance = (GameObject)GameObject.Instantiate(WindPrefab, spawnPos, Quaternion.identity);
			}
			else
			{
				prefabInstance = (GameObject)GameObject.Instantiate(WindPrefab2, spawnPos, Quaternion.identity);
			}
			Destroy(prefabInstance, prefabLifeTime);

			timer = Random.Range(spawnFreqRange.x,spawnFreqRange.y);
		}
	
		timer -= Time.deltaTime;
	}
}
