/*
 * Spawns particle effects and sounds for a celebration animation through private methods invoked
 * by name. ParticleStart and ParticleTailStart each create an effect at the right or left joint
 * and play a sound. Each Stop method stops the instance stored by its Start method, so the Start
 * must run first.
 */
using UnityEngine;

public class WellDoneSplashFXControl : MonoBehaviour {
	public GameObject fx;
	public Transform leftJoint;
	public Transform rightJoint;
	private GameObject fxInst;
	private GameObject fxInst2;

	public GameObject sound_part01;
	public GameObject sound_part02;
	public GameObject sound_flash;

	private Transform curParent;

	/// <summary>
	/// Moves each effect a quarter unit toward negative z from its joint.
	/// </summary>
	private Vector3 offset = new Vector3(0,0,-0.25f);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void ParticleStart(){
		fxInst = (GameObject)Instantiate(fx, rightJoint.transform.position + offset, transform.rotation);
		fxInst.transform.parent = rightJoint;
		fxInst.GetComponent<ParticleSystem>().Play();

		GameObject sound = (GameObject)Instantiate(sound_part01, Vector3.zero, Quaternion.identity);
	}

	void ParticleStop(){
		fxInst.GetComponent<ParticleSystem>().Stop();
	}

	void ParticleTailStart(){
		fxInst2 = (GameObject)Instantiate(fx, leftJoint.transform.position + offset, transform.rotation);
		fxInst2.transform.parent = leftJoint;
		fxInst2.GetComponent<ParticleSystem>().Play();

		GameObject sound = (GameObject)Instantiate(sound_part02, Vector3.zero, Quaternion.identity);
	}

	void ParticleTailStop(){
		fxInst2.GetComponent<ParticleSystem>().Stop();
	}

	void SoundFlash(){
		GameObject sound = (GameObject)Instantiate(sound_flash, Vector3.zero, Quaternion.identity);
	}
}
