/*
 * Drives a cloud wipe on the GUI camera: four corner clouds spawn stacked at the camera centre and
 * fly out past the visible edges to reveal the scene, and after FadeOut they fly back inward and
 * the named level loads. One timer, eased with SmoothStep, drives both position and scale in each
 * direction, and each direction plays its sound once. Nothing moves until Update has run about 0.6
 * s, which sets firstUpdateDone. Hurry speeds the timer and shortens the pending delay.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ScreenTransitionHandler : MonoBehaviour
{
	private GameObject     guiCamera             = null;
	private Vector4        bounds                = new Vector4();
	private string levelToLoad = string.Empty;
	
	public GameObject      cloudPrefabLL         = null;
	public GameObject      cloudPrefabUL         = null;
	public GameObject      cloudPrefabUR         = null;
	public GameObject      cloudPrefabLR         = null;
	
	private GameObject     cloudUL               = null;
	private GameObject     cloudUR               = null;
	private GameObject     cloudLR               = null;
	private GameObject     cloudLL               = null;
	
	/// <summary>
	/// Cloud scale eases between 1.2 and 1.8; Update writes it to all four clouds every frame,
	/// including before the start gate opens.
	/// </summary>
	private float          curTransitionScale    = 0.0f;
	private float          initialTransitionScale = 1.2f;
	
	private bool           transitionOut         = false;
	
	private float          timer                 = 0.0f;
	private float          transitionTimeScale   = 1.25f;
	
	/// <summary>
	/// Seconds FadeOut waits before the inward motion; counts down each frame once transitionOut is
	/// set and goes negative.
	/// </summary>
	private float 		   transitionOutDelay    = 3.1f;
	
	private bool		   firstUpdateDone = false;
	
	private float		   zDepth;
	
	private bool		   isHurrying = false;

    /// <summary>
    /// Accumulates frame time up to 0.6 s, then sets firstUpdateDone, which gates both directions.
    /// </summary>
    private float		   startTimer = 0;

    private bool m_bDidPlaySound_In = false;
    private bool m_bDidPlaySound_Out = false;

	// Use this for initialization
	void Start()
	{
		UICamera camera = (UICamera)Object.FindObjectOfType(typeof(UICamera));
		
		// Falls back to this object when no UICamera exists; its Camera component is still read
		// for bounds.
		guiCamera = camera == null ? gameObject : camera.gameObject;
		
		// Clouds sit 0.5 units further along z than the camera.
		zDepth    = guiCamera.transform.position.z + 0.5f;

		curTransitionScale   = initialTransitionScale;
		Vector3 initialPosition = new Vector3(guiCamera.transform.position.x, guiCamera.transform.position.y, zDepth);
		
		cloudUL                        = (GameObject)Object.Instantiate(cloudPrefabUL, initialPosition, Quaternion.identity);
		cloudUL.transform.localScale = Vector3.one * curTransitionScale;
		
		cloudUR = (GameObject)Object.Instantiate(cloudPrefabUR, initialPosition, Quaternion.identity);
		cloudUR.transform.localScale = Vector3.one * curTransitionScale;
		
		cloudLR = (GameObject)Object.Instantiate(cloudPrefabLR, initialPosition, Quaternion.identity);
		cloudLR.transform.localScale = Vector3.one * curTransitionScale;
		
		cloudLL = (GameObject)Object.Instantiate(cloudPrefabLL, initialPosition, Quaternion.identity);
		cloudLL.transform.localScale = Vector3.one * curTransitionScale;
		
		bounds = CameraBounds(guiCamera.GetComponent<Camera>());
	}
	
	// Update is called once per frame
	void Update()
	{
		// Recomputed each frame so camera movement or screen size changes are followed.
		bounds = CameraBounds(guiCamera.GetComponent<Camera>());
		
		Vector3 src = new Vector3(guiCamera.transform.position.x, guiCamera.transform.position.y, zDepth);
		
		// bounds holds (minX, minY, maxX, maxY), so upper left uses x and w, lower right uses z
		// and y.
		Vector3 dstUL = new Vector3(bounds.x, bounds.w, zDepth);
		Vector3 dstUR = new Vector3(bounds.z, bounds.w, zDepth);
		Vector3 dstLR = new Vector3(bounds.z, bounds.y, zDepth);
		Vector3 dstLL = new Vector3(bounds.x, bounds.y, zDepth);
		
		// SmoothStep clamps, so t reaches exactly 1 once timer is at least 1; at
		// transitionTimeScale 1.25 that takes 0.8 s.
		float t = Mathf.SmoothStep(0.0f, 1.0f, timer);
			
		// Reveal phase, running from the start gate until FadeOut sets transitionOut.
		if (transitionOut == false && firstUpdateDone)
		{
            if (m_bDidPlaySound_In == false)
            {
				
				MasterAudio.PlaySound("CloudTransition_In");
                m_bDidPlaySound_In = true;
            }

			if (t < 1.0f)
			{
				curTransitionScale = Mathf.SmoothStep(initialTransitionScale, 1.8f, timer);
				cloudUL.transform.position = Vector3.Lerp(src, dstUL, t);
				cloudUR.transform.position = Vector3.Lerp(src, dstUR, t);
				cloudLR.transform.position = Vector3.Lerp(src, dstLR, t);
				cloudLL.transform.position = Vector3.Lerp(src, dstLL, t);
				
				// The step is added after positioning, so the clouds never land exactly on the
				// corners; once t is 1 they are hidden instead.
				timer += Time.deltaTime * transitionTimeScale;
			}
			else if (cloudUL.activeSelf)
			{
				cloudUL.SetActive(false);
				cloudUR.SetActive(false);
				cloudLR.SetActive(false);
				cloudLL.SetActive(false);
			}
		}
		
		// Closing phase: clouds return from the corners to the centre, relying on FadeOut having
		// reset timer to 0.
		if (transitionOut == true && firstUpdateDone && transitionOutDelay < 0)
		{
       		if (m_bDidPlaySound_Out == false)
			{
				
                MasterAudio.PlaySound("CloudTransition_Out");
                m_bDidPlaySound_Out = true;
			}

			// Shows again the clouds hidden at the end of the reveal.
			if (cloudUL.activeSelf == false)
			{
				cloudUL.SetActive(true);
				cloudUR.SetActive(true);
				cloudLR.SetActive(true);
				cloudLL.SetActive(true);
			}
			
			if (t < 1.0f)
			{
				curTransitionScale = Mathf.SmoothStep(1.8f, initialTransitionScale, timer);
				cloudUL.transform.position = Vector3.Lerp(dstUL, src, t);
				cloudUR.transform.position = Vector3.Lerp(dstUR, src, t);
				cloudLR.transform.position = Vector3.Lerp(dstLR, src, t);
				cloudLL.transform.position = Vector3.Lerp(dstLL, src, t);
				
				timer += Time.deltaTime * transitionTimeScale;
			}
			else
			{
				// Nothing clears transitionOut, so this is called again on every frame until the
				// scene changes.
				LoadLevel();
			}
		}
		
		if (transitionOut)
		{
			// Decremented after the check, so the check sees the previous frame's value.
			transitionOutDelay -= Time.deltaTime;
		}
		
		cloudUL.transform.localScale = Vector3.one * curTransitionScale;
		cloudUR.transform.localScale = Vector3.one * curTransitionScale;
		cloudLR.transform.localScale = Vector3.one * curTransitionScale;
		cloudLL.transform.localScale = Vector3.one * curTransitionScale;

        if (startTimer < 0.6f)
        {
            startTimer += Time.deltaTime;
        }
        else
        {
            if (firstUpdateDone == false)
            {
                firstUpdateDone = true;
            }
        }
	}

	/// <summary>
	/// With a_TransitionOutDelay 0 the motion starts one frame late, because the check needs a
	/// negative value and the first decrement follows it.
	/// </summary>
	public void FadeOut(string levelname, float a_TransitionOutDelay)
	{
		levelToLoad = levelname;
		transitionOut = true;
		timer = 0.0f;

        m_bDidPlaySound_Out = false;
        m_bDidPlaySound_In = false;

        transitionOutDelay = a_TransitionOutDelay;
	}

    public void Hurry()
    {
        // Only the first call counts: a full pass then takes 0.5 s instead of 0.8 s, and a later
        // FadeOut call sets the delay again.
        if (isHurrying == false)
        {
            transitionTimeScale = 2; //makes the screen transition that much faster
            transitionOutDelay = 0.1f;

            isHurrying = true;
        }
    }

    public void LoadLevel()
    {				
        // Uses the name stored by FadeOut; empty before then.
        Application.LoadLevel(levelToLoad);
    }
		
	public void Done()
	{
	}
	
	/// <summary>
	/// Returns (minX, minY, maxX, maxY) of an orthographic view plus 0.2 units each side;
	/// orthographicSize 5 on a 1600x900 screen at the origin gives (-9.09, -5.2, 9.09, 5.2).
	/// </summary>
	public Vector4 CameraBounds(Camera camera)
	{
		// Evaluated left to right, so the product is a float before dividing by the height and no
		// integer division occurs.
		Vector2 extents = new Vector2(camera.orthographicSize * Screen.width/Screen.height, camera.orthographicSize);
		Vector2 buffer  = new Vector2(0.2f, 0.2f);
		
		Vector2 p1 = new Vector2(camera.transform.position.x, camera.transform.position.y) - (extents + buffer);
		Vector2 p2 = new Vector2(camera.transform.position.x, camera.transform.position.y) + (extents + buffer);
		
		Vector4 result = new Vector4(p1.x, p1.y, p2.x, p2.y);
		
		return result;
	}
	
	
}
