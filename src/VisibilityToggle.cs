using UnityEngine;

/// <summary>
/// Flips the active state of two objects; both must be assigned.
/// </summary>
public class VisibilityToggle : MonoBehaviour {

	//select two objects to toggle visibility on / off

	public Transform 	Object1;
	public Transform 	Object2;


	/// <summary>
	/// Has no callers in this class, so it is presumably reached by message or event.
	/// </summary>
	void LevelNodeSwitch()
	{
		// find objects to switch by transform

		Object1.gameObject.SetActive(!Object1.gameObject.activeSelf);
		Object2.gameObject.SetActive(!Object2.gameObject.activeSelf);

	}

}
