using UnityEngine;

/// <summary>
/// Plays one clip from the Animation component, picked at random so that copies of the same prop do
/// not all play the same motion.
/// </summary>
public class LegacyRandomStartClip : MonoBehaviour {
	public bool killWhenDone;	// destroys gameObject once the clip has finished playing
	Animation anims;

	// Use this for initialization
	void Start () {
		anims = GetComponent<Animation>();
		
		int randomIndex = Random.Range(0, GetComponent<Animation>().GetClipCount());
		
		// simply choose the 'index'th clip
		int cur = 0;
		// Animation only offers enumeration of its states, so the chosen one is found by counting.
		foreach (AnimationState s in anims)	{
			if (cur == randomIndex)
				anims.Play(s.name);
			cur++;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (killWhenDone && !anims.isPlaying)
			Destroy(gameObject);
	}
}
