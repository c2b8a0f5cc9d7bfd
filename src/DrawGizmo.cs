/*
 * Draws a box gizmo of boxSize at the object's position in the editor: yellow normally, and red
 * and slightly larger when selected.
 */
using UnityEngine;

public class DrawGizmo : MonoBehaviour {
	public Vector3 boxSize;
	public Color unselectedColor = Color.yellow, selectedColor = Color.red;
	private Vector3 selectionpadding;
	
	public DrawGizmo()
	{
		boxSize = Vector3.one; 
		// Added to boxSize for the selected gizmo, so the red box is 0.1 larger on each axis and
		// shows around the yellow one drawn at the same spot.
		selectionpadding = new Vector3(0.1f, 0.1f, 0.1f);
		
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = unselectedColor;
		Gizmos.DrawCube(transform.position, boxSize);
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = selectedColor;
		Gizmos.DrawCube(transform.position, boxSize + selectionpadding);
	}
}
