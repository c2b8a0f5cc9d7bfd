/*
 * Spawns fireworks at random points within ±areaSize of this object. The first burst comes after
 * `startTime`, and later bursts come at random gaps drawn from `interval`. Each burst clones one
 * random effect prefab several times in an even ring of rotations and gives every clone the same
 * speed through SetSpeed. It also spawns the sound prefab.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditsFireworks : MonoBehaviour {
	public List<GameObject> explodeFX;
	public GameObject explodeSoundFX;
	public Vector2 areaSize = new Vector2(10,10);
	public float startTime = 5.0f;
	public Vector2 interval = new Vector2(0.1f,1.0f);
	private bool hasStarted;
	private float curInterval;

	private float anglePerTrail;
	public int minTrailCount = 5;
	public int maxTrailCount = 10;
	public Vector2 trailSpeedRange = new Vector2(15,25);

	private float timer;
	private int trailCount = 4;

	// Use this for initialization
	void Start () {
		curInterval = Random.Range(interval.x,interval.y);
	}
	
	// Update is called once per frame
	void Update () {
		// `timer` is shared by both checks. Explode resets it to 0, so the interval check cannot
		// fire again in the same frame.
		if(timer > startTime && !hasStarted)
		{
			Explode ();
			hasStarted = true;
		}
		if(timer > curInterval && hasStarted)
			Explode ();


		timer += Time.deltaTime;
	}

	void Explode(){

		// Maps a random non-negative int onto a list index.
		var target = explodeFX[Random.Range(0,int.MaxValue)%explodeFX.Count];
		// The integer Random.Range excludes its max, so with 5 and 10 a burst has 5 to 9 trails.
		trailCount = Random.Range (minTrailCount, maxTrailCount);
		// Spreads the trails evenly, so 6 trails sit 60 degrees apart.
		anglePerTrail = 360.0f / trailCount;
		var trailSpeed = Random.Range (trailSpeedRange.x, trailSpeedRange.y);
		var spawnPos = new Vector3(Random.Range (-areaSize.x, areaSize.x), Random.Range (-areaSize.y, areaSize.y), 0.0f)+ transform.position;
		
		for(int i =0; i< trailCount;i++)
		{
			float curAngle = anglePerTrail * i;
			Quaternion spawnRot = Quaternion.Euler (0,0, curAngle);
			var curTarget = Instantiate (target, spawnPos, spawnRot) as GameObject;
			curTarget.SendMessage("SetSpeed", trailSpeed, SendMessageOptions.DontRequireReceiver);

		}

		// The sound spawns at this object's position, not at spawnPos.
		var curSound = (GameObject)Instantiate(explodeSoundFX, transform.position, Quaternion.identity);
		
		curInterval = Random.Range(interval.x,interval.y);
		timer = 0;
	}
}
