/*
 * Turns the overlap of a trigger collider into a wind strength. That strength eases into the
 * animator's wind parameter and pushes this object's particles sideways, more strongly late in
 * their lives.
 */
using UnityEngine;

public class WorldMapWind : MonoBehaviour 
{

	Animator anim;
	ParticleSystem snowPS;
	float windRadius;
	Vector3 otherPos;
	Vector3 thisPos;
	public Vector3 particleVelOverTime1;
	public Vector3 particleVelOverTime2;
	float dist;
	float wind;
	float newWind;


	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animator>();
		snowPS = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{

		// Each frame closes 0.8 times deltaTime of the gap, so the animator eases instead of
		// jumping.
		newWind = Mathf.Lerp(newWind, wind, 0.8f*Time.deltaTime);
		if(anim != null && newWind > 0) anim.SetFloat("wind", newWind);
	}

	void OnTriggerStay(Collider other)
	{
		windRadius = other.bounds.size.x *0.5f;
		otherPos = other.transform.position;
		thisPos = transform.position;

		otherPos.z = 0;
		thisPos.z = 0;

		
		dist = Vector3.Distance(thisPos, otherPos);
		// Wind grows as the other collider's centre comes closer. Width 6 gives radius 3, and at
		// distance 2 that gives 1, halved to 0.5. The result always lies between 0 and 1.
		wind = Mathf.Clamp(windRadius - dist, 0, 2);

		wind *= 0.5f;
	}

	Vector3 vel = Vector3.zero;
	 
	void LateUpdate() 
	{
		if(snowPS != null && wind > 0)
		{
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[GetComponent<ParticleSystem>().particleCount+1];
			int particleLength = GetComponent<ParticleSystem>().GetParticles (particles);
			for (int i = 0; i < particleLength; i++) 
			{
				// progress runs from 0 at birth to 1 at death, so young particles get almost no
				// wind.
				float progress = 1f - particles [i].remainingLifetime / particles [i].startLifetime;

				float particleWind = wind * Random.Range(0.2f, 0.9f);

				particleWind *= 	progress;

				

				vel = new Vector3(  Random.Range( particleVelOverTime1.x, particleVelOverTime2.x ),
				                  	Random.Range( particleVelOverTime1.y, particleVelOverTime2.y ),
				                  	Random.Range( particleVelOverTime1.z, particleVelOverTime2.z )  ) * Time.deltaTime;
				
				particles[i].velocity = vel + new Vector3(particleWind, particleWind*0.2f, 0);
			}
			GetComponent<ParticleSystem>().SetParticles (particles, particleLength);
		}
	}
}
