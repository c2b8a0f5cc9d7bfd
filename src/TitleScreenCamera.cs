using UnityEngine;

public class TitleScreenCamera : CameraMovementBase
{
	public float m_FromTop = 0.3f;
	public float m_Scale = 0.9f;

	public GameObject logo;

	Camera cam;

	float h;
	float w;
	BoxCollider bl;
	float logow;
	float s;

	void Start()
	{

		m_Grid = GameObject.Find("Bounds");

		Clip();

		if(logo == null)
		{
			logo = GameObject.Find("Logo");
		}

		cam = GetComponent<Camera>();

		// Get the sizes...
		h = cam.orthographicSize;
		// Orthographic size is half the view height, so full width is size × aspect × 2.
		w = cam.orthographicSize * cam.aspect * 2.0f; 
		bl = logo.GetComponent<BoxCollider>();
		logow = bl.size.x;

		// Align the logo
		logo.transform.position = new Vector3(transform.position.x, transform.position.y + h * m_FromTop, 0);

		// Calculate the scale
		s = Mathf.Clamp((w / logow) * m_Scale, 0.25f, 1.0f);
		
		// Scale the logo
		logo.transform.localScale = new Vector3(s,s,1.0f);
	}
	
	void OnApplicationQuit() {
		// Save!
		SaveStateManager.Instance().Save();
	}


	/// <summary>
	/// Layout is recomputed every frame so that aspect or size changes are tracked.
	/// </summary>
	void Update()
	{
		// Get the sizes...
		h = cam.orthographicSize;
		w = cam.orthographicSize * cam.aspect * 2.0f; 
		logow = bl.size.x;

		// Align the logo
		logo.transform.position = new Vector3(transform.position.x, transform.position.y + h * m_FromTop, 0);

		// Calculate the scale
		s = Mathf.Clamp((w / logow) * m_Scale, 0.25f, 1.0f);
		
		// Scale the logo
		logo.transform.localScale = new Vector3(s,s,1.0f);
	}
}
