/*
 * Sets a one-time starting rotation: each axis whose flag is on gets a random angle in its
 * min..max range, and the other axes keep their current Euler angle.
 */
using UnityEngine;

public class RandomStartRotation : MonoBehaviour {


	public bool x = false;
	public float minX;
	public float maxX;
	private float xVal = 0;

	public bool y = false;
	public float minY;
	public float maxY;
	private float zVal = 0;

	public bool z = false;
	public float minZ;
	public float maxZ;
	private float yVal = 0;

	// Use this for initialization
	void Start () {

		if(x) {
			xVal = Random.Range(minX, maxX);
		} else {
			xVal = transform.rotation.eulerAngles.x;
		}
		if(y) {
			yVal = Random.Range(minY, maxY);
		} else {
			yVal = transform.rotation.eulerAngles.y;
		}
		if(z) {
			zVal = Random.Range(minZ, maxZ);
		} else {
			zVal = transform.rotation.eulerAngles.z;
		}
		// Quaternion.Euler applies the angles in z, x, y order and the result becomes the local
		// rotation.
		transform.localRotation = Quaternion.Euler(xVal, yVal, zVal);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
