/*
 * Flies a rocket along its own up axis while it turns ever faster. Once it is farther than a set
 * distance from its start, it spawns an explosion burst and a sound, hides itself and stops its
 * child particles.
 */
using UnityEngine;
using System.Collections.Generic;


public class LevelDoneRocket : MonoBehaviour
{
#region Member Variable

	float								timer;
	public int							minTrailCount = 5;
	public int							maxTrailCount = 10;
	int									trailCount;
	float								anglePerTrail;
	public float						speed = 8f;
	public float						tiltFactor = 0.4f;
	public List<GameObject>				explodeFX;
	public GameObject					explodeSoundFX;
	bool								hasExploded;
	float								distance      = 10f;
	ParticleSystem						ps;
	Vector3								startPos;
#endregion

#region Unity Methods

	void Start ()
	{
		// The int overload excludes the max, so the defaults give 5-9 trails; with 8 trails,
		// anglePerTrail is 45°.
		trailCount = Random.Range( minTrailCount, maxTrailCount );
		anglePerTrail = 360f / trailCount;
		startPos = transform.position;
	}

	void Update()
	{
		if (!hasExploded)
		{
			transform.position += transform.up * speed * Time.deltaTime;
			// The turn rate grows with elapsed time, so the path curves more and more.
			transform.Rotate( 0, 0, timer * tiltFactor * Time.deltaTime );
			timer += Time.deltaTime;
		}
		if( distance < Vector3.Distance( startPos, transform.position ) && !hasExploded)
		{
			GameObject currentExplosion = explodeFX[Random.Range( 0, int.MaxValue ) % explodeFX.Count];
			for( int i = 0; i < trailCount; i++ )
			{
				float angle = (anglePerTrail*i);
				Quaternion rot = Quaternion.Euler( 0, 0, angle );
				GameObject explosion = (GameObject) GameObject.Instantiate( currentExplosion,
						transform.position, rot );
			}
			GameObject explosionSound = (GameObject) GameObject.Instantiate( explodeSoundFX,
				transform.position, Quaternion.identity );
			transform.gameObject.GetComponent<Renderer>().enabled = false;
			ps = GetComponentInChildren<ParticleSystem>();
			ps.Stop();
			// Keeps the explosion from firing again on later frames.
			hasExploded = true;
		}
	}
#endregion

#region Public Face Methos

	public void setDistance( float dist )
	{
		// The rocket travels 5 units beyond the given distance before it explodes.
		distance = dist + 5f;
	}
	#endregion
}
