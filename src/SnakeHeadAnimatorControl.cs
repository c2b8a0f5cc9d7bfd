/*
 * Copies the animator's SquashBeak bool into squashWeight as 0 or 1, and fires squashIn or
 * squashOut only on the frame the value changes.
 */
using UnityEngine;

public class SnakeHeadAnimatorControl : MonoBehaviour {

	private Animator anim;
	private AnimatorStateInfo layer1;
	private AnimatorStateInfo layer2;
	private float squashWeight;
	private float prevSquashWeight;

	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
		if(anim!=null) {
		}
	}

	// Update is called once per frame
	void Update () {
		if(anim!=null) {
			if(anim.GetBool("SquashBeak")) {
				squashWeight = 1;
			} else {
				squashWeight = 0;
			}
			anim.SetFloat("squashWeight", squashWeight);

			// prevSquashWeight starts at 0, so a bool that starts true fires squashIn on the first
			// frame.
			if(squashWeight<=0&&squashWeight!=prevSquashWeight)
				anim.SetTrigger("squashOut");
			if(squashWeight>=1&&squashWeight!=prevSquashWeight)
				anim.SetTrigger("squashIn");
		}

		prevSquashWeight = squashWeight;
	}
}
