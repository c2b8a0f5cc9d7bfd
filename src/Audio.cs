/*
 * Creates a GameObject with an AudioSource and a KillWhenAudioParticleDone component, plays the
 * given clip on it and returns it.
 */
using UnityEngine;

public class Audio
{	
	static public GameObject CreateAudioSource( AudioClip a_Clip )
	{
		GameObject audioObject = new GameObject( "KilledWhenDoneAudio", typeof( AudioSource) , typeof( KillWhenAudioParticleDone ) );
		audioObject.GetComponent<AudioSource>().clip = a_Clip;
		audioObject.GetComponent<AudioSource>().Play();
		
		return audioObject;
	}
}
