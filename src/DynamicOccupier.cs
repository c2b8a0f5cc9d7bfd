/*
 * Moves a grid occupant in accelerating steps. Fall starts a slide, and Update hands the object to
 * the next grid cell once its rounded position changes, then reports resolved. StoppedFalling
 * makes Update glide into the recorded cell and stop.
 */
using UnityEngine;

public class DynamicOccupier : IOccupier, IIsResolved
{
    enum FallingState
    {
        Falling,
        Last,
        Complete,
        Next,
    }

    float m_CurSpeed = 0;
    Vector3 m_Direction;
    float m_Acceleration = 2;
    FallingState m_State = FallingState.Complete;

    public DynamicOccupier()
        : base(IOccupier.EType.Dynamic)
    {
    }

    public void Fall(Point2DI a_Direction)
    {
        m_Direction = a_Direction;
        BroadcastMessage("AboutToFall", a_Direction, SendMessageOptions.DontRequireReceiver);
        m_State = FallingState.Falling;
        Point2DI position = transform.parent.GetComponent<GridLogic>().GetPosition(gameObject);
    }

    public bool IsResolved()
    {
        // Next counts as resolved, so Update idles between cells. m_CurSpeed is kept, so a later
        // Fall carries on at the speed already built up.
        return m_State == FallingState.Complete || m_State == FallingState.Next;
    }

    public void StoppedFalling()
    {
        m_State = FallingState.Last;
    }

    public void Update()
    {
        if (!IsResolved())
        {
            m_CurSpeed += m_Acceleration * Time.deltaTime;
            Point2DI roundedPosition = transform.parent.GetComponent<GridLogic>().GetPosition(gameObject);
            if (m_State == FallingState.Falling)
            {
                transform.localPosition += m_Direction * m_CurSpeed;
                Vector3 rounded = transform.localPosition.Round();
                if (roundedPosition != rounded)
                {
                    // The position is saved and written back, so the object keeps its mid-slide
                    // place whatever the grid call does to it.
                    Vector3 pos = transform.localPosition;
                    transform.parent.GetComponent<GridLogic>().MoveObjectToCell(gameObject, new Point2DI(rounded));
                    transform.localPosition = pos;
                    m_State = FallingState.Next;
                }
            }
            else
            {
                Vector3 target = m_Direction * m_CurSpeed;
                // The object snaps once one step would cover the distance left. At speed 0.3 with
                // 0.2 remaining, it lands on the cell, becomes Complete and its speed resets.
                if (target.magnitude > ((Vector3)roundedPosition - transform.localPosition).magnitude)
                {
                    transform.localPosition = roundedPosition;
                    m_State = FallingState.Complete;
                    m_CurSpeed = 0;
                }
                else
                {
                    transform.localPosition += target;
                }
            }
        }
    }
}
