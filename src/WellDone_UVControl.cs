using UnityEngine;

/// <summary>
/// Feeds the joint's local position into the material's scroll vector each frame, scaled by 0.01 so
/// 100 units scroll one UV unit.
/// </summary>
public class WellDone_UVControl : MonoBehaviour {
	public Transform dataJoint;

	private Vector4 uvScroll = Vector4.zero;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
		uvScroll.x = dataJoint.localPosition.x;
		uvScroll.y = dataJoint.localPosition.y;
		uvScroll.z = dataJoint.localPosition.z;

		// Accessing material creates a per-renderer material instance.
		transform.GetComponent<Renderer>().material.SetVector("_UVScroll", uvScroll * 0.01f);
	}
}
