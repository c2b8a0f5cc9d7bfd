using UnityEngine;

public class CreditsTimingCoordinator : MonoBehaviour {
    private Transform[] StuffToActivate;

	// Use this for initialization
	void Start () {
        // Passing true also collects inactive children, and the result includes this object's own
        // transform.
        StuffToActivate = this.gameObject.GetComponentsInChildren<Transform>(true);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Reached only by message or animation event; activates every collected transform, including
    /// this one.
    /// </summary>
    void StartFX()
    {
        foreach (Transform trans in StuffToActivate)
        {
            trans.gameObject.SetActive(true);
        }
    }
}
