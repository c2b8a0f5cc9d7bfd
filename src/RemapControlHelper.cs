using System.Linq;
using InControl;
using UnityEngine;

/// <summary>
/// Listens for a new binding of one mapped action. When listening ends, however it ends, the
/// mappings are saved and MappingChanged is raised, so the rows refresh their labels and the menu
/// buttons are enabled again.
/// </summary>
public class RemapControlHelper : MonoBehaviour
{
    public delegate void MappingChangedDelegate();
    public event MappingChangedDelegate MappingChanged;

    // Shown in the row's "Bound" label while it waits for a key.
    public string m_ListeningText = "...";

    private PlayerAction m_Listening;

    public void BeginListen(string a_ActionName, GameObject a_Row)
    {
        m_Listening = MappedInput.Instance().Actions.First(x => x.Name == a_ActionName);
        m_Listening.ListenForBinding();
        Utility.RecurseFind("Bound", a_Row.transform).gameObject.GetComponent<UILabel>().text = m_ListeningText;
    }

    void Update()
    {
        if (m_Listening != null && !m_Listening.IsListeningForBinding)
        {
            m_Listening = null;
            MappedInput.Instance().SaveFile();
            if (MappingChanged != null)
            {
                MappingChanged();
            }
        }
    }
}
