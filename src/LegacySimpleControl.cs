/*
 * Gives every clip state on this object and its children a random speed in animSpeed and,
 * optionally, a random normalized start time in randomRange, so copies move out of step.
 */
using UnityEngine;

public class LegacySimpleControl : MonoBehaviour {
	private Animation[] anims;
	public Vector2 animSpeed = new Vector2(0.8f, 1.2f);
	public bool useRandomStartTime = true;
	public Vector2 randomRange = new Vector2(0.0f, 1.0f);
	
	void Start () {
		anims = GetComponentsInChildren<Animation>();
		
		foreach (Animation anim in anims) {
			foreach (AnimationState state in anim) {
		        state.speed = Random.Range(animSpeed.x, animSpeed.y);
				if (useRandomStartTime)
					state.normalizedTime = Random.Range(randomRange.x, randomRange.y);
		    }
		}
	}
}
