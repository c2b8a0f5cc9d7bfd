/*
 * Scrolls this object's transform downward at scrollSpeed world units per second once startDelay
 * seconds have passed. After durationBeforeExit seconds it sends a Done message to its own
 * components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreditsTextMeshScroller : MonoBehaviour
{
    public float startDelay;
    private float startDelayTimer = 0;
    public float scrollSpeed = 0.1f;
    public float durationBeforeExit = 30;

    // Use this for initialization
    void Start()
    {
        StartCoroutine(SendDone(durationBeforeExit));
    }

    // Update is called once per frame
    void Update()
    {
        // The delay only counts up until it is reached, and both branches scale by Time.deltaTime,
        // so the result does not depend on frame rate.
        if (startDelayTimer >= startDelay)
        {
            transform.position -= Vector3.up * scrollSpeed * Time.deltaTime;
        }
        else
        {
            startDelayTimer += Time.deltaTime;
        }
    }

    IEnumerator SendDone(float delay)
    {
        // Counted from Start, so startDelay does not push it back; no error is raised if nothing
        // handles Done.
        yield return new WaitForSeconds(delay);
        SendMessage("Done", SendMessageOptions.DontRequireReceiver);
    }
}
