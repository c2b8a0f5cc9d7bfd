/*
 * Shows sleep particles while the animator's sleeping bool is set. Start creates the effect as a
 * child placed at localPosOffset. Each fixed step starts the effect when sleeping begins and stops
 * it when sleeping ends.
 */
using UnityEngine;

public class SnakeHeadSleepFX : MonoBehaviour {

	public GameObject sleepFXPrefab;
	GameObject sleepFX;
	private Animator anim;
	bool playFX = false;
	public Vector3 localPosOffset = Vector3.zero;

	// Use this for initialization
	void Start () {
		sleepFX = (GameObject)Instantiate(sleepFXPrefab, transform.position, Quaternion.identity);
		sleepFX.transform.parent = transform;
		sleepFX.transform.localPosition = localPosOffset;
		anim = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void FixedUpdate() {
		playFX = anim.GetBool("sleeping");
		if(playFX&&sleepFX.GetComponent<ParticleSystem>().isStopped) {
			sleepFX.GetComponent<ParticleSystem>().Play();
		}
		if(!playFX&&sleepFX.GetComponent<ParticleSystem>().isPlaying) {
			sleepFX.GetComponent<ParticleSystem>().Stop();
			// Stopping only ends emission, so the live particles are read back, given zero
			// remaining lifetime and written back, which makes them vanish at once instead of
			// fading out.
			ParticleSystem.Particle[] p = new ParticleSystem.Particle[sleepFX.GetComponent<ParticleSystem>().particleCount];
			int particleCount = sleepFX.GetComponent<ParticleSystem>().GetParticles(p);
			for (int i = 0; i < p.Length; i++) {
				p[i].remainingLifetime = 0f;
			}
			sleepFX.GetComponent<ParticleSystem>().SetParticles(p,particleCount);
		}
	}
}
