/*
 * Animates every descendant named WavePrefab. Each wave has a phase that gains one unit per
 * waveLifeTime seconds. During a cycle the wave rises from flat and sinks back while drifting
 * sideways. At each cycle end a visible wave hides, and a hidden one shows with even odds.
 */
using UnityEngine;

public class WMWavesFXScript : MonoBehaviour {

	public GameObject wavePrefab;

	int waveCount = 0;
	public float areaSize = 10;
	public float waveLifeTime = 2;
	float waveHalfLife;

	GameObject[] waveArray;
	float[] waveTime;
	Vector3[] waveScale;
	Vector3[] wavePosition;

	// Use this for initialization
	void Start () {

		Transform[] waveObj = GetComponentsInChildren<Transform>();

		//get the prefab count
		foreach (Transform go in waveObj)
		{
			if (go.name == "WavePrefab")
			{
				waveCount++;
			}

		}


		waveArray = new GameObject[waveCount];
		waveScale = new Vector3[waveCount];
		wavePosition = new Vector3[waveCount];

		int waveIndex = 0;
			
		for (int i = 0; i < waveObj.Length; i++)
		{



			if (waveObj[i].name == "WavePrefab")
			{
                
				waveArray[waveIndex] = waveObj[i].gameObject;
				waveScale[waveIndex] = waveObj[i].localScale;
				wavePosition[waveIndex] = waveObj[i].localPosition;
				
				//shrink the objects by default
				waveArray[waveIndex].transform.localScale = new Vector3(waveScale[waveIndex].x, 0, waveScale[waveIndex].z);


				waveIndex++;
			}
		}

		print (waveCount + " array length");

		waveTime = new float[waveArray.Length];

		for (int i = 0; i < waveArray.Length; i++)
		{
			// Negative start phases delay each wave by up to five lifetimes (10 seconds at the
			// default of 2), so the waves don't rise together.
			waveTime[i] = Random.Range(-5f,0);
		}
	}
	
	// Update is called once per frame
	void Update ()
    {
		for (int i = 0; i < waveCount; i++)
		{
			waveTime[i] += Time.deltaTime / waveLifeTime;

			if (waveTime[i] > 1)
			{
				waveTime[i] = 0;

				//toggle visibility
				if (waveArray[i].activeInHierarchy)
				{
					waveArray[i].SetActive(false);
				}
				else
				{
					waveArray[i].SetActive(randBool());
				}

			}

			//start growing 
			if (waveTime[i] > 0)
			{
				// PingPong maps phases 0 to 0.5 onto 0 to 1, and phases 0.5 to 1 back down to 0.
				// At phase 0.25, animVal is 0.5, which gives half height and 7.5 percent less
				// width.
				float animVal = Mathf.PingPong(waveTime[i]*2, 1);

				float widthReduction = (waveScale[i].x * animVal)*.15f;

				waveArray[i].transform.localScale = new Vector3(waveScale[i].x - widthReduction, waveScale[i].y * animVal, waveScale[i].z);

				//just for fun
				waveArray[i].transform.localPosition = new Vector3(wavePosition[i].x + waveTime[i]*.5f, wavePosition[i].y, wavePosition[i].z);
			}
		}


	}

	bool randBool()
	{
		if (Random.value > 0.5f)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
