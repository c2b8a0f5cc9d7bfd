/*
 * Removes this object after the grid settles: when the next load finishes, and/or on the second
 * resolved step after Start. Removal either fires the 'end' trigger through the hierarchy or, with
 * m_UseTrigger off, unsubscribes and destroys the object through RemoveOnDone.
 */
using UnityEngine;

public class RemoveWhenGridLogicSteps : MonoBehaviour {
	public bool m_UseTrigger = true;
   public bool m_OnLoadStep = true;
   public bool m_OnMove = true;
	private GridLogic m_GL;
	private bool m_Resub = false;

	void Start ()
	{
		// Needs an object named GridLogic in the scene.
		m_GL = GameObject.Find("GridLogic").GetComponent<GridLogic>();
      if (m_OnMove)
      {
         m_GL.ResolvedStep += new GridLogic.ResolvedStepDelegate(this.WaitOnNextStep);
      }
      if (m_OnLoadStep)
      {
         m_GL.FinnishedLoad += new GridLogic.FinnishedLoadDelegate(this.RemoveOnFinnishedLoad);
      }
	}

   void Update()
   {
      if (m_Resub)
      {
         m_Resub = false;
         // Subscribing here, a frame after the first step, makes the next resolved step the one
         // that removes.
         m_GL.ResolvedStep += new GridLogic.ResolvedStepDelegate(this.RemoveOnStep);
      }
   }

   void RemoveOnDone()
   {
      if (m_OnMove)
      {
         // Removing a handler that is not subscribed does nothing, so these calls have no effect
         // when a handler has already removed itself.
         m_GL.ResolvedStep -= new GridLogic.ResolvedStepDelegate(this.RemoveOnStep);
      }
      if (m_OnLoadStep)
      {
         m_GL.FinnishedLoad -= new GridLogic.FinnishedLoadDelegate(this.RemoveOnFinnishedLoad);
      }
      Destroy(this.gameObject);
   }

   void RemoveOnFinnishedLoad()
	{
      m_GL.FinnishedLoad -= new GridLogic.FinnishedLoadDelegate(this.RemoveOnFinnishedLoad);
		if (m_UseTrigger)
		{
         Utility.RecurseTrigger("end", transform);
		}
		else
		{
         RemoveOnDone();
		}
	}

   void WaitOnNextStep(ref bool a_Unused)
   {
      m_GL.ResolvedStep -= new GridLogic.ResolvedStepDelegate(this.WaitOnNextStep);
      m_Resub = true;
   }

   void RemoveOnStep(ref bool a_Unused)
   {
      m_GL.ResolvedStep -= new GridLogic.ResolvedStepDelegate(this.RemoveOnStep);
      if (m_UseTrigger)
      {
         Utility.RecurseTrigger("end", transform);
      }
      else
      {
         RemoveOnDone();
      }
   }
}
