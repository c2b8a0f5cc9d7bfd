using UnityEngine;

/// <summary>
/// This script makes it possible to see into the 3D space using a camera and display it on a portion of the screen
/// managed by the UI system. If this script is attached to a camera, the camera's rectangle will be adjusted to
/// be restricted to the region between the two target points.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	/// <summary>
	/// Cache the camera and make sure the rectangle is recalculated.
	/// </summary>

	void Start()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	/// <summary>
	/// Set the camera's position and rotation to always match the viewport.
	/// </summary>

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			// Screen space coordinates for the 2 points
			Vector3 sp0 = sourceCamera.WorldToScreenPoint(topLeft.position);
			// Screen y grows upward, so bottomRight gives the rect's bottom edge and topLeft minus
			// bottomRight its height. Dividing by the screen size turns pixels into 0–1 viewport
			// units.
			Vector3 sp1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen space rectangle we'll be using
			Rect rect = new Rect(
				sp0.x / Screen.width,
				sp1.y / Screen.height,
				(sp1.x - sp0.x) / Screen.width,
				(sp0.y - sp1.y) / Screen.height);

			// Orthographic size follows the share of the screen height the viewport takes, e.g.
			// fullSize 1 and a half-height rect give 0.5.
			float size = fullSize * rect.height;

			// Figure out if we actually need to change something
			if (rect != mCam.rect) mCam.rect = rect;
			// Assign only on change, since this runs every frame.
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
		}
	}
}
