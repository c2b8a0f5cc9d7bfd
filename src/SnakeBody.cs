/*
 * Plays this body segment's vertex animations and picks its colour from the material's
 * _GradientTex texture. Setup reads the texture size. SetColor then chooses a row and
 * UpdateSelected slides along the columns, and both push the resulting UV to the _ColorIdx vector
 * of every material on this object and all its children. Setup must run first, or the step sizes
 * stay zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnakeBody : MonoBehaviour
{
	private bool m_Selected = false;
	private float m_Speed = 1.0f;

	//color fetching stuff
	private float m_InvHalfTexWidth = 0;
	private float m_InvTexHeight = 0;
	private Vector4 m_UV = new Vector4(0,0,0,0);

	public void SetSpeed(float a_Val)
	{
		m_Speed = a_Val;	
	}

	public void PlayAnim(string a_Anim)
	{
		GetComponent<VertexAnimator>().Play(a_Anim, VertexAnimator.PlayMode.ToEnd, m_Speed);
	}

	public void Setup()
	{
		Texture l_Tex = GetComponent<Renderer>().material.GetTexture("_GradientTex");		
		m_InvHalfTexWidth = 0.5f / (float)l_Tex.width;
		m_InvTexHeight = 1.0f / (float)l_Tex.height;
		m_UV.x = m_InvHalfTexWidth;
	}

	public void Pose(string a_Anim)
	{
		VertexAnimator l_Animator = GetComponent<VertexAnimator>();
		l_Animator.PoseAnim(a_Anim, l_Animator.GetLength(a_Anim));
	}

	public void SetColor(int a_Val)
	{
		// Aims at the centre of row a_Val, but the modulo by two row heights keeps only its
		// parity. With a 4-pixel-high texture, a_Val 1 gives 1-0.375=0.625 and a_Val 2 gives
		// 1-0.125=0.875.
		m_UV.y = 1.0f - (m_InvTexHeight * (float)a_Val + m_InvTexHeight * 0.5f) % (m_InvTexHeight * 2);
		UpdateColorIdx(transform);
	}

	private void UpdateColorIdx(Transform a_Current)
	{
		if(a_Current.GetComponent<Renderer>() != null)
		{
			foreach(Material l_Mat in a_Current.GetComponent<Renderer>().materials)
			{
				l_Mat.SetVector("_ColorIdx", m_UV);
			}	
		}
		for(int l_ChildIdx = 0; l_ChildIdx < a_Current.childCount; l_ChildIdx++)
		{
			UpdateColorIdx(a_Current.GetChild(l_ChildIdx));
		}
	}

	public void UpdateSelected(float x)
	{
		// Maps x from 0 to 1 onto the first through last texel centres; a width of 8 gives 0.0625
		// to 0.9375.
		m_UV.x = Mathf.Lerp(m_InvHalfTexWidth, 1.0f - m_InvHalfTexWidth, x);
		UpdateColorIdx(transform);
	}
}
