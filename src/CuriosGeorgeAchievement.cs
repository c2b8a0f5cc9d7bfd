/*
 * Runs DoIt on click release when m_OnMouseDownOrDrag is set, otherwise on each frame the cursor
 * hovers with the left button held.
 */
using UnityEngine;

public class CuriosGeorgeAchievement : MonoBehaviour
{
	public void OnMouseUpAsButton()
	{
		if (this.m_OnMouseDownOrDrag)
		{
			this.DoIt();
		}
	}

	private void OnMouseOver()
	{
		if (!this.m_OnMouseDownOrDrag && Input.GetMouseButton(0))
		{
			this.DoIt();
		}
	}

	private void DoIt()
	{
	}

	public bool m_OnMouseDownOrDrag = true;

	public int m_ID = -1;
}
