using UnityEngine;

/// <summary>
/// Marks an object as a credits entry for CreditsAnimationCoordinator.
/// </summary>
public class CreditsEntryComponent : MonoBehaviour {

    public bool hasAnim = true;

	// Use this for initialization
	void Start () {
	
	}
}
