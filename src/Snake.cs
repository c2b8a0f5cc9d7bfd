/*
 * Runs one snake piece on a GridLogic board: it builds segment objects from its child layout,
 * moves a cell at a time, grows, dies and gets sucked in. Each segment animates from its previous
 * bend label ("straight", "left" or "right") to its new one. Three lists are kept in step:
 * m_BodyParts (head first, tail last), m_PreviousConfig (one bend label per segment) and
 * m_LastBehindTailLocal (cells just past the tail, in local coordinates). Setup or Load must fill
 * these lists before Move, Grow or CheckBeakTail index into them. Update counts down a death, else
 * advances sucking, else refreshes the beak and tail squash flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;


public class Snake : MonoBehaviour, IIsResolved, ISavesState, IGridEntryNotified
{
	public float m_SelectedAnimColorFactor = 1.0f;

	/// <summary>
	/// Point-of-interest kinds, scanned in list order. Each kind's index plus one becomes the
	/// "mood" value, and DetectPOI stops at the first match, so earlier entries take priority.
	/// </summary>
	public List<POIEntry> m_POI;
	POIEntry m_CurrentPOI;

	public GameObject m_FallImpactEffect;

	public GameObject m_Body;
	public GameObject m_SegmentDeathEffect;
	public GameObject m_BodyPartsGroup;
	public GameObject m_Head;
	public GameObject m_Tail;

	public GameObject m_MoveEffect;
	public GameObject m_InvalidMoveEffect;
	public GameObject m_SpikedEffect;
	public GameObject m_FellOffLevelEffect;

	public GameObject m_WakeUpEffect;
	public GameObject m_FallImpactSoundEffect;

	private List<GameObject> m_BodyParts = new List<GameObject>();
	/// <summary>
	/// The object currently looked at, paired with m_CurrentPOI. Both are null when no point of
	/// interest is in range.
	/// </summary>
	GameObject m_CurPOIGO;

	/// <summary>
	/// Extra angle added to the head's facing to find the cell in front of the beak in
	/// CheckBeakTail.
	/// </summary>
	public Point2DI m_BeakDirection;

	bool m_Selected;
	float m_ColorTime;


	/// <summary>
	/// Each segment's local z is its index times m_ZOffset plus this offset, so segments layer in
	/// body order.
	/// </summary>
	public float m_SnakeZOffset = 0.01f;
	const float m_ZOffset = 0.01f;

	public float m_DeathDelay = .5f;
	/// <summary>
	/// -10 is the "alive" sentinel. Kill sets this to m_DeathDelay and Update counts it down;
	/// IsDead and IsResolved compare against -10 exactly.
	/// </summary>
	float m_CurDeathDelay = -10.0f;
	public float m_AnimSpeed = 12;

	public float m_LookAtTurnSpeed = 0.1f;
	float m_CurLookAtBlend = 0.0f;
	float m_CurLookAt = 0.0f;

	/// <summary>
	/// Set when a grid load finishes after Kill, so the countdown's end in Update skips sending
	/// UndoEffect and popping the undo step.
	/// </summary>
	bool m_SkipExtraUndo = false;

	public Color m_SnakeColor = Color.white;

	// event
	public delegate void GotKilled(GameObject a_Object);
	public event GotKilled m_GotKilled;

	public delegate void DropControls();
	public event DropControls m_DropControls;

	public delegate void ContinueSuckFunc(int a_Left);
	/// <summary>
	/// Raised once per sucking step with the number of segment objects still left.
	/// </summary>
	public event ContinueSuckFunc m_Sucking;

	public bool m_Killed = false;

	/// <summary>
	/// Bend label each segment was last posed or animated to. It becomes the "from" half of the
	/// next "&lt;from&gt;_to_&lt;to&gt;" animation name.
	/// </summary>
	List<String> m_PreviousConfig = new List<string>();
	/// <summary>
	/// Recent cells just behind the tail, in local coordinates relative to the head. PerformMove
	/// keeps at most three; Grow takes the newest as the new tail cell.
	/// </summary>
	List<Point2DI> m_LastBehindTailLocal = new List<Point2DI>();

	/// <summary>
	/// Start means GetSucked was just called and the head segment is still present. Doing means
	/// each later step removes the front segment. Not means the snake is not being sucked in.
	/// </summary>
	enum Sucking
	{
		Start,
		Doing,
		Not
	}

	Sucking m_GettingSucked = Sucking.Not;

	/// <summary>
	/// Orders materials by Unity instance ID, which gives a stable ordering within one run.
	/// </summary>
	class MaterialComp : IComparer<Material>
	{
		public MaterialComp()
		{
		}

		public int Compare(Material x, Material y)
		{
			if (x.GetInstanceID() < y.GetInstanceID())
				return -1;
			if (x.GetInstanceID() > y.GetInstanceID())
				return 1;

			return 0;
		}
	}

	/// <summary>
	/// The GridLogic is found by walking up from this transform. RemovedGrid undoes these same
	/// subscriptions and first tells listeners to drop controls.
	/// </summary>
	public void AddedGrid()
	{
		GridLogic l_GL = FindGL(transform).gameObject.GetComponent<GridLogic>();
		l_GL.ResolvedStep += DetectPOI;
		l_GL.FinnishedLoad += DetectPOILoad;
	}

	public void RemovedGrid()
	{
		if(m_DropControls != null)
		{
			m_DropControls();
		}

		GridLogic l_GL = FindGL(transform).gameObject.GetComponent<GridLogic>();
		l_GL.ResolvedStep -= DetectPOI;
		l_GL.FinnishedLoad -= DetectPOILoad;
	}

	/// <summary>
	/// Depth-first over the whole hierarchy, setting the float on every Animator found. Warnings
	/// are turned off because many animators lack the parameter.
	/// </summary>
	void RecurseApplyFloat(float a_Value, string a_Key, Transform a_Current)
	{
		Animator l_Animator = a_Current.gameObject.GetComponent<Animator>();
		if(l_Animator != null)
		{
			l_Animator.logWarnings = false;
			l_Animator.SetFloat(a_Key, a_Value);
		}

		for(int l_C = 0; l_C < a_Current.childCount; ++l_C)
		{
			RecurseApplyFloat(a_Value, a_Key, a_Current.GetChild(l_C));
		}
	}

	void RecurseApplyTrigger(string a_Trigger, Transform a_Current)
	{
		Animator l_Animator = a_Current.gameObject.GetComponent<Animator>();
		if(l_Animator != null)
		{
			l_Animator.logWarnings = false;
			l_Animator.SetTrigger(a_Trigger);
		}

		for(int l_C = 0; l_C < a_Current.childCount; ++l_C)
		{
			RecurseApplyTrigger(a_Trigger, a_Current.GetChild(l_C));
		}
	}

	public void GotSelected()
	{
		m_Selected = true;

		// Clears "sleeping" on every animator under the snake; LostSelected sets it back.
		Utility.RecurseApplyBool(false, "sleeping", transform);
		Instantiate(m_WakeUpEffect, transform.position, Quaternion.identity);
	}

	public void LostSelected()
	{
		m_Selected = false;
		m_ColorTime = 0.0f;
		BroadcastMessage("UpdateSelected", m_ColorTime, SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetSelected", false, SendMessageOptions.DontRequireReceiver);

		Utility.RecurseApplyBool(true, "sleeping", transform);
	}

	/// <summary>
	/// Each segment receives its own index, so receivers can vary color along the body from head
	/// (0) to tail.
	/// </summary>
	void ApplyColor()
	{
		for(int l_I = 0; l_I < m_BodyParts.Count; ++l_I)
		{
			m_BodyParts[l_I].BroadcastMessage("SetColor", l_I);
		}
	}

	/// <summary>
	/// Reads the authored child cells as the shape, with the child at (0,0) as the head. It
	/// rebuilds them as head, body and tail prefabs under one new parts group.
	/// </summary>
	public void Setup()
	{
		// detach all children
		List<Point2DI> l_Shape = new List<Point2DI>();
		int l_HeadIdx = -1;
		for(int l_C = 0; l_C < transform.childCount; ++l_C)
		{
			l_Shape.Add(new Point2DI(transform.GetChild(l_C).localPosition));
			if(l_Shape[l_C].Equals(new Point2DI(0,0)))
				l_HeadIdx = l_C;
		}

		// Only logs; the reorder below needs a child at (0,0).
		if(l_HeadIdx == -1)
			Utility.Log("Found no body part at 0,0, needs a part at 0,0 to designate head");

		
		// re-order
		l_Shape[l_HeadIdx] = l_Shape[0];
		l_Shape[0] = new Point2DI(0,0);
		// Greedy chain: each slot takes the first later cell that Neighbors the previous slot.
		// Example: children (0,-1),(0,0),(1,-1) become (0,0),(0,-1),(1,-1) after the head swap;
		// both later slots are already adjacent to the slot before them.
		for(int l_I = 1; l_I < l_Shape.Count; ++l_I)
		{
			Point2DI l_Current = l_Shape[l_I-1];
			for(int l_J = l_I; l_J < l_Shape.Count; ++l_J)
			{
				if(l_Current.Neighbors(l_Shape[l_J]))
				{
					Point2DI l_Swap = l_Shape[l_I];
					l_Shape[l_I] = l_Shape[l_J];
					l_Shape[l_J] = l_Swap;
					break;
				}
			}
		}

		// The children are gathered first because DetachChildren empties childCount, which would
		// end the loop early.
		List<GameObject> l_Children = new List<GameObject>();
		for (int l_C = 0; l_C < transform.childCount; ++l_C)
		{
			l_Children.Add(transform.GetChild(l_C).gameObject);
		}
		transform.DetachChildren();
		foreach(GameObject l_Child in l_Children)
		{
			Destroy(l_Child);
		}


		// set parts
		gameObject.GetComponent<IOccupier>().SetShapeNoUpdate(l_Shape);

		// Seeds the history with one cell past the tail, continuing the last segment's direction.
		// Example: tail (0,-2) after (0,-1) gives (0,-3). This needs at least two cells.
		if(m_LastBehindTailLocal.Count == 0)
		{
			m_LastBehindTailLocal.Add(l_Shape[l_Shape.Count-1] + l_Shape[l_Shape.Count-1] - l_Shape[l_Shape.Count-2]);
		}

		// With the old children gone, this group is the only child. Kill, Grow, IsResolved and
		// Update reach it as GetChild(0).
		GameObject l_BodyPartsGroup = (GameObject)Instantiate(m_BodyPartsGroup);
		Utility.ReparentNoFuck(l_BodyPartsGroup.transform, transform);

		for(int l_C = 0; l_C < l_Shape.Count; ++l_C)
		{
			// Index 0 gets the head prefab, the last index the tail prefab, and everything between
			// a body prefab.
			GameObject l_GO = (GameObject)Instantiate(l_C == 0 ? m_Head : l_C == l_Shape.Count-1 ? m_Tail : m_Body);
			l_GO.BroadcastMessage("SetSpeed", m_AnimSpeed, SendMessageOptions.DontRequireReceiver);
			l_GO.SendMessage("Setup", SendMessageOptions.DontRequireReceiver);
			l_GO.transform.parent = l_BodyPartsGroup.transform;
			m_BodyParts.Add(l_GO);
		}

		ClassifyCurrentShape();

		ApplyColor();
	}

	/// <summary>
	/// The offset is old position minus new, so a negative x means the snake was pushed right. A
	/// push straight down fires no trigger.
	/// </summary>
	public void PushedTo(Point2DI a_Position)
	{
		Animator l_Animator = transform.GetChild(0).gameObject.GetComponent<Animator>();
		if(l_Animator != null)
		{
			Vector3 l_Direction = transform.localPosition - (Vector3)a_Position;

			if(l_Direction.x < -0.0001f)
				l_Animator.SetTrigger("right");
			else if(l_Direction.x > 0.0001f)
				l_Animator.SetTrigger("left");
			else if(l_Direction.y < -0.0001f)
				l_Animator.SetTrigger("up");
		}

		transform.localPosition = (Vector3)a_Position;
	}

	/// <summary>
	/// Returns true when the cell holds a PointOfInterest whose ID matches the entry; false lets
	/// the scan continue. On a new match it swaps the animator bool, sets mood to a_Idx and
	/// broadcasts LookAt. Re-finding the current object returns true without changing anything.
	/// </summary>
	bool CheckPOICell(GridLogic a_GL, Point2DI a_CellPosition, POIEntry a_POIEntry, float a_Idx)
	{
		GameObject l_POIGO = a_GL.WhatOccupies(a_CellPosition).Find(x => x.GetComponent<PointOfInterest>() != null);
		if(l_POIGO != null && l_POIGO.GetComponent<PointOfInterest>().m_ID == a_POIEntry.m_ID)
		{
			// we're already looking at tyhis POI!
			if(l_POIGO == m_CurPOIGO)
			{
				return true;
			}

			// new POI
			if(m_CurrentPOI != null && m_CurrentPOI != a_POIEntry && m_CurrentPOI.m_AnimBool.Length != 0)
			{
				Utility.RecurseApplyBool(false, m_CurrentPOI.m_AnimBool, transform);
			}

			if(a_POIEntry.m_AnimBool.Length != 0)
			{
				Utility.RecurseApplyBool(true, a_POIEntry.m_AnimBool, transform);
			}

			RecurseApplyFloat(a_Idx, "mood", transform);

			m_CurrentPOI = a_POIEntry;
			m_CurPOIGO = l_POIGO;
			BroadcastMessage("LookAt", m_CurPOIGO);
			return true;
		}
		return false;
	}

	/// <summary>
	/// FinnishedLoad passes no argument, so this wraps DetectPOI with a throwaway flag.
	/// </summary>
	void DetectPOILoad()
	{
		bool l_Unresolved = true;
		DetectPOI(ref l_Unresolved);
	}

	/// <summary>
	/// For each kind in m_POI, rings of growing radius are checked up to m_SearchRadius. Cells from
	/// all rings so far are tested nearest-first, and the first match ends the search. If no kind
	/// matches, the look-at state is cleared.
	/// </summary>
	void DetectPOI(ref bool a_Unresolved)
	{
		GridLogic l_GL = FindGL(transform.parent).GetComponent<GridLogic>();
		
		// Skipped until the grid reports it is set up, since positions are meaningless before
		// that.
		if(!l_GL.IsSetup())
			return;

		Point2DI l_OurPos = l_GL.GetPosition(gameObject);

		// list of cardinal directions to explore
		Point2DI[] l_Dirs = 
		{
			new Point2DI(1,0),
			new Point2DI(0,-1),
			new Point2DI(-1,0),
			new Point2DI(0,1),
		};

		for(int l_Type = 0; l_Type < m_POI.Count; ++l_Type)
		{
			Point2DI l_ScanPos = l_OurPos;
			POIEntry l_POIEntry = m_POI[l_Type];

			List<Point2DI> l_Cells = new List<Point2DI>();
			for(int l_Radius = 1; l_Radius <= l_POIEntry.m_SearchRadius; ++l_Radius)
			{
				// Steps diagonally to the ring's top-left corner. The four runs of 2*radius steps
				// then walk right, down, left and up back to that corner. Example, radius 1 from
				// (0,0): corner (-1,1), then
				// (0,1),(1,1),(1,0),(1,-1),(0,-1),(-1,-1),(-1,0),(-1,1).
				l_ScanPos += new Point2DI(-1,1);

				l_Cells.Add(l_ScanPos);

				// walk the edges of the square ring around us
				for(int l_Dir = 0; l_Dir < l_Dirs.Length; ++l_Dir)
				{
					Point2DI l_Neighbor = l_Dirs[l_Dir];
					for(int l_InRun = 0, l_InRunLength = l_Radius*2; l_InRun < l_InRunLength; ++l_InRun)
					{
						l_ScanPos += l_Neighbor;
						l_Cells.Add(l_ScanPos);
					}
				}


				// order our list of cells by length
				IOrderedEnumerable<Point2DI> l_OrderedCells = l_Cells.OrderBy(x => (x-l_OurPos).Length());


				foreach(Point2DI l_CellPosition in l_OrderedCells)
				{
					// Mood is index plus one, so 0 stays free to mean "nothing of interest".
					if(CheckPOICell(l_GL, l_CellPosition, l_POIEntry, l_Type+1))
						return;
				}
			}
		}

		// The mood float is reset only when the last entry had an animator bool name.
		if(m_CurrentPOI != null && m_CurrentPOI.m_AnimBool.Length != 0)
		{
			Utility.RecurseApplyBool(false, m_CurrentPOI.m_AnimBool, transform);
			RecurseApplyFloat(0.0f, "mood", transform);
		}

		BroadcastMessage("ResetLookAt");
		m_CurrentPOI = null;
		m_CurPOIGO = null;
	}


	/// <summary>
	/// Lays out and poses every segment from the current shape, appending each one's bend label to
	/// m_PreviousConfig.
	/// </summary>
	void ClassifyCurrentShape()
	{
		List<Point2DI> l_Shape = gameObject.GetComponent<IOccupier>().Shape;
		l_Shape.Add(m_LastBehindTailLocal[m_LastBehindTailLocal.Count-1]);
		// Pads the list with a virtual cell ahead of the head (head minus second cell, one step
		// forward) and the newest behind-tail cell. This way every real cell has a neighbour on
		// both sides.
		l_Shape.Insert(0, l_Shape[0] - l_Shape[1]);

		for(int l_C = 1; l_C < l_Shape.Count - 1; ++l_C)
		{
			GameObject l_GO = m_BodyParts[l_C - 1];
			Vector3 l_LocalPos = (Vector3)l_Shape[l_C];
			l_LocalPos.z = l_C * m_ZOffset + m_SnakeZOffset;
			l_GO.transform.localPosition = l_LocalPos;
			Point2DI l_RotDelta = l_Shape[l_C-1] - l_Shape[l_C];
			// Rotates the segment to face the cell in front. Example: a front cell at offset (0,1)
			// gives Atan2(1,0) = 90 degrees.
			l_GO.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(l_RotDelta.Y, l_RotDelta.X) * Mathf.Rad2Deg, Vector3.forward);

			String l_Dir = ClassifyPosition((Vector3)l_Shape[l_C-1], (Vector3)l_Shape[l_C], (Vector3)l_Shape[l_C+1]);

			String l_PreviousTile = "straight_to_" + l_Dir;
			l_GO.BroadcastMessage("Pose", l_PreviousTile);
			m_PreviousConfig.Add(l_Dir);
		}
	}

	public void AboutToFall(Point2DI a_Dir)
	{
		Utility.RecurseApplyBool(true, "Falling", transform);
	}

	/// <summary>
	/// Writes the color, the behind-tail history (count, then points), the segment count, then each
	/// segment's ISavesState components in list order. Load reads back in exactly this order.
	/// </summary>
	public void Save(ref BinaryWriter a_Sink)
	{
		UnitySerialize.Save(ref a_Sink, m_SnakeColor);

		a_Sink.Write(m_LastBehindTailLocal.Count);
		for(int l_I = 0; l_I < m_LastBehindTailLocal.Count; ++l_I)
		{
			m_LastBehindTailLocal[l_I].Save(ref a_Sink);
		}

		a_Sink.Write(m_BodyParts.Count);
		foreach(GameObject l_GO in m_BodyParts)
		{
			List<Component> l_Components = new List<Component>(l_GO.GetComponents<Component>());
			l_Components.OrderBy(x => PlatformSpecific.Type.GetGUID(x.GetType()));
			foreach(Component l_Component in l_Components)
			{
				if(l_Component is ISavesState)
				{
					(l_Component as ISavesState).Save(ref a_Sink);
				}
			}
		}
	}

	public void StoppedFalling()
	{
		Utility.RecurseApplyBool(false, "Falling", transform);

		// Spawn different shit based on which blocks are partially hanging off the board
		GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
		Point2DI l_Position = l_GL.GetPosition(gameObject);
		List<Point2DI> l_Shape = IOccupier.GetShape(gameObject);

		Instantiate(m_FallImpactSoundEffect, transform.position, Quaternion.identity);

		foreach(Point2DI l_Delta in l_Shape)
		{
			// (0,1) is subtracted to test the cell below each segment. Segments whose lower cell
			// is not free for this snake get an impact effect.
			if(!l_GL.CheckCellOnlyOccupy(gameObject, l_Position + l_Delta - new Point2DI(0,1)))
			{
				Instantiate(m_FallImpactEffect, (Vector3)(transform.position + l_Delta), Quaternion.identity);
			}
		}
	}

	/// <summary>
	/// Rebuilds segment objects by index with the same head, body and tail choice as Save's order.
	/// Each segment's state is loaded before Setup, and the shape is then read back from each
	/// segment's loaded local position.
	/// </summary>
	public void Load(ref BinaryReader a_Source)
	{
		UnitySerialize.Load(ref a_Source, ref m_SnakeColor);

		int l_Count = a_Source.ReadInt32();
		m_LastBehindTailLocal.Clear();
		for(int l_I = 0; l_I < l_Count; ++l_I)
		{
			Point2DI l_Delta = new Point2DI();
			l_Delta.Load(ref a_Source);
			m_LastBehindTailLocal.Add(l_Delta);
		}

		int l_Length = a_Source.ReadInt32();

		List<Point2DI> l_Shape = new List<Point2DI>();

		GameObject l_BodyPartsGroup = (GameObject)Instantiate(m_BodyPartsGroup);
		Utility.ReparentNoFuck(l_BodyPartsGroup.transform, transform);

		for(int l_I = 0; l_I < l_Length; ++l_I)
		{
			GameObject l_GO = (GameObject)Instantiate(l_I == 0 ? m_Head : l_I == l_Length-1 ? m_Tail : m_Body);
			l_GO.transform.parent = l_BodyPartsGroup.transform;
			m_BodyParts.Add(l_GO);

			List<Component> l_Components = new List<Component>(l_GO.GetComponents<Component>());
			l_Components.OrderBy(x => PlatformSpecific.Type.GetGUID(x.GetType()));
			foreach(Component l_Component in l_Components)
			{
				if(l_Component is ISavesState)
				{
					(l_Component as ISavesState).Load(ref a_Source);
				}
			}

			l_GO.BroadcastMessage("SetSpeed", m_AnimSpeed, SendMessageOptions.DontRequireReceiver);
			l_GO.SendMessage("Setup", SendMessageOptions.DontRequireReceiver);

			l_Shape.Add(new Point2DI(l_GO.transform.localPosition));
		}

		gameObject.GetComponent<IOccupier>().SetShapeNoUpdate(l_Shape);

		ClassifyCurrentShape();

		ApplyColor();

		// Runs after ClassifyCurrentShape, so AdjustZ's index-plus-one layering is the final z.
		AdjustZ();
	}

	/// <summary>
	/// Lengthens the snake by one, called only after a move. A new body segment takes the tail's
	/// current cell and the tail moves back into the newest behind-tail cell, so the history must
	/// hold at least two entries.
	/// </summary>
	public void Grow()
	{
		GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
		Transform l_WhereToParent = transform.GetChild(0); // we know we're 0 because growing only has to happen AFTER we did our move

		GameObject l_NewBody = (GameObject)Instantiate(m_Body, (Vector3)m_LastBehindTailLocal[1], Quaternion.identity);
		l_NewBody.transform.parent = l_WhereToParent;

		l_NewBody.SendMessage("Setup", SendMessageOptions.DontRequireReceiver);
		l_NewBody.BroadcastMessage("SetSpeed", m_AnimSpeed, SendMessageOptions.DontRequireReceiver);

		List<Point2DI> l_Shape = gameObject.GetComponent<IOccupier>().Shape;

		Point2DI l_NTHPos = m_LastBehindTailLocal[m_LastBehindTailLocal.Count-2];
		Vector3 l_MPos = (Vector3)m_LastBehindTailLocal[m_LastBehindTailLocal.Count-1];
		Point2DI l_TPos = l_Shape[l_Shape.Count-1];
		Point2DI l_PTPos = l_Shape[l_Shape.Count-2];
		String l_MPosToTPos = ClassifyPosition((Vector3)l_PTPos, (Vector3)l_TPos, l_MPos);

		// The old tail slot's label becomes the new body's bend. A slot is appended for the tail,
		// which is overwritten below with the tail's bend.
		m_PreviousConfig[m_PreviousConfig.Count-1] = l_MPosToTPos;
		m_PreviousConfig.Add("straight");

		l_NewBody.transform.localPosition = (Vector3)l_TPos;
		Point2DI l_RotDelta = l_PTPos - l_TPos;
		l_NewBody.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(l_RotDelta.Y, l_RotDelta.X) * Mathf.Rad2Deg, Vector3.forward);

		// animate new body to original configuration
		l_NewBody.BroadcastMessage("PlayAnim", "nothing_to_" + l_MPosToTPos);
		// Updated once right away so the new body shows its first animation frame instead of a
		// default pose.
		l_NewBody.GetComponent<VertexAnimator>().Update();

		// tail manipulation
		GameObject l_Tail = m_BodyParts[m_BodyParts.Count-1];
		l_MPos.z = (m_BodyParts.Count-1) * m_ZOffset +m_SnakeZOffset;
		l_Tail.transform.localPosition = l_MPos;
		// The tail's bend uses the previous history entry as the cell behind it.
		l_MPosToTPos = ClassifyPosition((Vector3)l_TPos, l_MPos, (Vector3)l_NTHPos);
		m_PreviousConfig[m_PreviousConfig.Count-1] = l_MPosToTPos;
		l_Tail.BroadcastMessage("Pose", "straight_to_"+ l_MPosToTPos);
		l_RotDelta = l_TPos - l_MPos;
		l_Tail.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(l_RotDelta.Y, l_RotDelta.X) * Mathf.Rad2Deg, Vector3.forward);

		// The new body goes just before the tail, keeping head first and tail last.
		m_BodyParts.Insert(m_BodyParts.Count-1, l_NewBody);


		
		l_Shape.Add(new Point2DI(l_MPos));

		gameObject.GetComponent<IOccupier>().Shape = l_Shape;

		// Drops the cell the tail just took over, so the previous entry becomes the newest
		// behind-tail cell.
		m_LastBehindTailLocal = new List<Point2DI>(m_LastBehindTailLocal.Take(m_LastBehindTailLocal.Count-1));



		for(int l_I = 0; l_I < m_BodyParts.Count; ++l_I)
		{
			Vector3 l_Pos = m_BodyParts[l_I].transform.localPosition;
			l_Pos.z = l_I * m_ZOffset + m_SnakeZOffset;
			m_BodyParts[l_I].transform.localPosition = l_Pos;
		}

		ApplyColor();
	}

	/// <summary>
	/// Builds vectors from the mid cell to the cells behind and in front. Unit grid steps give a
	/// dot of -1 for a straight line and 0 for a turn. Otherwise the sign of the cross product's z
	/// picks the side. Example: front (0,1), mid (0,0), behind (1,0) gives z = 1*1 - 0*0 = 1, so
	/// "right".
	/// </summary>
	string ClassifyPosition(Vector3 a_Infront, Vector3 a_Mid, Vector3 a_Behind)
	{
		Vector3 l_DirToBehind = a_Behind - a_Mid;
		Vector3 l_DirToInfront = a_Infront - a_Mid;
		if(Math.Abs(Vector3.Dot(l_DirToBehind, l_DirToInfront)) > 0.95f)
		{
			return "straight";
		}

		return (Vector3.Cross(l_DirToBehind, l_DirToInfront).z > 0.0f) ? "right" : "left";
	}

	/// <summary>
	/// Update drives the sucking once every segment animation has resolved.
	/// </summary>
	public void GetSucked()
	{
		m_GettingSucked = Sucking.Start;
		Utility.RecurseApplyBool(true, "SquashBeak", m_BodyParts[0].transform);
	}

	/// <summary>
	/// One sucking step. The front segment shrinks at the head spot, and each other segment moves
	/// one shape slot forward, animating from its own bend label to the label of the slot ahead.
	/// </summary>
	void ContinueSuck()
	{
		List<Point2DI> l_Shape = IOccupier.GetShape(gameObject);

		GridLogic l_GL = transform.parent.GetComponent<GridLogic>();

		// body pieces in
		m_BodyParts[0].transform.localPosition = new Vector3(0,0,-0.3f);
		m_BodyParts[0].BroadcastMessage("PlayAnim", "straight_to_nothing");

		for(int l_I = 1; l_I < m_BodyParts.Count; ++l_I)
		{
			int l_ShapeIdx = l_I - 1; // one off due to the head, which has no shape
			GameObject l_GO = m_BodyParts[l_I];
			String l_Config = m_PreviousConfig[l_ShapeIdx+1] + "_to_" + (l_ShapeIdx > 0 ? m_PreviousConfig[l_ShapeIdx] : "straight");

			Vector3 l_LocalPos = (Vector3)l_Shape[l_ShapeIdx];
			l_LocalPos.z = l_ShapeIdx * m_ZOffset + m_SnakeZOffset;
			l_GO.transform.localPosition = l_LocalPos;
			// Slot 0 has no cell in front, so it faces forward along -shape[1].
			Point2DI l_RotDelta = l_ShapeIdx > 0 ? l_Shape[l_ShapeIdx-1] - l_Shape[l_ShapeIdx] : - l_Shape[1];
			l_GO.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(l_RotDelta.Y, l_RotDelta.X) * Mathf.Rad2Deg, Vector3.forward);

			l_GO.BroadcastMessage("PlayAnim", l_Config);
		}
	}

	/// <summary>
	/// Runs after the grid accepted the move, with the occupier shape already updated. a_OldShape
	/// is the shape from before the move.
	/// </summary>
	public void PerformMove(Vector3 a_Direction, List<Point2DI> a_OldShape)
	{
		GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
		List<Point2DI> l_Shape = IOccupier.GetShape(gameObject);
		Point2DI l_Position = l_GL.GetPosition(gameObject);


		// The old tail cell becomes the newest behind-tail entry, and only the last three are
		// kept.
		m_LastBehindTailLocal.Add(a_OldShape[a_OldShape.Count-1]);

		if(m_LastBehindTailLocal.Count > 3)
		{
			m_LastBehindTailLocal = new List<Point2DI>(m_LastBehindTailLocal.Skip(m_LastBehindTailLocal.Count-3));
		}

		// The head origin moved by a_Direction, so every stored cell shifts by the opposite amount
		// to stay on the same board cell. Example: direction (1,0) turns old tail (-2,0) into
		// (-3,0).
		for(int l_I = 0; l_I < m_LastBehindTailLocal.Count; ++l_I)
		{
			m_LastBehindTailLocal[l_I] -= a_Direction;
		}

		// The extra cell lets the loop below look one past the tail with l_I+1.
		l_Shape.Add(m_LastBehindTailLocal[m_LastBehindTailLocal.Count-1]);



		// head
		GameObject l_GO = m_BodyParts[0];
		// The head's bend uses the move direction as front and the old second cell as behind. It
		// then animates back to "straight".
		String l_PrevFrameClassification = ClassifyPosition(a_Direction, new Vector3(0,0,0), (Vector3)a_OldShape[1]);
		m_PreviousConfig[0] = l_PrevFrameClassification;
		String l_Config = l_PrevFrameClassification + "_to_straight";

		l_GO.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(a_Direction.y, a_Direction.x) * Mathf.Rad2Deg, Vector3.forward);
		l_GO.BroadcastMessage("PlayAnim", l_Config);
		
		// body pieces
		for(int l_I = 1; l_I < m_BodyParts.Count; ++l_I)
		{
			l_GO = m_BodyParts[l_I];

			l_PrevFrameClassification = ClassifyPosition((Vector3)l_Shape[l_I-1], (Vector3)l_Shape[l_I], (Vector3)l_Shape[l_I+1]);
			l_Config = m_PreviousConfig[l_I] + "_to_" + l_PrevFrameClassification;
			m_PreviousConfig[l_I] = l_PrevFrameClassification;

			Vector3 l_LocalPos = (Vector3)l_Shape[l_I];
			l_LocalPos.z = l_I * m_ZOffset + m_SnakeZOffset;
			l_GO.transform.localPosition = l_LocalPos;
			Point2DI l_RotDelta = l_Shape[l_I-1] - l_Shape[l_I];
			l_GO.transform.localRotation = Quaternion.AngleAxis(Mathf.Atan2(l_RotDelta.Y, l_RotDelta.X) * Mathf.Rad2Deg, Vector3.forward);

			l_GO.BroadcastMessage("PlayAnim", l_Config);
		}
		// Overrides the per-index z set above with the index-plus-one layering.
		AdjustZ();

		GameObject l_Food = l_GL.WhatOccupies(l_Position).Find(x => x.GetComponent<Food>() != null);
		if(l_Food != null)
		{
			l_Food.GetComponent<Food>().Eat(gameObject);
			RecurseApplyTrigger("eat", transform);
		}

		Instantiate(m_MoveEffect, transform.position, Quaternion.identity);
	}

	/// <summary>
	/// Returns the nearest transform, starting at a_Cur and walking up, that has a GridLogic, or
	/// null if none does.
	/// </summary>
	Transform FindGL(Transform a_Cur)
	{
		if(a_Cur.GetComponent<GridLogic>() != null)
		{
			return a_Cur;
		}
		else if(a_Cur.parent != null)
		{
			return FindGL(a_Cur.parent);
		}
		return null;
	}

	/// <summary>
	/// Sets "SquashBeak" when the cell in front of the beak holds no Food and is either one of the
	/// snake's own cells or not free. Sets "SquashTail" when the cell past the tail is not free.
	/// </summary>
	public void CheckBeakTail()
	{
		List<Point2DI> l_Shape = IOccupier.GetShape(gameObject);

		if(l_Shape.Count > 1) // if shape count is 1, we dont need to/it'll break
		{
			Point2DI l_D =  -l_Shape[1];
			// Head facing comes from -shape[1], plus the beak angle. Example: shape[1] = (-1,0)
			// faces (1,0); a beak direction of (0,1) adds 90 degrees, giving the cell above.
			double l_Angle = Math.Atan2(l_D.Y, l_D.X) + Math.Atan2(m_BeakDirection.Y, m_BeakDirection.X);
			Vector3 dir = Quaternion.AngleAxis((float)l_Angle * Mathf.Rad2Deg, Vector3.forward) * Vector3.right;
		   
			GridLogic l_GL = FindGL(transform.parent).GetComponent<GridLogic>();
			Point2DI l_Position = l_GL.GetPosition(gameObject);


			// The cast uses Unity's object-to-bool conversion, which is true when a Food object
			// was found.
			bool l_SquashBeak = !(bool)l_GL.WhatOccupies(dir + l_Position).Find(x => x.GetComponent<Food>() != null);
			if(l_SquashBeak)
			{
				l_SquashBeak = l_Shape.Find(x => x.Equals(new Point2DI(dir))) != null || !l_GL.CheckCellOnlyOccupy(gameObject, dir + l_Position);
			}
			Utility.RecurseApplyBool(l_SquashBeak, "SquashBeak", m_BodyParts[0].transform);

			Utility.RecurseApplyBool(!l_GL.CheckCellOnlyOccupy(gameObject, m_LastBehindTailLocal[m_LastBehindTailLocal.Count-1] + l_Position), "SquashTail", m_BodyParts[m_BodyParts.Count-1].transform);
		}
	}

	/// <summary>
	/// Layers parts by index plus one. Example: m_ZOffset 0.01 and m_SnakeZOffset 0.01 put index 2
	/// at z 0.04.
	/// </summary>
	public void AdjustZ()
	{
		for (int l_C = 0; l_C < m_BodyParts.Count; ++l_C)
		{
			Transform l_Child = m_BodyParts[l_C].transform;
			Vector3 l_LocalPos = l_Child.localPosition;
			l_LocalPos.z = (l_C+1) * m_ZOffset + m_SnakeZOffset;
			l_Child.localPosition = l_LocalPos;
		}
	}

	public void MovedTo(Point2DI a_Position)
	{
		transform.localPosition = (Vector3)a_Position;
	}

	public void TriggerKilled()
	{
		if(m_GotKilled != null)
			m_GotKilled(gameObject);
	}


	/// <summary>
	/// Recursive over the effect hierarchy, and assumes each transform in it carries a
	/// ParticleSystem.
	/// </summary>
	void ApplyParticleColor(Transform a_Current, Color a_Color)
	{
		ParticleSystem l_PS = a_Current.GetComponent<ParticleSystem>();
		l_PS.startColor = a_Color;
		
		for(int l_C = 0; l_C < a_Current.childCount; ++l_C)
		{
			ApplyParticleColor(a_Current.GetChild(l_C), a_Color);
		}
	}

	public void Kill()
	{
		Kill(null);
	}

	/// <summary>
	/// Starts the death countdown, plays the spiked or fell-off effect depending on whether a
	/// killer was given, then bursts and hides each segment.
	/// </summary>
	public void Kill(GameObject a_Killer)
	{
		m_CurDeathDelay = m_DeathDelay;
		if(a_Killer != null)
		{
			Instantiate(m_SpikedEffect, transform.position, Quaternion.identity);
		}
		else
		{
			Instantiate(m_FellOffLevelEffect, transform.position, Quaternion.identity);
		}

		Transform l_Parts = transform.GetChild(0);
		for(int l_I = 0; l_I < l_Parts.childCount; ++l_I)
		{
			Transform l_BodyPart = l_Parts.GetChild(l_I);
			Vector3 l_Position = l_BodyPart.position;

			GameObject l_Effect = (GameObject)Instantiate(m_SegmentDeathEffect, l_Position, Quaternion.identity);

			ApplyParticleColor(l_Effect.transform, m_SnakeColor);

			l_BodyPart.gameObject.SetActive(false);
		}

		GetComponent<DynamicOccupier>().enabled = false;

		GridLogic l_GL = FindGL(transform).GetComponent<GridLogic>();
		// If a grid load finishes before the countdown ends, SkipExtraUndo marks this death so
		// Update skips its undo handling.
		l_GL.FinnishedLoad += SkipExtraUndo;
	}

	/// <summary>
	/// True once Kill has run, because only Kill moves m_CurDeathDelay off the -10 sentinel.
	/// </summary>
	public bool IsDead()
	{
		return m_CurDeathDelay != -10.0f;
	}

	/// <summary>
	/// Each cell takes the spot of the cell ahead, minus the direction, because the head origin
	/// itself moves. Iterating from the tail means every read sees an unchanged cell. Example:
	/// [(0,0),(-1,0),(-2,0)] moving (0,1) gives [(0,0),(0,-1),(-1,-1)].
	/// </summary>
	public bool Move(Vector3 a_Direction)
	{
		GridLogic l_GL = transform.parent.GetComponent<GridLogic>();
		List<Point2DI> l_Shape = IOccupier.GetShape(gameObject);
		List<Point2DI> l_NewShape = new List<Point2DI>(l_Shape);
		Point2DI l_Dir = new Point2DI(a_Direction);

		for (int l_S = l_NewShape.Count-1; l_S > 0; --l_S)
		{
			l_NewShape[l_S] = l_NewShape[l_S-1] - l_Dir;
		}

		Point2DI l_Position = l_GL.GetPosition(gameObject);

		// Rejects shapes that overlap themselves. Example: reversing with (-1,0) from the line
		// above puts cell 2 at (0,0), on the head.
		for (int l_S = 0; l_S < l_NewShape.Count; ++l_S)
		{
			Point2DI l_OneBlock = l_NewShape[l_S];
			for (int l_S2 = l_S + 1; l_S2 < l_NewShape.Count; ++l_S2)
			{
				if (l_OneBlock.Equals(l_NewShape[l_S2]))
				{
					Instantiate(m_InvalidMoveEffect, transform.position, Quaternion.identity);
					return false;
				}
			}
		}


		// A target cell already holding this snake is refused before the grid is asked.
		if(l_GL.WhatOccupies(a_Direction + l_Position).Find(x => x == gameObject) == null)
		{
			if(l_GL.TryMoveNewShape(gameObject, l_Position, new Point2DI(a_Direction), l_NewShape))
			{
				PerformMove(a_Direction, l_Shape);
				return true;
			}
		}


		Instantiate(m_InvalidMoveEffect, transform.position, Quaternion.identity);

		return false;
	}
	
	/// <summary>
	/// Not resolved while any segment component reports unresolved, while being sucked in, or while
	/// dying.
	/// </summary>
	public bool IsResolved()
	{
		// if any of our children need resolving
		Transform l_BodyParts = transform.GetChild(0);
		for(int l_I = 0; l_I < l_BodyParts.childCount; ++l_I)
		{
			Transform l_BodyPart = l_BodyParts.GetChild(l_I);

			Component[] l_Components = l_BodyPart.GetComponents<Component>();
			foreach(Component l_Component in l_Components)
			{
				if(l_Component is IIsResolved && !(l_Component as IIsResolved).IsResolved())
				{
					return false;
				}
			}
		}

		return m_GettingSucked == Sucking.Not && m_CurDeathDelay == -10.0f;
	}

	/// <summary>
	/// One-shot handler: it unsubscribes itself and sets the camera color to this snake's color.
	/// </summary>
	void SkipExtraUndo()
	{
		m_SkipExtraUndo = true;
		GridLogic l_GL = FindGL(transform).GetComponent<GridLogic>();
		l_GL.FinnishedLoad -= SkipExtraUndo;

		GameObject l_GameCamera = GameObject.Find("GameCamera");
		GameCameraMovement l_GameCameraScript = l_GameCamera.GetComponent<GameCameraMovement>();
		l_GameCameraScript.SetCurColor(m_SnakeColor);
	}
	
	/// <summary>
	/// Death takes priority over sucking, and sucking over the per-frame beak and tail check.
	/// </summary>
	public void Update()
	{
		if(m_CurDeathDelay != -10.0f)
		{
			m_CurDeathDelay -= Time.deltaTime;
			if(m_CurDeathDelay <= 0.0f)
			{
				GridLogic l_GL = FindGL(transform).GetComponent<GridLogic>();

				l_GL.Remove(gameObject);

				if(!m_SkipExtraUndo)
				{
					// Only when no grid load finished since Kill: the UI undo effect plays and the
					// grid step is reassigned.
					string l_BaseUIString = "GameUIRootJr";
			
					GameObject.Find(l_BaseUIString).SendMessage("UndoEffect", SendMessageOptions.DontRequireReceiver);
					
					l_GL.CurrentStep = l_GL.CurrentStep; // this forces it to pop the undo
					
					GameObject l_GameCamera = GameObject.Find("GameCamera");
					GameCameraMovement l_GameCameraScript = l_GameCamera.GetComponent<GameCameraMovement>();
					l_GameCameraScript.SetCurColor(m_SnakeColor);
					l_GL.FinnishedLoad -= SkipExtraUndo;
				}
				
				Destroy(gameObject);
			}
		}
		else if(m_GettingSucked != Sucking.Not)
		{
			// check animations
			Transform l_BodyParts = transform.GetChild(0);
			// Sucking waits until every segment's animation components report resolved.
			for(int l_I = 0; l_I < l_BodyParts.childCount; ++l_I)
			{
				Transform l_BodyPart = l_BodyParts.GetChild(l_I);

				Component[] l_Components = l_BodyPart.GetComponents<Component>();
				foreach(Component l_Component in l_Components)
				{
					if(l_Component is IIsResolved && !(l_Component as IIsResolved).IsResolved())
					{
						return; // early out, we're not resolved
					}
				}
			}

			// The first resolved step after GetSucked keeps the head; each later step removes the
			// front segment. Example: three segments report 3, 2, 1, then 0, after which the snake
			// is removed and destroyed.
			if(m_GettingSucked != Sucking.Start)
			{
				// the head already got sucked in, so move on
				m_BodyParts[0].transform.parent = null;
				Destroy(m_BodyParts[0]);
				m_BodyParts.RemoveAt(0);
			}


			// let's push it in a litle bit
			if(m_Sucking != null)
				m_Sucking(m_BodyParts.Count);

			// check if we're done
			if(m_BodyParts.Count == 0)
			{
				transform.parent.GetComponent<GridLogic>().Remove(gameObject);
				Destroy(gameObject);
			}
			else
			{
				ContinueSuck();
			}

			// From here on, each step removes a segment.
			m_GettingSucked = Sucking.Doing;
		}
		else
		{
			CheckBeakTail();
		}
	}
}
