using UnityEngine;

public class RandomSpin : MonoBehaviour
{
    public float m_Speed;
	// Use this for initialization
	void Start ()
    {
        // Scales the inspector speed by a random whole number from -180 to 179, so direction and
        // rate differ per object.
        m_Speed *= Random.Range(-180, 180);
        transform.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward);
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Degrees per second about the Z axis, independent of frame rate.
        transform.rotation = transform.rotation * Quaternion.AngleAxis(m_Speed * Time.deltaTime, Vector3.forward);	
	}
}
