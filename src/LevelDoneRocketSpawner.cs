/*
 * Launches six firework rockets in turn from the bottom edge of the main camera's view. Start sets
 * up a staggered list of launch times and hides the six spawn points, whose transforms still give
 * each rocket its position and rotation. Each frame, Update moves the spawn point parent to the
 * camera's bottom edge and works out the distance the rockets are told about. It then fires each
 * rocket whose time has come, and only after that advances the shared timer.
 */
using UnityEngine;

public class LevelDoneRocketSpawner : MonoBehaviour {
	
	public Transform spawnPointParentPosition;
	public Transform spawnpoint1;
	public Transform spawnpoint2;
	public Transform spawnpoint3;
	public Transform spawnpoint4;
	public Transform spawnpoint5;
	public Transform spawnpoint6;

	public GameObject fireWorksPrefab;
	/// <summary>
	/// Seconds since Start, advanced at the end of Update, so the first frame checks against 0.
	/// </summary>
	float timer = 0;

	public Vector2 timeBetweenFireworks = new Vector2(0f,0.6f);
	float launchTime1 = 0;
	float launchTime2 = 0;
	float launchTime3 = 0;
	float launchTime4 = 0;
	float launchTime5 = 0;
	float launchTime6 = 0;

	/// <summary>
	/// Set once a rocket fires, so its launch check never passes again.
	/// </summary>
	bool launched1 = false;
	bool launched2 = false;
	bool launched3 = false;
	bool launched4 = false;
	bool launched5 = false;
	bool launched6 = false;

	GameObject gameCamera = null;
	float distanceToCamCenter;

	// Use this for initialization
	void Start () {
		launchTime1 = 0.2f;
		// Launch times add up: with the first at 0.2 and gaps of 0.3, 0.1, 0.5, 0 and 0.4, rockets
		// fire at 0.2, 0.5, 0.6, 1.1, 1.1 and 1.5 seconds, and equal times fire in the same frame.
		launchTime2 = launchTime1+Random.Range(timeBetweenFireworks.x,timeBetweenFireworks.y);
		launchTime3 = launchTime2+Random.Range(timeBetweenFireworks.x,timeBetweenFireworks.y);
		launchTime4 = launchTime3+Random.Range(timeBetweenFireworks.x,timeBetweenFireworks.y);
		launchTime5 = launchTime4+Random.Range(timeBetweenFireworks.x,timeBetweenFireworks.y);
		launchTime6 = launchTime5+Random.Range(timeBetweenFireworks.x,timeBetweenFireworks.y);

		gameCamera = GameObject.FindGameObjectWithTag("MainCamera");
		spawnpoint1.gameObject.SetActive(false);
		spawnpoint2.gameObject.SetActive(false);
		spawnpoint3.gameObject.SetActive(false);
		spawnpoint4.gameObject.SetActive(false);
		spawnpoint5.gameObject.SetActive(false);
		spawnpoint6.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		if(gameCamera!=null) {
			// Half-extents of the orthographic view: the width is orthographicSize times the
			// screen aspect, and the height is orthographicSize.
			Vector2 camDimensions = new Vector2(gameCamera.GetComponent<Camera>().orthographicSize*Screen.width/Screen.height, gameCamera.GetComponent<Camera>().orthographicSize);
			Vector2 spawnpointPosition2D= new Vector2(gameCamera.transform.position.x, gameCamera.transform.position.y)-camDimensions;
			// Keeps the camera's x, takes the bottom edge y (camera y minus half-height) and sits
			// at z -5.
			spawnPointParentPosition.position = new Vector3(gameCamera.transform.position.x, spawnpointPosition2D.y, -5);
			// This comes to orthographicSize minus 2, so a size of 5 gives 3.
			distanceToCamCenter =(gameCamera.transform.position.y - spawnPointParentPosition.position.y)-2;
		}

		if((timer>=launchTime1)&&!launched1) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint1.position, spawnpoint1.rotation);
			// DontRequireReceiver means a rocket with no setDistance handler raises no error.
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched1 = true;
		}
		if((timer>=launchTime2)&&!launched2) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint2.position, spawnpoint2.rotation);
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched2 = true;
		}
		if((timer>=launchTime3)&&!launched3) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint3.position, spawnpoint3.rotation);
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched3 = true;
		}
		if((timer>=launchTime4)&&!launched4) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint4.position, spawnpoint4.rotation);
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched4 = true;
		}
		if((timer>=launchTime5)&&!launched5) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint5.position, spawnpoint5.rotation);
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched5 = true;
		}
		if((timer>=launchTime6)&&!launched6) {
			GameObject firework = (GameObject)Instantiate(fireWorksPrefab, spawnpoint6.position, spawnpoint6.rotation);
			firework.SendMessage("setDistance",distanceToCamCenter,SendMessageOptions.DontRequireReceiver);
			launched6 = true;
		}

		timer+=Time.deltaTime;
	}
}
