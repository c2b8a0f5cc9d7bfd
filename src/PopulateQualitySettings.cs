/*
 * Awake clones m_Item once per quality level as a child, labels it with the level name and hooks
 * it to this object's scroll view, then links the entries into a wrap-around up/down
 * key-navigation loop. Clicked selects the entry at the current quality level's index, which lines
 * up because entries are added in QualitySettings.names order.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopulateQualitySettings : MonoBehaviour {

	public GameObject m_Item;

	private List<GameObject> m_ChildrenOrdered = new List<GameObject>();

	// Use this for initialization
	void Awake()
	{
		UIScrollView panel = GetComponent<UIScrollView>();

		for (int i = 0; i != QualitySettings.names.Length; ++i)
		{
			// Create Child
			GameObject childItem = NGUITools.AddChild(gameObject, m_Item);
			m_ChildrenOrdered.Add( childItem );

			// Fill
			UILabel label = Utility.FindChildWithScript<UILabel>(childItem.transform);
			label.text = QualitySettings.names[i];

			// Configure the scroll view.
			childItem.GetComponent<UIDragScrollView>().scrollView = panel;
		}

		// Needs at least two entries, as index Count - 2 is used; with 4 entries, entry 0 goes up
		// to 3 and entry 3 goes down to 0.
		if( m_ChildrenOrdered.Count > 1 )
		{
			m_ChildrenOrdered[0].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1];
			m_ChildrenOrdered[0].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[1];
			
			m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1 ].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[ m_ChildrenOrdered.Count - 2 ];
			m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[0];
			
			for( int i = 1; i < m_ChildrenOrdered.Count - 1; ++i )
			{
				m_ChildrenOrdered[i].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[i - 1];
				m_ChildrenOrdered[i].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[i+1];
			}
		}
	}
	
	public void Clicked()
	{
		m_ChildrenOrdered[  QualitySettings.GetQualityLevel() ].GetComponent<UIKeyNavigation>().SetSelected();
	}
}
