/*
 * On an UndoEffect message, instantiates m_Effect and reparents it under the transform
 * Utility.RecurseFind returns for "Undo".
 */
using UnityEngine;

public class TriggerEffectOnUndo : MonoBehaviour
{
	public GameObject m_Effect;


	void UndoEffect()
	{
		Transform l_Target = Utility.RecurseFind("Undo", transform);

		GameObject l_Effect = (GameObject)GameObject.Instantiate(m_Effect);
		Utility.ReparentNoFuck(l_Effect.transform, l_Target.transform);
	}
}
