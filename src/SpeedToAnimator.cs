/*
 * Turns how far the parent moves in local space each fixed step into a smoothed speed, which feeds
 * either the Animator's speed float or the legacy clip's playback speed.
 */
using UnityEngine;

public class SpeedToAnimator : MonoBehaviour {

    Animator anim;
    Animation animL;
    public bool isLegacy;

    Vector3 prevPos;

    float speed = 0;

    // Use this for initialization
    void Start () {
        if (isLegacy)
        {
            animL = GetComponent<Animation>();
        }
        else
        {
            anim = GetComponent<Animator>();
        }
        prevPos = transform.parent.localPosition;
    }
	
	// Update is called once per frame
	void FixedUpdate () {

        // In FixedUpdate, deltaTime is the fixed step: with a 0.02 step and 0.01 units moved, the
        // target is 2, and speed moves 2% of the way toward it.
        speed = Mathf.Lerp(speed, Vector3.Distance(transform.parent.localPosition, prevPos) * Time.deltaTime * 10000, Time.deltaTime);
        if (isLegacy)
        {
            GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = speed;
        }
        else
        {

            anim.SetFloat("speed", speed);
        }

        prevPos = transform.parent.localPosition;
    }
}
