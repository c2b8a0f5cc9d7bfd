/*
 * Moves grid objects between this portal and its linked m_EndPoint portal on the same GridLogic
 * grid. An object stepping on is kept in m_CurrentTeleporting if the endpoint can hold it at the
 * same offset. Update then parents it under TeleportAnimator, plays Teleport01, and calls Grab on
 * the endpoint, which moves it on the grid and plays Teleport02 before the endpoint's Update
 * returns it to the grid. m_CurrentRecieving marks an object that arrived or was refused here, so
 * it is not sent again until fully gone, and IsResolved is false while any step is pending.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : MonoBehaviour, IIsResolved, IGridEntryNotified {
	public GameObject m_EndPoint;
   public GameObject m_FailedBlocked;
   public GameObject m_FailedNotBlocked;
   public GameObject m_DeactivatedEffect;
	public GameObject m_TeleportSoundEffect;
    public GameObject m_TeleportFailedEffect;
    public Transform m_DeactivatedEffectJoint;

    private GameObject m_DeactivatedInstance;
   private bool m_ChangeEffectActive = false;
   /// <summary>
   /// Whether another object is on either portal cell; drives the deactivated effects and the
   /// 'active' bool.
   /// </summary>
   private bool m_ChangeEffectActiveValue = false;
   private GameObject m_CurrentTeleporting = null;
   private GameObject m_CurrentRecieving = null;

   public void Setup()
   {
      GridLogic gl = this.transform.parent.gameObject.GetComponent<GridLogic>();
      // Setup needs this portal to be a child of a GridLogic; every grid call here goes through
      // transform.parent.
      gl.FinnishedLoad += new GridLogic.FinnishedLoadDelegate(this.LoadDone);

      m_DeactivatedInstance = Instantiate<GameObject>(m_DeactivatedEffect, this.transform.position, Quaternion.identity);
       if (m_DeactivatedEffectJoint != null)
        {
            m_DeactivatedInstance.transform.position = m_DeactivatedEffectJoint.position;
        }else{
            print("portal fx attach joint not specified");
        }
      // Starts hidden; Update shows it on both portals while either cell is occupied.
      m_DeactivatedInstance.SetActive(false);
   }

   void RecurseSetBool(string a_Name, bool a_Val, Transform a_Transform)
   {
      // Children are handled first, then this transform gets Open or Close and the bool.
      for(int i = 0; i < a_Transform.childCount; i++)
      {
          RecurseSetBool(a_Name, a_Val, a_Transform.GetChild(i));
      }
      if(a_Val)
      {
          a_Transform.SendMessage("Open", SendMessageOptions.DontRequireReceiver);
      }
      else
      {
          a_Transform.SendMessage("Close", SendMessageOptions.DontRequireReceiver);
      }
      Animator anim = a_Transform.GetComponent<Animator>();
      if (anim != null)
      {
         anim.SetBool(a_Name, a_Val);
      }
   }

   void Entered(Point2DI a_From, Point2DI a_To, GameObject a_Object)
   {
      // Set before any early return, so every entry refreshes the effects.
      m_ChangeEffectActive = true;
      // An object that arrived or was refused here is ignored until Left clears it.
      if (a_Object == m_CurrentRecieving)
      {
         return;
      }
      if (a_From == null)
      {
         m_CurrentRecieving = a_Object;
      }
      else
      {
         GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
         Point2DI p = gl.GetPosition(this.gameObject);
         // Offset of the object's root from the cell it entered: a root at (2,3) entering (4,3)
         // gives (-2,0), so with the endpoint at (10,5) Accomodates tests a root at (8,5).
         Point2DI offset = gl.GetPosition(a_Object) - a_To;
         if (m_EndPoint.GetComponent<Portal>().Accomodates(a_Object, offset))
         {
            Snake snake = a_Object.GetComponent<Snake>();
            if (snake)
            {
               if (snake.m_Killed)
               {
                  return;
               }
               // GOKilled drops the pending teleport if the snake dies; Update unsubscribes after
               // the hand-off.
               snake.m_GotKilled += new Snake.GotKilled(this.GOKilled);
            }
            m_CurrentTeleporting = a_Object;
         }
         else
         {
            Point2DI endPoint = gl.GetPosition(m_EndPoint);
            // Markers appear only when no non-portal object is on the endpoint cell: one per shape
            // cell on the far side, marked blocked or not.
            if (gl.WhatOccupies(endPoint).Find(delegate (GameObject x) { return x.GetComponent<Portal>() == null; }) == null)
            {
               foreach (Point2DI o in IOccupier.GetShape(a_Object))
               {
                  Point2DI farCell = o + endPoint + offset;
                  Vector3 markerPos = gl.transform.localToWorldMatrix.MultiplyPoint3x4((Vector3)farCell);
                  markerPos.z = -5.0f;
                  if (!gl.CheckCellOnlyOccupy(a_Object, farCell))
                  {
                     Instantiate<GameObject>(m_FailedBlocked, markerPos, Quaternion.identity);
                  }
                  else
                  {
                     Instantiate<GameObject>(m_FailedNotBlocked, markerPos, Quaternion.identity);
                  }
               }
            }
            Instantiate<GameObject>(m_TeleportFailedEffect, this.transform.position, Quaternion.identity);
            // Recorded so a refused object is not retried while it stays here.
            m_CurrentRecieving = a_Object;
         }
      }
   }

   void Left(Point2DI a_From, Point2DI a_To, GameObject a_Object)
   {
      m_ChangeEffectActive = true;
      if (m_CurrentRecieving == null)
      {
         return;
      }
      GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
      Point2DI p = gl.GetPosition(this.gameObject);
      Point2DI ro = gl.GetPosition(a_Object);
      List<Point2DI> rp = IOccupier.GetShape(a_Object);
      foreach (Point2DI sp in rp)
      {
         // A shape cell still covering the portal means the object has not fully left.
         if (p.Equals(sp + ro))
         {
            return;
         }
      }
      m_CurrentRecieving = null;
   }

   /// <summary>
   /// Called on the endpoint by Entered before committing a teleport.
   /// </summary>
   public bool Accomodates(GameObject a_GO, Point2DI a_Offset)
   {
      GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
      bool shapeRigidity = a_GO.GetComponent<IOccupier>().m_IsRigidShape;
      return gl.MayOccupy(a_GO, gl.GetPosition(this.gameObject) + a_Offset);
   }

   public void Grab(GameObject a_GO, Point2DI a_From)
   {
      GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
      bool shapeRigidity = a_GO.GetComponent<IOccupier>().m_IsRigidShape;
      // Recorded first, so Entered ignores this object here until it leaves.
      m_CurrentRecieving = a_GO;
      Transform animatorTrans = transform.Find("TeleportAnimator");
      if (shapeRigidity)
      {
         Point2DI p = gl.GetPosition(this.gameObject);
         Point2DI ro = gl.GetPosition(a_GO);
         // a_From is the sender's cell, so np is the root's offset from it and is kept here:
         // sender (4,3), root (2,3) and receiver (10,5) put the root at (8,5).
         Point2DI np = ro - a_From;
         gl.MoveObjectToCell(a_GO, p + np);
         Utility.ReparentNoFuck(m_CurrentRecieving.transform, animatorTrans);
         m_CurrentRecieving.transform.localPosition = (Vector3)np;
         m_CurrentRecieving.SendMessage("AdjustZ", SendMessageOptions.DontRequireReceiver);
      }
      animatorTrans.GetComponent<Animation>().Play("Teleport02");
   }

   void LoadDone()
   {
      GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
      // After a load, a snake already on this portal counts as received, so it is not teleported
      // until it steps off.
      m_CurrentRecieving = gl.WhatOccupies(gl.GetPosition(this.gameObject)).Find(delegate (GameObject x) { return x.GetComponent<Snake>() != null; });
      m_CurrentTeleporting = null;
   }

	public bool IsResolved()
	{
      // Not resolved while Teleport01 plays, while a teleport is pending, or while a received
      // object is still parented under the animator.
      return !(transform.Find("TeleportAnimator").GetComponent<Animation>().IsPlaying("Teleport01") || (m_CurrentTeleporting != null) || ((m_CurrentRecieving != null) && (m_CurrentRecieving.transform.parent == transform.Find("TeleportAnimator"))));
	}
    //needed stuff =========================================

    public void AddedGrid()
    {
        GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
        gl.SubCellEntered(gl.GetPosition(this.gameObject), this.Entered);
        gl.SubCellLeft(gl.GetPosition(this.gameObject), this.Left);
    }

   public void GOKilled(GameObject a_GO)
   {
      if (a_GO == m_CurrentTeleporting)
      {
         m_CurrentTeleporting = null;
      }
   }

    public void RemovedGrid()
    {
        GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
        gl.UnSubCellEntered(gl.GetPosition(this.gameObject), this.Entered);
        gl.UnSubCellLeft(gl.GetPosition(this.gameObject), this.Left);
    }

    void Update()
   {
      if (m_ChangeEffectActive)
      {
         GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
         // True when either this portal's cell or the endpoint's cell holds anything besides the
         // portal itself.
         m_ChangeEffectActiveValue = (gl.WhatOccupies(gl.GetPosition(this.gameObject)).Find(delegate (GameObject x) { return x != this.gameObject; }) != null) ||
                                 (gl.WhatOccupies(gl.GetPosition(m_EndPoint)).Find(delegate (GameObject x) { return x != m_EndPoint; }) != null);
         m_EndPoint.GetComponent<Portal>().m_DeactivatedInstance.SetActive(m_ChangeEffectActiveValue);
         m_DeactivatedInstance.SetActive(m_ChangeEffectActiveValue);
         m_ChangeEffectActive = false;

         //recurse for child portion of the "End" part
         RecurseSetBool("active", !m_ChangeEffectActiveValue, m_EndPoint.transform);
         // An occupied pair reads as inactive: 'active' is set false and Close is sent on both
         // hierarchies.
         RecurseSetBool("active", !m_ChangeEffectActiveValue, this.transform);
      }

      if (m_CurrentTeleporting)
      {
          //if not done id done,if done tell the portal that we can from that it can grab us
         Transform animatorTrans = transform.Find("TeleportAnimator");
         // First frame of a teleport: attach the object to the animator at its offset from the
         // portal, start Teleport01 and play the sound.
         if (m_CurrentTeleporting.transform.parent != animatorTrans)
         {
            transform.Find("TeleportAnimator").GetComponent<Animation>().Play("Teleport01");
            GridLogic gl = this.transform.parent.GetComponent<GridLogic>();
            Point2DI op = gl.GetPosition(m_CurrentTeleporting) - gl.GetPosition(this.gameObject);
             Utility.ReparentNoFuck(m_CurrentTeleporting.transform, animatorTrans);
            m_CurrentTeleporting.transform.localPosition = (Vector3)op;
            m_CurrentTeleporting.SendMessage("AdjustZ", SendMessageOptions.DontRequireReceiver);
            Instantiate<GameObject>(m_TeleportSoundEffect, this.transform.position, Quaternion.identity);
         }
         // On the first frame Play has just been called, so the hand-off waits for Teleport01 to
         // end.
         if (animatorTrans.GetComponent<Animation>().IsPlaying("Teleport01") == false)
         {
            m_EndPoint.GetComponent<Portal>().Grab(m_CurrentTeleporting, this.transform.parent.GetComponent<GridLogic>().GetPosition(this.gameObject));
            Snake snake = m_CurrentTeleporting.GetComponent<Snake>();
            if (snake)
            {
               snake.m_GotKilled -= new Snake.GotKilled(this.GOKilled);
            }
            m_CurrentTeleporting = null;
         }
      }
      else if (m_CurrentRecieving != null && m_CurrentRecieving.transform.parent != transform.parent && transform.GetChild(0).GetComponent<Animation>().IsPlaying("Teleport02") == false)
      {
          // After the endpoint's Teleport02 stops, the object returns to the grid's hierarchy; the
          // parent check makes this happen only once.
          Utility.ReparentNoFuck(m_CurrentRecieving.transform, transform.parent);
          // Adds the portal's local position so the object's offset from the portal becomes a
          // grid-local position.
          m_CurrentRecieving.transform.localPosition += transform.localPosition;
          m_CurrentRecieving.SendMessage("AdjustZ", SendMessageOptions.DontRequireReceiver);
      }
   }
}
