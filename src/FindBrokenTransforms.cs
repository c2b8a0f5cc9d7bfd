/*
 * Acts as a debugging aid: every frame it scans all active Transforms in the scene and prints the
 * name of any whose position, rotation or scale holds NaN in its x, y or z component.
 */
using UnityEngine;

public class FindBrokenTransforms : MonoBehaviour {
	private Transform[] allTransforms;
	
	// Use this for initialization
	void Start () {
		allTransforms = (Transform[])FindObjectsOfType(typeof(Transform));
		print("Found " + allTransforms.Length + " Transforms");
	}
	
	// Update is called once per frame
	void Update () {
		
		
		// The list is queried again each frame, so objects created after Start are included.
		allTransforms = (Transform[])FindObjectsOfType(typeof(Transform));
		
		foreach(Transform transform in allTransforms)
		{
			// A Transform with several bad parts prints its name once per bad part, up to three
			// times per frame.
			if(float.IsNaN(transform.position.x) || float.IsNaN(transform.position.y) || float.IsNaN(transform.position.z))
			{
				print(transform.name);
			}
			if(float.IsNaN(transform.rotation.x) || float.IsNaN(transform.rotation.y) || float.IsNaN(transform.rotation.z))
			{
				print(transform.name);
			}
			if(float.IsNaN(transform.localScale.x) || float.IsNaN(transform.localScale.y) || float.IsNaN(transform.localScale.z)) 
			{
				print(transform.name);
			}
		}
	}
}
