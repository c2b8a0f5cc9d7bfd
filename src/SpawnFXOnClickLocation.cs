using UnityEngine;

/// <summary>
/// Spawns FXPrefab where a single touch or mouse click hits this object's collider.
/// </summary>
public class SpawnFXOnClickLocation : MonoBehaviour {

	public GameObject FXPrefab;
	float yLimit = 8.2f;
	public Vector3 offset = new Vector3(0,0,-0.1f);
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount == 1) 
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				Ray tapRay = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
				RaycastHit tapHit = new RaycastHit();
								
				// Only hits within 100 units along the ray count.
				if (GetComponent<Collider>() && GetComponent<Collider>().Raycast(tapRay, out tapHit, 100.0F))
				{
				   SpawnFX(tapHit.point+offset);
				}
			}
		}
		// A single touch already spawned above; the mouse press it may simulate is not counted again.
		else if(Input.GetMouseButtonDown(0)) {
			Ray tapRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit tapHit = new RaycastHit();
							
			if (GetComponent<Collider>() && GetComponent<Collider>().Raycast(tapRay, out tapHit, 100.0F))
			{
				SpawnFX(tapHit.point+offset);
			}
		}
	}

	void SpawnFX(Vector3 pos) {
		// Taps at or above y 8.2 spawn nothing.
		if((FXPrefab!=null)&&pos.y<yLimit) {
			GameObject tapFx = (GameObject)Instantiate(FXPrefab, pos, Quaternion.identity);
		} else {
			Utility.Log("Prefab not set");
		}
	}
}
