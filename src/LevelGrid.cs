/*
 * Builds the level-select grid from child LevelNodes and runs their one-time setup. Start chooses
 * which level to highlight from the last loaded level and indexes each child node by its local
 * position. It places the selector and camera on the chosen node and unlocks the final level once
 * all required levels are completed. It then sends DoUnlocks to every child before ApplyGraphics,
 * shows a buy prompt when all free levels are done, and resets SaveStateManager's saved-state list
 * and step counter. GetSelected, SetSelected and GetCell let other code move the selector by cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LevelGrid : MonoBehaviour
{
	public string m_StartLevel = "Start_02";

	/// <summary>
	/// Delay in seconds before the first JustUnlocked node reveals. Each later node adds
	/// m_UnlockOffsetIncrease, so with the defaults nodes reveal at 0.5, 0.8 and 1.1 seconds.
	/// </summary>
	public float m_UnlockOffset = 0.5f;
	public float m_UnlockOffsetIncrease = 0.3f;

	/// <summary>
	/// Keyed by each node's local position converted to a Point2DI; two nodes in the same cell make
	/// Add throw.
	/// </summary>
	private SortedDictionary<Point2DI, GameObject> m_Grid = new SortedDictionary<Point2DI, GameObject>();
	public GameObject m_Selector;
	private GameObject m_InstSelector;
	private bool m_AppliedGraphics;

	public List<string> m_FinalRequiresCompleted = new List<string>();
	public string m_FinalLevel;

	public GameObject sfx_selectorMove;

	// Use this for initialization
	void Start()
	{
		string selectedLevel;
		// An empty value or the selector scene itself falls back to m_StartLevel.
		if (SaveStateManager.Instance().LastLevelLoaded.Length != 0 && SaveStateManager.Instance().LastLevelLoaded != "LevelSelector")
			selectedLevel = SaveStateManager.Instance().LastLevelLoaded;
		else
			selectedLevel = m_StartLevel;

		//
		// Setup selector
		//
		Utility.Log(selectedLevel);
		for (int i = 0; i < transform.childCount; ++i)
		{
			GameObject o = transform.GetChild(i).gameObject;
			LevelNode node = o.GetComponent<LevelNode>();
			if (node != null)
			{
				// Add to grid
				m_Grid.Add(new Point2DI(o.transform.localPosition), o);
				// Setup selector position
				if (node.Level == selectedLevel)
				{
					// If no node matches selectedLevel, no selector is created and GetSelected and
					// SetSelected will fail on null.
					FindObjectOfType<LevelSelectorCamera>().SetLookAt(o);
					m_InstSelector = (GameObject)Instantiate(m_Selector, Vector3.zero, Quaternion.identity);
	                m_InstSelector.transform.parent = transform;
					m_InstSelector.transform.localPosition = o.transform.localPosition;
				}
			}
		}

		// CHECK GRID FOR UNLOCKED FINAL, UNLOCK IF UNLOCKED
		if (SaveStateManager.Instance().GetState(m_FinalLevel) == LevelState.Unknown)
		{
			bool anyLocked = false;
			foreach (string s in m_FinalRequiresCompleted)
			{
				if (SaveStateManager.Instance().GetState(s) < LevelState.Completed)
				{
					anyLocked = true;
					break;
				}
			}

			if (!anyLocked)
			{
				// Conditions met for final unlock. Set!
				SaveStateManager.Instance().SetState(m_FinalLevel, LevelState.JustUnlocked);
			}
		}

		//
		// Apply Graphics -- separate from setup for selector 
		// because we want apply to refer to old values
		//

		// Batch processing for unlocks
		for (int i = 0; i < transform.childCount; ++i)
		{
			// Every DoUnlocks runs before any ApplyGraphics, so neighbours set to JustUnlocked by
			// a completed node are drawn in that state.
			transform.GetChild(i).SendMessage("DoUnlocks", SendMessageOptions.DontRequireReceiver);
		}
		for (int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).SendMessage("ApplyGraphics", SendMessageOptions.DontRequireReceiver);
		}	

		if (!SaveStateManager.Instance().IsFull)
		{
			bool allFree = true;
			foreach (LevelNode node in GetComponentsInChildren<LevelNode>())
			{
				// Nodes flagged m_FullOnly are ignored, so the prompt appears once every free
				// level is at least Completed.
				if (node.CurrentLevelState < LevelState.Completed && !node.m_FullOnly)
				{
					allFree = false;
					break;
				}
			}
			
			if (allFree)
			{
				Transform buyTransform = Utility.RecurseFind("BuyFullPrompt", FindObjectOfType<GUICallbacks>().transform);
				if (buyTransform != null)
				{
					buyTransform.gameObject.SetActive(true);
				}
			}
		}

		// Cleared after use, so a later visit with no new level load starts at m_StartLevel.
		SaveStateManager.Instance().LastLevelLoaded = string.Empty;
		SaveStateManager.Instance().m_SavedStates = new List<System.IO.MemoryStream>();
		SaveStateManager.Instance().m_Step = 0;
	}

	public void Update()
	{
	}

	void OnApplicationQuit()
	{
		SaveStateManager.Instance().Save();
	}

	void OnApplicationPause()
	{
		// Saves on every pause as well as on quit.
		OnApplicationQuit();
	}

	public Point2DI GetSelected()
	{
		return new Point2DI(m_InstSelector.transform.localPosition);
	}
	public void SetSelected(Point2DI a_Cell)
	{
		m_InstSelector.transform.localPosition = GetCell(a_Cell).transform.localPosition;

		Instantiate(sfx_selectorMove);
	}

	public GameObject GetCell(Point2DI a_Cell)
	{
		// Returns null for an empty cell; neighbour lookups in LevelNode rely on this.
		return m_Grid.ContainsKey(a_Cell) ? m_Grid[a_Cell] : null;
	}
}
