/*
 * Drives the eye texture from a joint: Start finds the eye material on the head renderer, and each
 * frame the joint's local position and scale are packed into a colour written to that material's
 * _UVmatrix.
 */
using UnityEngine;

public class SnakeEyeUVcontrol : MonoBehaviour {

	public Transform rightEyeJoint;
	public Transform headMsh;
	float voffset;
	float uoffset;
	float uscale = 1;
	float vscale = 1;
	int index;
	public string materialName = "SnakeEyeMat";

	// Use this for initialization
	void Start () {
		// Renderer.materials returns per-renderer copies whose names end in " (Instance)", so the
		// search name needs that suffix.
		materialName = materialName + " (Instance)";
		if(rightEyeJoint == null) {
			Utility.Log("eye joint not found");
		}
		if(headMsh == null) {
			Utility.Log("headMsh  not found");
			return;
		}
		for (int i = 0; i < headMsh.GetComponent<Renderer>().materials.Length; i++) {
			if(headMsh.GetComponent<Renderer>().materials[i].name==materialName) {
				index = i;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if((rightEyeJoint!=null)&&(headMsh!=null)) {
			// A joint x of 0.1 gives a u offset of -0.26.
			uoffset = rightEyeJoint.localPosition.x*-2.6f;
			voffset = rightEyeJoint.localPosition.y*-2.6f;
			vscale = rightEyeJoint.localScale.y;
			uscale = rightEyeJoint.localScale.x;
			Color tempColor = new Color(uoffset, voffset, uscale, vscale);
			headMsh.GetComponent<Renderer>().materials[index].SetColor("_UVmatrix", tempColor);
		}
	}
}
