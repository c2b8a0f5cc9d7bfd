/*
 * None is zero; the others name duplicate rules on an action or action set.
 */
using UnityEngine;

namespace InControl {
    public enum BindingSourceRejectionType
	{
		None,
		DuplicateBindingOnAction,
		DuplicateBindingOnActionSet
	}

}
