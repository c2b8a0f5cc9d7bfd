/*
 * Goal counts as complete when every WormPartGoalSlot on this object or its children is complete,
 * and also when there are none.
 */
using UnityEngine;

public class FillAllWormHolesGoal : MonoBehaviour, IGoal
{
    public bool Completed()
    {
        WormPartGoalSlot[] wormPartGoalSlots = transform.GetComponentsInChildren<WormPartGoalSlot>();
        foreach (WormPartGoalSlot wormPartGoalSlot in wormPartGoalSlots)
        {
            if (!wormPartGoalSlot.IsComplete())
            {
                return false;
            }
        }

        return true;
    }
}
