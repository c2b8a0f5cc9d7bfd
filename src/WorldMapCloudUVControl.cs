/*
 * Each frame, packs the local position and scale of seven joints into colors. These go to both
 * mesh materials as _UVmatrix0 to _UVmatrix6.
 */
using UnityEngine;

public class WorldMapCloudUVControl : MonoBehaviour {

	public Transform joint0;
	public Transform joint1;
	public Transform joint2;
	public Transform joint3;
	public Transform joint4;
	public Transform joint5;
	public Transform joint6;


	public Transform mesh;
	public Transform shadowMesh;

	float voffset;
	float uoffset;
	float uscale = 1;
	float vscale = 1;


	Transform[] transformArray = new Transform[7];

	// Use this for initialization
	void Start () {		
		// All seven joints must be assigned, since Update reads each one.
		transformArray[0] = joint0;
		transformArray[1] = joint1;
		transformArray[2] = joint2;
		transformArray[3] = joint3;
		transformArray[4] = joint4;
		transformArray[5] = joint5;
		transformArray[6] = joint6;
	}
	
	// Update is called once per frame
	void Update () {

		

		int i = 0;
		foreach(Transform joint in transformArray) {
			uoffset = joint.localPosition.x*-1.5f;
			voffset = joint.localPosition.y*-1.5f;
			vscale = 4.5f - joint.localScale.y;
			uscale = 4.5f - joint.localScale.x;

			// The channels are u offset, v offset, u scale and v scale. A joint at (1,-2) with
			// unit scale gives (-1.5, 3, 3.5, 3.5).
			Color myColor = new Color(uoffset, voffset, uscale, vscale);
			// Renderer.material gives each renderer its own material instance.
			mesh.GetComponent<Renderer>().material.SetColor("_UVmatrix"+i, myColor);
			shadowMesh.GetComponent<Renderer>().material.SetColor("_UVmatrix"+i, myColor);
			i++;

		}
	}
}
