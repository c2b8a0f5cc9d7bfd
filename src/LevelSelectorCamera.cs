/*
 * Drives the level-select map camera. It restores the last saved view, or stays locked until a key
 * or touch plays its intro animation and unlocks once that animation has finished. After that,
 * each frame runs the base class look-at, zoom, pan and clipping. Selection moves by mapped
 * directional input one grid cell at a time, or follows the pointer once the mouse has moved. A
 * click, a short tap or the mapped accept action goes to StartLevel, which stores the view in
 * SaveStateManager, starts the fade and sets m_Loading, after which input is ignored.
 */
using UnityEngine;
using System;

public class LevelSelectorCamera : CameraMovementBase
{
    private ScreenTransitionHandler screenTransitionHandler;
    /// <summary>
    /// Finger travel in pixels since the current touch began; a tap only opens a level while this
    /// stays under 0.03 × Screen.dpi.
    /// </summary>
    private float m_MovedTotal;
    private GameObject m_GUI;

    public GameObject m_ClickEffectCompleted;
    public GameObject m_ClickEffectUnlocked;
	
	/// <summary>
	/// True while the map waits for its intro; Update then only starts the animation and unlocks
	/// once it has played.
	/// </summary>
	private bool m_Locked;
	/// <summary>
	/// Set once the intro has started, so an animation that was never played is not taken for one
	/// that has finished.
	/// </summary>
	private bool m_StartedAnim;
    private bool m_Loading;

    /// <summary>
    /// Latched when a touch uses several fingers or lands on a UI widget other than a UIRoot. It is
    /// cleared only when no fingers remain, so a pinch that ends with one finger is not taken as a
    /// tap.
    /// </summary>
    private bool m_DenyLevelSelect;
    /// <summary>
    /// Set when the mouse moves more than about a pixel and cleared by mapped directional input.
    /// Hover selection therefore only takes over again once the mouse moves.
    /// </summary>
    private bool m_MouseSelect;
    private Vector2 m_LastMousePos = new Vector2(0f, 0f);
    private Vector2 m_LastSelectAxis = new Vector2(0f, 0f);

	public void Start()
	{
        m_LastMousePos = Input.mousePosition;

        // Needs an active GUICallbacks object in the scene. The SettingsOverlay under it gates all
        // input in Update.
        m_GUI = Utility.RecurseFind("SettingsOverlay", Array.Find(FindObjectsOfType<GUICallbacks>(), x => x.gameObject.activeSelf).transform).gameObject;

        Application.targetFrameRate = 60;
        screenTransitionHandler = GetComponent<ScreenTransitionHandler>();
		
		m_Grid = FindObjectOfType<LevelGrid>().gameObject;

        // The stored view packs the local position into x, y and z and the orthographic size into
        // w.
        Vector4 camVec = SaveStateManager.Instance().m_LastWorldCamPos;
        // With no stored view (the map never left for a level) the map waits for its intro.
        if (camVec.w < 0f)
        {
            m_Locked = true;
        }
        else
        {
            // Assigning the Vector4 drops w, which is applied as the orthographic size on the next
            // line.
            transform.localPosition = camVec;
            GetComponent<Camera>().orthographicSize = camVec.w;
        }

        base.Start();
	}
	
    /// <summary>
    /// Walks a_Current and its descendants depth-first. Each Animator gets the trigger, and each
    /// object with a legacy Animation gets a Clicked message that may have no receiver.
    /// </summary>
    private void RecurseApplyTrigger(string a_Trigger, Transform a_Current)
    {
        Animator comp = a_Current.gameObject.GetComponent<Animator>();
        UnityEngine.Animation legacy = a_Current.gameObject.GetComponent<UnityEngine.Animation>();
        if (comp != null)
        {
            comp.SetTrigger(a_Trigger);
        }
        if (legacy != null)
        {
            a_Current.SendMessage("Clicked", SendMessageOptions.DontRequireReceiver);
        }
        for (int i = 0; i < a_Current.childCount; i++)
        {
            RecurseApplyTrigger(a_Trigger, a_Current.GetChild(i));
        }
    }
    /// <summary>
    /// Saves the view so the map reopens where it was, then starts the fade to the node's level. It
    /// spawns the completed or unlocked click effect at the node and fires the clicked triggers;
    /// a_GO must carry a LevelNode.
    /// </summary>
    private void StartLevel(GameObject a_GO)
    {
        Camera camera = gameObject.GetComponent<Camera>();
        SaveStateManager.Instance().m_LastWorldCamPos = new Vector4(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z, camera.orthographicSize);
        screenTransitionHandler.FadeOut(a_GO.GetComponent<LevelNode>().Level, 0.1f);
        LevelNode node = a_GO.GetComponent<LevelNode>();
        if (node.CurrentLevelState == LevelState.Completed || node.CurrentLevelState == LevelState.JustCompleted)
        {
            Instantiate(m_ClickEffectCompleted, a_GO.transform.position, Quaternion.identity);
        }
        else
        {
            Instantiate(m_ClickEffectUnlocked, a_GO.transform.position, Quaternion.identity);
        }
        RecurseApplyTrigger("clicked", a_GO.transform);
        // Update returns early from here on, so a second click during the fade cannot start
        // another level.
        m_Loading = true;
    }


    private void Update()
    {
        // Look-at and clipping run before the input checks, so the camera keeps moving while UI,
        // the intro lock or loading blocks input.
        HandleLookAt();
        Clip();
        if (m_GUI.activeSelf || UICamera.isOverUI) { return; }

        if (m_Loading) { return; }

        if (m_Locked)
        {
            m_CurPan = Input.mousePosition;
			Animation anm = GetComponent<Animation>();
            // A frame with a key or touch returns before the unlock check, so unlocking happens
            // only on a quiet frame after the started animation stops.
            if (Input.anyKeyDown || Input.touchCount > 0)
            {
                if (!anm.isPlaying)
                {
                    anm.Play();
					m_StartedAnim = true;
                }
				return;
            }
			if (!anm.isPlaying && m_StartedAnim)
			{
				m_Locked = false;
			}
            return;
        }

        // A move of more than 1.01 pixels switches to mouse selection; a 1-pixel change leaves the
        // mode as it is.
        if ((m_LastMousePos - new Vector2(Input.mousePosition.x, Input.mousePosition.y)).magnitude > 1.01f)
        {
            m_MouseSelect = true;
        }
        m_LastMousePos = Input.mousePosition;
		
		Vector2 newAxis = MappedInput.Instance().m_Move.Value;
		Vector2 oldAxis = m_LastSelectAxis;
		m_LastSelectAxis = newAxis;
		Camera camera = gameObject.GetComponent<Camera>();
		// The target is the selected cell plus the step. A missing, inactive or Locked cell leaves
		// both the selection and the look-at target unchanged.
		if (MappedInput.Instance().m_Move.WasPressed)
		{
			Point2DI step = new Point2DI((Vector2)MappedInput.Instance().m_Move);
			m_MouseSelect = false;
			LevelGrid grid = m_Grid.GetComponent<LevelGrid>();
			Point2DI cur = grid.GetSelected();
			Point2DI next = cur + step;
			
			GameObject nextCell = grid.GetCell(next);
			if (nextCell != null && nextCell.activeSelf && nextCell.GetComponent<LevelNode>().CurrentLevelState != LevelState.Locked)
			{
				m_TargetLookAt = nextCell;
				grid.SetSelected(next);
			}
			
		}
		
		// The return skips zoom, pan and pointer handling for this frame.
		if (MappedInput.Instance().m_Accept.WasPressed)
		{
			LevelGrid grid = m_Grid.GetComponent<LevelGrid>();
			GameObject selectedCell = grid.GetCell(grid.GetSelected());
            StartLevel(selectedCell);
			return;
		}
		
        HandleZoom();
        HandlePan();
        Clip();
		
		Point2DI location = null;
        // With no fingers the deny latch resets. More than one finger, or a touch over a non-root
        // UI widget, sets the latch until all fingers lift.
        if (Input.touchCount == 0)
        {
            m_DenyLevelSelect = false;
        }
        else if (Input.touchCount > 1 || (UICamera.hoveredObject != null && UICamera.hoveredObject.GetComponent<UIRoot>() == null))
        {
            m_DenyLevelSelect = true;
        }
		// A mouse press counts when it is over nothing or only over the UI root. A touch counts as
		// a tap when it ends after moving less than 0.03 inch, e.g. 9.6 pixels at 320 dpi.
		if (Input.GetMouseButtonDown(0) && (UICamera.hoveredObject == null || UICamera.hoveredObject.GetComponent<UIRoot>() != null))
        { location = new Point2DI(ScreenToXYPlane(Input.mousePosition)); }
        else if (Input.touchCount == 1 && !m_DenyLevelSelect)
		{
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began)
            {
                m_MovedTotal = 0f;
            }
            if (touch.phase == TouchPhase.Moved)
            {
                m_MovedTotal += touch.deltaPosition.magnitude;
            }
            if (touch.phase == TouchPhase.Ended && m_MovedTotal < 0.03f * Screen.dpi)
            {
                location = new Point2DI(ScreenToXYPlane(touch.position));
            }
		}
		LevelGrid levelGrid = m_Grid.GetComponent<LevelGrid>();
		if (location != null)
		{
			GameObject cell = levelGrid.GetCell(location);
			if (cell != null && cell.activeSelf)
			{
				LevelNode node = cell.GetComponent<LevelNode>();
				// Relies on enum order: any state above Locked is playable.
				if( node != null && node.CurrentLevelState > LevelState.Locked)
				{
                    StartLevel(cell);
				}
			}
		}
        
        // Without a click this frame, the pointer's cell is used for hover selection instead.
        if ( location == null)
		{ location = new Point2DI(ScreenToXYPlane(Input.mousePosition)); }
        // Hover moves the selection only onto a different active cell whose state is at least
        // Unlocked.
        if (m_MouseSelect && !location.Equals( levelGrid.GetSelected()))
		{
			GameObject cell = levelGrid.GetCell(location);
			if (cell != null && cell.activeSelf)
			{
				LevelNode node = cell.GetComponent<LevelNode>();
				if( (int)node.CurrentLevelState >= (int)LevelState.Unlocked)
				{
					levelGrid.SetSelected(location);
				}
			}
		}
    }
}
