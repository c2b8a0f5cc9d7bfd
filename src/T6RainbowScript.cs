using UnityEngine;

/// <summary>
/// Runs a looping show built from a pool of ten rainbows created in Start. Update counts down a
/// random spawn time, reuses the next rainbow in the pool with a new rotation and scroll speed,
/// sometimes queues a second rainbow a short offset later, and spins every rainbow. Outside the
/// title screen, the level's FinnishedLevel event sets a flag, and startDelay seconds later
/// SetLevelDoneParams speeds up spawning and scrolling.
/// </summary>
public class T6RainbowScript : MonoBehaviour {

	public GameObject rainbowPrefab;
	public bool isTitleScreen = false;
	public Vector2 rainbowSpawnTimerSpan = new Vector2(1f,2f);

	public float rainbowRotationSpeed = 1f;
	public int doubleRainbowChancePercent = 10;
	private int rainbowCount = 10;
	public float doubleRainBowMinWait = 5f;
	public Vector2 doubleRainbowSpawnOffsetTime = new Vector2(0.2f,0.8f);
	private float startTimer = 0;
	public float startDelay = 5f;
	private bool hasStarted = false;
	private float speed = 0.1f;
	private float spawnSpeed = 1f;

	GameObject[] rainbowInstances;
	int curRainbowIndex = 0;
	float rainbowSpawnTime = 0;
	float doubleRainbowTimer = 0;
	float doubleRainbowSpawnOffset = 0;
	float doubleRainbowSpawnOffsetTimer = 0;
	bool doubleRainBow = false;
	float prevRainbowRot = 0;
	bool levelIsDone = false;


	// Use this for initialization
	void Start () {
		if(!isTitleScreen) {
			GameObject.Find("GridLogic").GetComponent<GridLogic>().FinnishedLevel += LevelDone;
		}
		doubleRainbowSpawnOffset = Random.Range(doubleRainbowSpawnOffsetTime.x, doubleRainbowSpawnOffsetTime.y);
		rainbowSpawnTime = Random.Range(rainbowSpawnTimerSpan.x,rainbowSpawnTimerSpan.y);
		rainbowInstances = new GameObject[rainbowCount];
		int i = 0;

		Vector3 instPos = transform.position;
		Quaternion instRot = transform.rotation;
		prevRainbowRot = Random.Range(0f,360f);
		foreach(GameObject rainbow in rainbowInstances) {
			Vector3 tempInstPos = instPos;
			// Each instance sits 2 units further toward negative z, so the ten rainbows span z
			// down to z-18.
			tempInstPos.z -= (i*2);
			rainbowInstances[i] = (GameObject)Instantiate(rainbowPrefab,tempInstPos,instRot);
			// Each rotation is 60 to 200 degrees past the previous one, wrapped into 0..360, so
			// 300 plus 100 gives 40.
			prevRainbowRot = Random.Range(prevRainbowRot+60f,prevRainbowRot+200f) % 360;
			rainbowInstances[i].transform.localRotation = Quaternion.Euler(0,0,prevRainbowRot);
			rainbowInstances[i].transform.parent = transform;
			rainbowInstances[i].SetActive(false);
			i++;
		}
		rainbowInstances[curRainbowIndex].SetActive(true);
	}

	// Update is called once per frame
	void Update () {
		// spawnSpeed grows by 0.1 with each spawn after the level-done switch, so the countdown
		// runs faster over time.
		rainbowSpawnTime-=Time.deltaTime*spawnSpeed;
		doubleRainbowTimer+=Time.deltaTime;
		if(rainbowSpawnTime<=0) {
			RainbowSpawn();
			//Doublerainbow
			if(Random.Range(0,100)<doubleRainbowChancePercent&&doubleRainbowTimer>doubleRainBowMinWait) {
				doubleRainbowSpawnOffset = Random.Range(doubleRainbowSpawnOffsetTime.x, doubleRainbowSpawnOffsetTime.y);
				doubleRainBow = true;
			}
			if(hasStarted) {
				rainbowSpawnTimerSpan = new Vector2(0.3f,1f);
				spawnSpeed+=0.1f;
			}
			rainbowSpawnTime = Random.Range(rainbowSpawnTimerSpan.x,rainbowSpawnTimerSpan.y);
		}
		if(doubleRainBow) {
			doubleRainbowSpawnOffsetTimer+=Time.deltaTime;
			if(doubleRainbowSpawnOffsetTimer > doubleRainbowSpawnOffset) {
				RainbowSpawn();
				doubleRainBow = false;
				doubleRainbowTimer = 0;
				doubleRainbowSpawnOffsetTimer = 0;
			}
		}
		foreach(GameObject rainbow in rainbowInstances) {
			Vector3 tempAngle = rainbow.transform.localEulerAngles;
			tempAngle.z += rainbowRotationSpeed*Time.deltaTime;
			rainbow.transform.localRotation = Quaternion.Euler(tempAngle);
		}

		// SetLevelDoneParams sets hasStarted, so it runs once.
		if(levelIsDone && !hasStarted) {
			///levelDone things
			if(startTimer > startDelay) {
				SetLevelDoneParams();
			}
			startTimer+=Time.deltaTime;
		}
	}


	void RainbowSpawn() {
		// Wraps after the last slot, reusing the oldest rainbow.
		curRainbowIndex++;
		if(curRainbowIndex>rainbowCount-1) {
			curRainbowIndex = 0;
		}
		float tempRainbowRot = Random.Range(prevRainbowRot+60f,prevRainbowRot+200f) % 360;
		prevRainbowRot = tempRainbowRot;
		rainbowInstances[curRainbowIndex].transform.localRotation = Quaternion.Euler(0,0,tempRainbowRot);
		rainbowInstances[curRainbowIndex].SetActive(true);
		// Setting uScroll directly as well as the target lets the scroller start at this speed
		// instead of easing up to it; each rainbow needs a UVScroller.
		rainbowInstances[curRainbowIndex].GetComponent<UVScroller>().uScroll = speed;
		rainbowInstances[curRainbowIndex].SendMessage("newSpeedU",speed,SendMessageOptions.DontRequireReceiver);
	}

	void SetLevelDoneParams() {
		doubleRainBowMinWait = 1;
		doubleRainbowSpawnOffsetTime = new Vector2(0.2f,0.7f);
		rainbowSpawnTimerSpan = new Vector2(0.3f,1f);
		rainbowSpawnTime = Random.Range(rainbowSpawnTimerSpan.x,rainbowSpawnTimerSpan.y);
		doubleRainbowChancePercent = 50;
		int i = 0;
		foreach(GameObject rainbow in rainbowInstances) {
			speed = 0.35f;
			// Sends only the target, so running rainbows ease toward 0.35.
			rainbowInstances[i].SendMessage("newSpeedU", speed, SendMessageOptions.DontRequireReceiver);
			i++;
		}
		hasStarted = true;
	}

	void LevelDone() {
		levelIsDone = true;
	}
}
