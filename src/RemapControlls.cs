/*
 * Drives one row of the control-remap menu, named after the input action it edits. Remap disables
 * the menu and Back buttons and asks RemapControlHelper to listen for a new binding.
 * RefreshLabels, subscribed to the helper's MappingChanged event, shows the action's current
 * bindings and re-enables those buttons.
 */
using System;
using UnityEngine;
using InControl;
using System.Linq;

public class RemapControlls : MonoBehaviour
{
	public bool m_Primary = true;
	public bool m_Positive = true;
	public GameObject m_RemapGUI;
	public GameObject m_Menu;

	// Use this for initialization
	void Start ()
	{
		Utility.RecurseFind("Name", transform).gameObject.GetComponent<UILabel>().text = name;
		m_RemapGUI.GetComponent<RemapControlHelper>().MappingChanged += RefreshLabels;

		RefreshLabels();
	}

	public void Remap()
	{
		if (m_Menu != null)
		{
			m_Menu.GetComponent<UIButton>().enabled = false;
			m_Menu.GetComponent<InControlNGUIMapping>().enabled = false;
		}

		// Back is looked up two levels above this row, so the row must sit inside that hierarchy.
		GameObject back = Utility.RecurseFind("Back", transform.parent.parent).gameObject;
		back.GetComponent<UIButton>().enabled = false;
		back.GetComponent<InControlNGUIMapping>().enabled = false;

		m_RemapGUI.GetComponent<RemapControlHelper>().BeginListen(name, gameObject);
	}
	public void RefreshLabels()
	{
		// Get label
		var bindings = MappedInput.Instance().Actions.First(x => x.Name == name).Bindings;

		string boundText = string.Join(" ", Array.ConvertAll(bindings.ToArray(), new Converter<BindingSource, string>(x => x.Name)));
		Utility.RecurseFind("Bound", transform).gameObject.GetComponent<UILabel>().text = boundText;

		if (m_Menu != null)
		{
			m_Menu.GetComponent<UIButton>().enabled = true;
			m_Menu.GetComponent<InControlNGUIMapping>().enabled = true;
		}

		GameObject back = Utility.RecurseFind("Back", transform.parent.parent).gameObject;
		back.GetComponent<UIButton>().enabled = true;
		back.GetComponent<InControlNGUIMapping>().enabled = true;
	}
}
