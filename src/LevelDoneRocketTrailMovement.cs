/*
 * Moves a rocket trail along its up axis at a randomized speed that falls linearly to zero over
 * lifeTime, then stops its particle emission once.
 */
using UnityEngine;

public class LevelDoneRocketTrailMovement : MonoBehaviour {
	
	public float lifeTime = 0.5f;
	float timer = 0f;

	public float speed = 30;
	float startSpeed;
	public float friction = 60;

	public GameObject explosionFlower;
	ParticleSystem ps;

	bool hasExploded = false;
	// Use this for initialization
	void Start () {
		ps = GetComponent<ParticleSystem>();
		float speedSpread = speed*0.1f;
		// Spreads speed by up to 10% either way, so 30 becomes a value in 27..33.
		speed += Random.Range(-speedSpread,speedSpread);
		startSpeed = speed;

	}
	
	// Update is called once per frame
	void Update () {
		// Falls from 1 to 0 as timer goes from 0 to lifeTime, and stays at 0 after that.
		float tempLifeFactor = 1-Mathf.Clamp01(timer/lifeTime);
		speed = startSpeed*tempLifeFactor;

		if(timer>=lifeTime&&!hasExploded) {
			ps.Stop();
			hasExploded = true;
		} else {
			transform.position+=transform.up*speed*Time.deltaTime;
			transform.Rotate(0,0,timer*0.1f);
		}

		timer+=Time.deltaTime;
	}

	public void SetSpeed(float newSpeed) {
		ps = GetComponent<ParticleSystem>();
		float speedSpread = newSpeed*0.1f;
		speed = newSpeed + Random.Range(-speedSpread,speedSpread);
		startSpeed = speed;
	}
}
