using UnityEngine;

public class TakeAllFoodGoal : MonoBehaviour, IGoal
{
    public bool Completed()
    {
        Food[] foods = transform.GetComponentsInChildren<Food>();
        // Done once no Food is left under this object.
        return (foods.Length == 0);
    }

}
