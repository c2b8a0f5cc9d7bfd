using UnityEngine;

/// <summary>
/// Measures how close this object is to a trigger collider it overlaps and smooths the result into
/// newWind, a value from 0 to 1.
/// </summary>
public class WMWind_Legacy : MonoBehaviour {
	private float windRadius;
	private Vector3 otherPos, thisPos;
	private float dist;
	private float wind;
	[HideInInspector]
	public float newWind;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		// Wind rises as the distance falls inside half the collider width, capped at 2 then
		// halved, e.g. radius 3 at distance 2 gives 0.5.
		wind = (Mathf.Clamp((windRadius - dist), 0.0f, 2.0f)) * 0.5f;
		newWind = Mathf.Lerp(newWind, wind, 0.8f * Time.deltaTime);
		// Cleared each step; OnTriggerStay sets it again while this object is still in a gust.
		windRadius = 0.0f;
	}
	
	void OnTriggerStay (Collider other)	{
		windRadius = other.bounds.size.x * 0.5f;
		
		otherPos = other.transform.position;
		thisPos = transform.position;
		// Only x and y count towards the distance, so depth does not change the wind.
		otherPos.z = 0.0f;
		thisPos.z = 0.0f;
		dist = Vector3.Distance(thisPos, otherPos);
	}
}
