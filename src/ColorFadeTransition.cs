/*
 * Fades the attached renderer's material "_Color" from m_StartColor to m_EndColor over
 * m_TimeToFade seconds after BeginFade, then invokes the inherited m_FadeCompleted once; m_CurTime
 * of -1 means idle.
 */
using System;
using UnityEngine;

public class ColorFadeTransition : IScreenTransition
{
	public Vector4 m_StartColor;
	public Vector4 m_EndColor;
	public float m_TimeToFade;
	float m_CurTime = -1.0f;
	
	public override void BeginFade ()
	{
		m_CurTime = m_TimeToFade;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_CurTime > 0.0f)
		{
			// The lerp factor is elapsed time over total: with m_TimeToFade 2 and m_CurTime 1.5 it
			// is 0.25.
			GetComponent<Renderer>().material.SetVector("_Color", Vector4.Lerp(m_StartColor, m_EndColor, (m_TimeToFade - m_CurTime) / m_TimeToFade));
			m_CurTime = Math.Max(m_CurTime - Time.deltaTime, 0.0f);
		}
		else if (m_CurTime == 0.0f)
		{
			m_FadeCompleted();
			m_CurTime = -1.0f;
		}
	}
}
