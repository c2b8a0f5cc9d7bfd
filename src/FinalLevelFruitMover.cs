using UnityEngine;

public class FinalLevelFruitMover : MonoBehaviour {

    private Vector3 startPos;        //this shouldn't be changed, its used for distacne calulations along with distCap
    private Vector3 velocity = Vector3.zero;
    private float distCap = 15;
    private float angularVel = 100;

	// Use this for initialization
	void Start () {
        // Captured before any movement, so Update measures distance from the spawn point.
        startPos = transform.localPosition;
        //at this point we'll find our start position
        angularVel = Random.Range(-angularVel, angularVel);



        transform.localScale = (Vector3.one * 5f);
	}
	
	// Update is called once per frame
	void Update () {
        //move our model down towards our velocity vector, change it to seconds
        transform.localPosition += velocity * Time.deltaTime;

        //calculater our distance
        float dist = Vector3.Distance(startPos, transform.localPosition);

        //this is our scale increase factor
        float scaleFactor = Mathf.Clamp(dist / distCap, 0.1f, 1.1f);

        // Adds the per-frame spin to z only; at the default bound of 100, spin is up to 100
        // degrees per second either way.
        Vector3 nRot = transform.localRotation.eulerAngles + new Vector3(0, 0, angularVel * Time.deltaTime);

        transform.localRotation = Quaternion.Euler(nRot);

        // Despawn tests world z, while distance is measured in local space, so the limit holds
        // only while the parent's transform keeps world and local z close.
        if(transform.position.z < -50) {
            Destroy(gameObject);
        }
	}


    /// <summary>
    /// Until this is called the fruit stays at zero velocity and only spins.
    /// </summary>
    public void Velocity(Vector3 vel) {
        velocity = vel;
    }
}
