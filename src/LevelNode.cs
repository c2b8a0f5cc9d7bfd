/*
 * Represents one level on the select grid and chooses its graphic from saved progress. Start reads
 * the saved state and hides the node if its scene can't be loaded, or if it needs the full version
 * and the player lacks it. DoUnlocks, sent by the grid before ApplyGraphics, applies the editor
 * unlock flags and marks the four orthogonal neighbours of a just-completed node as JustUnlocked.
 * ApplyGraphics then instantiates the matching prefab under the node, saves JustCompleted as
 * Completed, and schedules JustUnlocked nodes to reveal in Update after a staggered grid delay.
 * ApplyNumber draws the level number as a generated mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelNode : MonoBehaviour
{
	public string m_Level = "Unassigned";

	public string Level
	{ get { return m_Level; } }

	/// <summary>
	/// DoUnlocks writes this field directly without saving, while the CurrentLevelState setter also
	/// saves.
	/// </summary>
	private LevelState m_State;
	/// <summary>
	/// The setter keeps the value and writes it to the save state.
	/// </summary>
	public LevelState CurrentLevelState
	{ 
		set 
		{
			m_State = value;
			SaveStateManager.Instance().SetState(m_Level, value);
		}
		
		get 
		{
			return m_State;
		}
	}

	public string m_Number;

	public GameObject m_Unlocked;
	public GameObject m_Locked;
	public GameObject m_Completed;

	public GameObject m_JustCompleted;
	public GameObject m_JustUnlocked;
	
	public GameObject m_NumberGO;

	public bool m_DefaultUnlocked;
	public bool m_SpecialUnlock;

	public bool m_FullOnly = true;

	/// <summary>
	/// Seconds left before a JustUnlocked node swaps in its unlocked graphic; zero or less means
	/// nothing is pending.
	/// </summary>
	private float m_UnlockOffset;

	private Transform numParent;

	// Use this for initialization
	void Start()
	{
		m_State = SaveStateManager.Instance().GetState(m_Level);

        if (!Application.CanStreamedLevelBeLoaded(m_Level) || (m_FullOnly && !SaveStateManager.Instance().IsFull))
        {
			gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_UnlockOffset > 0.0f)
		{
			m_UnlockOffset -= Time.deltaTime;
			if (m_UnlockOffset <= 0.0f)
			{
				GameObject newGo = null;
				// Apply new state
				newGo = (GameObject)Instantiate(m_JustUnlocked);
				// numParent must be set before ApplyNumber, which parents the number mesh to it.
				numParent = newGo.transform.Find("levelnode_root/levelnode_body");

				CurrentLevelState = LevelState.Unlocked;

				ApplyNumber(false);
				newGo.transform.parent = transform;
				newGo.transform.localPosition = Vector3.zero;
			}
		}
	}

	public void DoUnlocks()
	{
		// Nodes hidden in Start take no part, so a hidden just-completed node does not unlock its
		// neighbours.
		if (!gameObject.activeSelf)
			return;
		//
		// Unlock special unlocks, but don't mess with previous
		// This allows us to jam it in via editor
		//
		if (m_SpecialUnlock) m_State = LevelState.Unlocked;

		//
		// Unlock defaults
		//
		if (m_State == LevelState.Unknown && m_DefaultUnlocked)
		{
			m_State = LevelState.Unlocked;
		}

		//
		// Batch process surroundings
		//
		if (m_State == LevelState.JustCompleted)
		{
			// Offsets for the right, down, left and up neighbours.
			Point2DI[] around = new Point2DI[4]
			{
				new Point2DI(1, 0),
				new Point2DI(0, -1),
				new Point2DI(-1, 0),
				new Point2DI(0, 1)
			};
			
			LevelGrid grid = transform.parent.GetComponent<LevelGrid>();
			foreach (Point2DI offset in around)
			{
				// Looks up the neighbour by local position in the same way LevelGrid keys its
				// cells; an empty cell yields null.
				GameObject o = grid.GetCell(new Point2DI(transform.localPosition + offset));
				
				if (o != null)
				{
					LevelNode other = o.GetComponent<LevelNode>();
					
					// Special-unlock nodes and nodes already at JustUnlocked or beyond are left
					// alone; the setter also saves the new state.
					if (other && !other.m_SpecialUnlock && other.CurrentLevelState < LevelState.JustUnlocked)
						other.CurrentLevelState = LevelState.JustUnlocked;
				}
			}
		}
	}
	private void ApplyNumber(bool a_Completed)
	{
		// Skips inactive nodes, nodes with an empty number and nodes without a number prefab.
		if (!gameObject.activeSelf || m_Number.Length == 0 || m_NumberGO == null)
			return;

		// Build mesh
		Mesh mesh = new Mesh();

		// Data
		float scale = 0.5f;
		float meterWidth = scale/4.0f;
		// With scale 0.5 this is (n-1)/2 + 1, which is 1.5 for "12". The first quad starts at x
		// -2..-1, and each glyph copies the previous quad and shifts it right by 1, ending at
		// -1..0 and 0..1, centred on zero.
		float totalWidth = (m_Number.Length-1)/(scale*4)+scale*2;
		
		// Generate internals
		List<Vector3> verts = new List<Vector3>(new Vector3[]
		                                       {
			new Vector3(-scale-totalWidth, 1, -0.2f),
			new Vector3(scale-totalWidth, 1, -0.2f),
			new Vector3(-scale-totalWidth, -1, -0.2f),
			new Vector3(scale-totalWidth, -1, -0.2f)
		});

        // Picks the atlas column: 0.75 when completed, 0.25 otherwise, each 2*meterWidth = 0.25
        // wide.
        var chaChosen = a_Completed ? 0.75f : 0.25f;
		Vector2[] glyphUvs = new Vector2[4]
		{
			new Vector3(chaChosen - meterWidth, 1),
			new Vector3(chaChosen + meterWidth, 1),
			new Vector3(chaChosen - meterWidth, 1-0.0625f),
			new Vector3(chaChosen + meterWidth, 1-0.0625f)
		};
		List<Vector2> uvs = new List<Vector2>(glyphUvs);
		// Indices start 4 too low, so the loop's +4 makes the first glyph's indices 0..3; each
		// copied set is then raised by 4 again.
		List<int> tris = new List<int>(new int[] { -4, -3, -2, -3, -1, -2 });

		for (int i = 0; i < m_Number.Length; ++i)
		{
			// Glyph i uses vertices 4i..4i+3. When they don't exist yet, fresh uvs and copies of
			// the previous quad and indices are appended.
			if (i*4 == verts.Count)
			{
				// Add more verts
				uvs.AddRange(glyphUvs);
				verts.AddRange(verts.GetRange(verts.Count-4, 4));
				tris.AddRange(tris.GetRange(tris.Count-6, 6));
			}
			for (int p = 0; p < 4; ++p)
			{
				// Modify position by offset
				Vector3 v = verts[i*4+p];
				v.x += scale*2;
				verts[i*4+p] = v;

				// Modify uv by offset
				Vector2 uv = uvs[i*4+p];
				// Each digit moves the uv down by rows of 1/16, so '7' shifts by 0.4375; '*' uses
				// row 10.
				float offset = 0.0625f * (m_Number[i] == '*' ? 10 : (int)char.GetNumericValue(m_Number[i]));
				uv.y -= offset;
				uvs[i*4+p] = uv;
			}

			// Extend triangles
			for (int t = 0; t < 6; ++t)
				tris[i*6+t] = tris[i*6+t] + 4;
		}

		// Add all
		mesh.vertices = verts.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.triangles = tris.ToArray();

		// Edit child graphic
		
		GameObject added = (GameObject)Instantiate(m_NumberGO);
		added.GetComponent<MeshFilter>().mesh = mesh;

		// The number is attached to the body of whichever prefab was instantiated just before this
		// call.
		added.transform.parent = numParent;
		added.transform.localPosition = Vector3.zero;
	}
	public void ApplyGraphics()
	{
		if (!gameObject.activeSelf)
			return;

		GameObject go = null;

		// Apply new state

        if (m_State == LevelState.Unlocked)
		{
			go = (GameObject) Instantiate(m_Unlocked);
            numParent = go.transform.Find("levelnode_root/levelnode_body");
			ApplyNumber(false);
		}
		else if (m_State == LevelState.Unknown)
		{
			go = (GameObject)Instantiate(m_Locked);
            numParent = go.transform.Find("levelnode_root/levelnode_body");
		}
		else if (m_State == LevelState.JustUnlocked)
		{
			LevelGrid grid = transform.parent.GetComponent<LevelGrid>();
			// Takes the grid's current delay and then raises it, so JustUnlocked nodes reveal one
			// after another in the order ApplyGraphics reaches them.
			m_UnlockOffset = grid.m_UnlockOffset;
			grid.m_UnlockOffset += grid.m_UnlockOffsetIncrease;

			if (m_SpecialUnlock && m_State == LevelState.JustUnlocked)
			{
				FindObjectOfType<LevelSelectorCamera>().m_TargetLookAt = gameObject;
			}
		} 
		else if (m_State == LevelState.JustCompleted)
		{
			go = (GameObject)Instantiate(m_JustCompleted);
            numParent = go.transform.Find("levelnode_root/levelnode_body");
			// The just-completed graphic plays once; the state is saved as Completed, so later
			// visits use m_Completed.
			CurrentLevelState = LevelState.Completed;

			ApplyNumber(true);
		}
		else if (m_Completed != null)
		{
			go = (GameObject)Instantiate(m_Completed);
            numParent = go.transform.Find("levelnode_root/levelnode_body");
			ApplyNumber(true);
		}

		if (go != null)
		{
			// Attach to us
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
		}
	}
}
