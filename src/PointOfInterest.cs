/*
 * A string ID on an object, plus a serializable ID, animator-bool and radius record.
 */
using UnityEngine;

public class PointOfInterest : MonoBehaviour {
	public string m_ID;
}

[System.Serializable]
public class POIEntry
{
	public string m_ID;
	public string m_AnimBool;
	public int m_SearchRadius;
}
