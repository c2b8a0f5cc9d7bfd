/*
 * Emits particle bursts at random intervals instead of at a steady rate. Start sets the emission
 * rate to zero and draws the first wait. Each fixed step counts the wait down, and when it reaches
 * zero emits emitCount particles and draws a new wait between the min and the max.
 */
using UnityEngine;

public class ParticleRandomEmission : MonoBehaviour {

	public float minTimeBetweenEmit = 0.1f;
	public float maxTimeBetweenEmit = 1f;

	ParticleSystem ps;
	private float timeToEmit;
	private float timeLeft;

	public int emitCount = 1;

	// Use this for initialization
	void Start () {
		ps = GetComponent<ParticleSystem>();
		if(ps!=null) {
			ps.emissionRate = 0;
			timeToEmit = Random.Range(minTimeBetweenEmit,maxTimeBetweenEmit);
			timeLeft = timeToEmit;
		}
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if(ps!=null) {
			timeLeft-=Time.fixedDeltaTime;

			if(timeLeft<=0) {
				ps.Emit(emitCount);
				timeToEmit = Random.Range(minTimeBetweenEmit,maxTimeBetweenEmit);
				timeLeft = timeToEmit;
			}
		}
	}
}
