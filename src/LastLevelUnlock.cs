/*
 * Drives the unlock animation for a group of levels through the Animator on the first child.
 * DoUnlocks reads each listed level's LevelNode state. Levels that were completed earlier set a
 * per-level Skip flag at once. Levels just completed are queued, and their Done flags are set in
 * Update after m_UnlockDelay. When every listed level is completed, an all-levels flag is set
 * either at once or after m_UnlockAllDelay. trailStart and trailStop spawn and stop effects at the
 * attach joint chosen by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LastLevelUnlock : MonoBehaviour
{
	public List<GameObject> m_Levels;
	public List<GameObject> m_AttachJoints;
	public float m_UnlockDelay;
	public float m_UnlockAllDelay;

	private float m_CurUnlockDelay;
	private float m_CurUnlockAll;

	private List<int> m_JustCompleted = new List<int>();

	public GameObject trailFX;
	private GameObject trailFXInst;
	public GameObject splashFX;

	private int index;

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_CurUnlockDelay > 0.0f)
		{
			m_CurUnlockDelay -= Time.deltaTime;
			if (m_CurUnlockDelay <= 0.0f)
			{
				Animator animator = transform.GetChild(0).GetComponent<Animator>();
				
				for (int i = 0; i < m_JustCompleted.Count; ++i)
				{
					// Flag names are one-based, so the level at index 0 sets "1Done".
					animator.SetBool((m_JustCompleted[i] + 1) + "Done", true);
				}
			}
		}
		if (m_CurUnlockAll > 0.0f)
		{
			m_CurUnlockAll -= Time.deltaTime;
			if (m_CurUnlockAll <= 0.0f)
			{
				Animator animator = transform.GetChild(0).GetComponent<Animator>();
				animator.SetBool("allCompleted", true);
				
			}
		}
	}
	void DoUnlocks()
	{
		LevelState state = GetComponent<LevelNode>().CurrentLevelState;
		
		Animator animator = transform.GetChild(0).GetComponent<Animator>();
		
		int countJustCompleted = 0;
		int countTotal = 0;
		for (int i = 0; i < m_Levels.Count; ++i)
		{
			LevelNode node = m_Levels[i].GetComponent<LevelNode>();
			// Relies on the LevelState order: any state below JustCompleted counts as unfinished
			// and is left out of both counts.
			if (node.CurrentLevelState < LevelState.JustCompleted)
			{
				continue;
			}
			++countTotal;
			if (node.CurrentLevelState == LevelState.JustCompleted)
			{
				// Completed on this visit: its "Done" flag follows in Update after m_UnlockDelay.
				m_JustCompleted.Add(i);
				m_CurUnlockDelay = m_UnlockDelay;
				++countJustCompleted;
				continue;
			}
			animator.SetBool((i + 1) + "Skip", true);
		}
		// If all levels are done and at least one is fresh, allCompleted is set after a delay; if
		// all were done earlier, allSkip is set at once.
		if (countJustCompleted > 0 && countTotal == m_Levels.Count)
		{

			m_CurUnlockAll = m_UnlockAllDelay;
		} else if (countTotal == m_Levels.Count)
		{
			animator.SetBool("allSkip", true);
		}
	}
	
	public void trailStart() {
		// The trail is parented to the joint so it follows the joint as it animates.
		trailFXInst = (GameObject)Instantiate(trailFX, 
		                                      m_AttachJoints[index].transform.position, 
		                                      Quaternion.identity);
		trailFXInst.transform.parent = m_AttachJoints[index].transform;
		
		print("start trail on " + index);
	}
	
	public void trailStop() {
		print("stop trail");
		// Turning off looping before Stop lets the particles already emitted play out; a splash is
		// then spawned at the same joint.
		trailFXInst.GetComponent<ParticleSystem>().loop = false;
		trailFXInst.GetComponent<ParticleSystem>().Stop();
		
		GameObject splash = (GameObject)Instantiate(splashFX,m_AttachJoints[index].transform.position,Quaternion.identity);
	}
}
