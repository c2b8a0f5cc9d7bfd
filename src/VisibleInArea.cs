/*
 * Shows its children only while some snake stands inside an axis-aligned box. After load and after
 * each resolved grid step, Check tests every snake's local position against m_Point plus or minus
 * m_HalfWidth. It broadcasts Spawn when the box becomes occupied and Despawn when it empties.
 */
using UnityEngine;

public class VisibleInArea : MonoBehaviour
{
	public Vector3 m_Point;
	public Vector3 m_HalfWidth;

	GridLogic m_GL;
	/// <summary>
	/// Starts true, so a first Check that finds no snake sends Despawn.
	/// </summary>
	bool m_Visible = true;

	void Start()
	{
		m_GL = GameObject.Find("GridLogic").GetComponent<GridLogic>();
		m_GL.ResolvedStep += Stepped;
		m_GL.FinnishedLoad += Loaded;
		BroadcastMessage("SpawnDelayed", 1.0f, SendMessageOptions.DontRequireReceiver);
	}

	void RecurseActivate(Transform a_Transform)
	{
		// Reactivates the whole hierarchy first, so inactive children also receive the Spawn
		// broadcast that follows.
		a_Transform.gameObject.SetActive(true);
		for(int i = 0;i < a_Transform.childCount;i++)
		{
			RecurseActivate(a_Transform.GetChild(i));
		}
	}

	void Stepped(ref bool a_Unused)
	{
		Check();
	}

	void Loaded()
	{
		Check();
	}


	void Check()
	{
		Snake[] l_Snakes = FindObjectsOfType<Snake>();
		foreach(Snake l_Snake in l_Snakes)
		{
			Vector3 l_Dist = Utility.Abs(l_Snake.transform.localPosition - m_Point);
			bool l_WithinBounds = true;
			for(int i = 0;i < 3;i++)
			{
				// Strict less-than puts a snake exactly on the edge outside. With m_HalfWidth
				// (2,2,1), an offset of (1,-1.5,0) is inside.
				l_WithinBounds &= l_Dist[i] < m_HalfWidth[i];
			}
			if(l_WithinBounds)
			{
				if(!m_Visible)
				{
					RecurseActivate (transform);
					BroadcastMessage("Spawn", SendMessageOptions.DontRequireReceiver);
				}
				m_Visible = true;
				return;
			}
		}
		if(m_Visible)
		{
			BroadcastMessage("Despawn", SendMessageOptions.DontRequireReceiver);
		}
		m_Visible = false;
	}
}
