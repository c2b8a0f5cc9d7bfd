/*
 * Animation event handler that plays the effect, along with its children, only when the event's
 * integer matches index.
 */
using UnityEngine;

public class PlayFXFromAnim : MonoBehaviour {
	
	public ParticleSystem effect;
	public int index;
	// Use this for initialization
	void Start () {
	
	}
	
	void animEvent(int eventIndex) {
		if(effect!=null) {
			if(eventIndex == index) {
				effect.Play(true);
			}
		}
	}
}
