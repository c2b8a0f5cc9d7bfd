using UnityEngine;

public class TriggerEffectOnUndo : MonoBehaviour
{
	public GameObject m_Effect;


	void UndoEffect()
	{
		// Looks for a child named "Undo" below this object and attaches a new copy of the effect
		// to it.
		Transform a_Target = Utility.RecurseFind("Undo", transform);

		GameObject a_Effect = (GameObject)GameObject.Instantiate(m_Effect);
		Utility.ReparentNoFuck(a_Effect.transform, a_Target.transform);
	}
}
