/*
 * Supplies pan, zoom, follow and bounds helpers for an orthographic camera that looks along z at
 * the XY plane; none of them is called here. Pan and zoom map screen points onto the z = 0 plane
 * through ScreenToXYPlane and move the camera so the world point under the cursor or fingers stays
 * put. Manual panning and wheel zooming clear m_TargetLookAt, which stops the follow in
 * HandleLookAt. m_Grid must hold a BoxCollider before HandleZoom or Clip runs, because both limit
 * zoom and position to that box.
 */
using UnityEngine;

public class CameraMovementBase : MonoBehaviour {
	public float m_ZoomFactor;
	public float m_MinZoom;
	protected Vector2 m_CurPan;
	protected Vector3 m_LastAvgDist;
	protected GameObject m_Grid;
	public GameObject m_TargetLookAt;
	public float m_PanControllerSensitivity = 10f;
	public float m_ZoomButtonSensitivity = 2.3f;
	public int m_PanTouchCount = 2;
	/// <summary>
	/// Holds the highest touch count since all fingers were last lifted. It starts at 100, so touch
	/// panning stays blocked until a frame with no touches resets it.
	/// </summary>
	private int m_CurMaxTouch = 100;
	/// <summary>
	/// x and y are the screen anchor of the zoom, and z is the zoom amount still to be applied.
	/// </summary>
	protected Vector3 m_TargetZoom = new Vector3(0f, 0f, 0f);
	public float m_AnimTowardsSnakeFactor = 1f;

	public void Start () {
		Input.simulateMouseWithTouches = false;
	}

	/// <summary>
	/// Moves the camera's x and y onto the target immediately; later HandleLookAt calls keep
	/// following it.
	/// </summary>
	public void SetLookAt(GameObject a_Go)
	{
		m_TargetLookAt = a_Go;
		Camera cam = GetComponent<Camera>();
		cam.transform.position = new Vector3(a_Go.transform.position.x, a_Go.transform.position.y, cam.transform.position.z);
	}

	protected void HandleLookAt()
	{
		if (m_TargetLookAt != null)
		{
			Vector2 curPos = transform.position;
			Vector2 toTarget = (Vector2)m_TargetLookAt.transform.position - curPos;
			// Within 0.005 units the camera snaps to the target. Otherwise it moves factor ×
			// deltaTime of the remaining gap, so at factor 1 and 60 fps each frame covers about
			// 1/60 of the gap.
			if (toTarget.magnitude < 0.005f)
			{
				transform.position = new Vector3(m_TargetLookAt.transform.position.x, m_TargetLookAt.transform.position.y, transform.position.z);
			}
			else
			{
				Vector2 stepPos = curPos + toTarget * m_AnimTowardsSnakeFactor * Time.deltaTime;
				transform.position = new Vector3(stepPos.x, stepPos.y, transform.position.z);
			}
		}
	}

	protected void HandlePan()
	{
		if (Input.touchCount == 0)
		{
			m_CurMaxTouch = 0;
		}
		else
		{
			// Going from 3 fingers down to 2 keeps the maximum at 3. Touch panning then stays off
			// until every finger lifts, so the average position cannot jump.
			m_CurMaxTouch = System.Math.Max(m_CurMaxTouch, Input.touchCount);
		}

		bool controllerPan = false;
		if (MappedInput.Instance().m_Pan.Value.magnitude > 0.1f)
		{
			// Controller panning fakes a cursor offset from the mouse position, so the mouse-drag
			// branch below can move the camera.
			m_CurPan = (Vector2)Input.mousePosition + MappedInput.Instance().m_Pan.Value * m_PanControllerSensitivity;
			controllerPan = true;
		}

		if (Input.GetMouseButtonDown(1))
		{
			m_CurPan = Input.mousePosition;
		}
		else if (Input.GetMouseButton(1) || controllerPan)
		{
			Vector3 curWorld = ScreenToXYPlane(Input.mousePosition);
			Vector3 lastWorld = ScreenToXYPlane(m_CurPan);
			// Subtracting current from last moves the camera opposite to the drag, which keeps the
			// grabbed world point under the cursor.
			transform.position += lastWorld - curWorld;
			m_CurPan = Input.mousePosition;
			m_TargetLookAt = null;
		}
		else if (Input.touchCount >= m_PanTouchCount && Input.touchCount >= m_CurMaxTouch)
		{
			Vector2 avgPos = new Vector2(0f, 0f);
			float weight = 1f / Input.touchCount;
			// In a frame where a finger has just landed, the average jumps, so only the anchor is
			// reset and the camera does not move.
			bool noNewTouches = true;
			foreach (Touch t in Input.touches)
			{
				if (t.phase == TouchPhase.Began)
				{
					noNewTouches = false;
				}
				avgPos += t.position * weight;
			}
			if (noNewTouches)
			{
				Vector3 curWorld = ScreenToXYPlane(avgPos);
				Vector3 lastWorld = ScreenToXYPlane(m_CurPan);
				transform.position += lastWorld - curWorld;
			}
			m_CurPan = avgPos;
			m_TargetLookAt = null;
		}
	}

	protected Vector3 ScreenToXYPlane(Vector2 a_ScreenPos)
	{
		Camera cam = gameObject.GetComponent<Camera>();
		Ray ray = cam.ScreenPointToRay(a_ScreenPos);
		// Intersects the ray with z = 0 at distance |origin.z / direction.z|. For example, origin
		// z = -10 with direction z = 1 gives 10.
		return ray.origin + ray.direction * Mathf.Abs(1f / ray.direction[2] * ray.origin[2]);
	}

	protected bool HandleZoom()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		if (Mathf.Abs(MappedInput.Instance().m_Zoom.Value) > 0.01f)
		{
			// Controller zoom anchors at the screen centre, while wheel zoom anchors at the cursor
			// and cancels the follow.
			m_TargetZoom = new Vector3(Screen.width / 2f, Screen.height / 2f, m_TargetZoom.z + MappedInput.Instance().m_Zoom.Value * m_ZoomButtonSensitivity * Time.deltaTime);
		}
		else if (Mathf.Abs(Input.GetAxis("Mouse ScrollWheel")) > 0.01f)
		{
			m_TargetZoom = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_TargetZoom.z + Input.GetAxis("Mouse ScrollWheel") * m_ZoomFactor * Time.deltaTime);
			m_TargetLookAt = null;
		}

		// The zoom limit is the smaller of the box's half-height and its half-width divided by the
		// aspect, so the view fits inside the box. m_MinZoom is the lower limit.
		BoxCollider gridBox = m_Grid.GetComponent<Collider>() as BoxCollider;
		Vector3 halfSize = gridBox.size / 2f;

		if (Input.touchCount == 2)
		{
			Vector2 midPoint = (Input.touches[1].position + Input.touches[0].position) * 0.5f;
			Vector3 midBefore = ScreenToXYPlane(midPoint);
			Vector3 touchDist = ScreenToXYPlane(Input.touches[1].position) - ScreenToXYPlane(Input.touches[0].position);
			// The size grows by the change in world distance between the fingers. The camera then
			// shifts so the midpoint stays under the fingers. On a frame where a finger has just
			// landed, only the distance is recorded. Returning true signals that a pinch was
			// handled.
			if (Input.touches[0].phase != TouchPhase.Began && Input.touches[1].phase != TouchPhase.Began)
			{
				cam.orthographicSize += m_LastAvgDist.magnitude - touchDist.magnitude;
				cam.orthographicSize = Mathf.Max(Mathf.Min(cam.orthographicSize, Mathf.Min(halfSize.y, halfSize.x / cam.aspect)), m_MinZoom);
				Vector3 midAfter = ScreenToXYPlane(midPoint);
				transform.position -= midAfter - midBefore;
			}
			m_LastAvgDist = ScreenToXYPlane(Input.touches[1].position) - ScreenToXYPlane(Input.touches[0].position);
			return true;
		}

		if (m_TargetZoom.z != 0f)
		{
			Vector3 zoomBefore = ScreenToXYPlane(m_TargetZoom);
			// Applies 30% of the remaining zoom each frame. For example, z = 0.1 gives a step of
			// 0.03: the size is multiplied by 1.03 and 0.07 remains. Once |z| is 0.01 or less, the
			// rest is applied at once and z reaches 0.
			float zoomStep = Mathf.Abs(m_TargetZoom.z) > 0.01f ? m_TargetZoom.z * 0.3f : m_TargetZoom.z;
			cam.orthographicSize *= 1f + zoomStep;
			cam.orthographicSize = Mathf.Max(Mathf.Min(cam.orthographicSize, Mathf.Min(halfSize.y, halfSize.x / cam.aspect)), m_MinZoom);
			Vector3 zoomAfter = ScreenToXYPlane(m_TargetZoom);
			transform.position -= zoomAfter - zoomBefore;
			m_TargetZoom.z -= zoomStep;
		}
		return false;
	}

	protected void Clip()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		BoxCollider gridBox = m_Grid.GetComponent<Collider>() as BoxCollider;
		Vector3 halfSize = gridBox.size / 2f;
		Vector3 center = gridBox.center + m_Grid.transform.position;

		// First shrinks the size until the view fits the box. Then it pushes the camera so each
		// view edge lies inside the box, whose centre is the collider centre offset by the grid's
		// position.
		float halfWidth = cam.orthographicSize * cam.aspect;
		if (halfWidth > halfSize.x)
		{
			cam.orthographicSize = halfSize.x / cam.aspect;
			halfWidth = cam.orthographicSize * cam.aspect;
		}
		if (cam.orthographicSize > halfSize.y)
		{
			cam.orthographicSize = halfSize.y;
		}

		Vector3 clipped = transform.position;
		if (transform.position.y + cam.orthographicSize > center.y + halfSize.y)
		{
			clipped.y = center.y + halfSize.y - cam.orthographicSize;
		}
		else if (transform.position.y - cam.orthographicSize < center.y - halfSize.y)
		{
			clipped.y = center.y - halfSize.y + cam.orthographicSize;
		}
		if (transform.position.x + halfWidth > center.x + halfSize.x)
		{
			clipped.x = center.x + halfSize.x - halfWidth;
		}
		else if (transform.position.x - halfWidth < center.x - halfSize.x)
		{
			clipped.x = center.x - halfSize.x + halfWidth;
		}
		transform.position = clipped;
	}
}
