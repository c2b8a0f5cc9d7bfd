/*
 * Handles grid events for one box: removal with an optional gib, pushes with animator triggers and
 * dust, plain moves, and fall impacts. Each grid call goes through the GridLogic on the parent
 * transform, so the box must be parented to the grid.
 */
using UnityEngine;

public class BoxLogic : MonoBehaviour
{
    public GameObject m_FallImpactEffect;
    public GameObject m_PushedEffectGround;
    public GameObject m_PushedUpEffect;
    public GameObject m_GibPrefab;

    public void Kill()
    {
        // The box leaves the grid before it is destroyed. If a gib prefab is set, the gib spawns
        // at the box's pose.
        transform.parent.GetComponent<GridLogic>().Remove(gameObject);
        if (m_GibPrefab != null)
        {
            var newGib = GameObject.Instantiate(m_GibPrefab, transform.position, transform.rotation);
        }
        GameObject.Destroy(gameObject);
    }

    public void PushedTo(Point2DI a_Position)
    {
        var anim = gameObject.GetComponent<Animator>();
        if(anim != null)
        {
            // delta is the old position minus the new one. A push from (2,3) to (3,3) gives
            // delta.x = -1, so the right-push branch runs. The small threshold ignores float
            // noise, and a downward push fires only the generic trigger.
            var delta = transform.localPosition - (Vector3)a_Position;
            anim.SetFloat("x_push", delta.x);
            anim.SetFloat("y_push", delta.y);
            anim.SetTrigger("push");
            if (delta.x < -0.0001f)
            {
                GameObject.Instantiate(m_PushedEffectGround, transform.position, Quaternion.identity);
                anim.SetTrigger("push_right");
            }
            else if (delta.x > 0.0001f)
            {
                GameObject.Instantiate(m_PushedEffectGround, transform.position, Quaternion.identity);
                anim.SetTrigger("push_left");
            }
            else if (delta.y < -0.0001f)
            {
                GameObject.Instantiate(m_PushedUpEffect, transform.position, Quaternion.identity);
                anim.SetTrigger("push_up");
            }
            anim.Update(Time.deltaTime);
        }
        transform.localPosition = (Vector3)a_Position;
    }

    public void StoppedFalling()
    {
        var gridLogic = transform.parent.GetComponent<GridLogic>();
        var position = gridLogic.GetPosition(gameObject);
        var shape = IOccupier.GetShape(gameObject);

        foreach(var cell in shape)
        {
            // This checks the cell one row below each shape cell, and an impact effect spawns
            // under every cell where the check returns false.
            if (!gridLogic.CheckCellOnlyOccupy(gameObject, position + cell - new Point2DI(0,1)))
            {
                GameObject.Instantiate(m_FallImpactEffect, transform.position + (Vector3)cell, Quaternion.identity);
            }
        }
    }

    public void MovedTo(Point2DI a_Position)
    {
        transform.localPosition = (Vector3)a_Position;
    }
}
