using UnityEngine;
using System.Collections.Generic;

public class PopulateScreenSettings : MonoBehaviour
{
	public GameObject m_Item;
	
	private List<GameObject> m_ChildrenOrdered = new List<GameObject>();

	public void OnSelect()
	{
		// Scrolls the parent panel toward this item, with the offset clamped to 90..(childCount*30
		// - 120). For example, 10 siblings allow 90 to 180.
		float dy = Mathf.Clamp(-transform.localPosition.y, 
		                        90f, 
		                        transform.parent.childCount * 30f - 120f);
		
		SpringPanel.Begin(transform.parent.gameObject, new Vector3(-12f, dy, 0f), 8f);
	}

	// Use this for initialization
	void Awake()
	{
		UIScrollView panel = GetComponent<UIScrollView>();

		// Removes items from any earlier fill so the list holds only the current resolutions.
		foreach( GameObject go in m_ChildrenOrdered )
		{
			// need to call destroy immediate as we are in awake, the panel being reset during this will mean the UIDragScroll.onDrag stuff won't be initialised.. it will be stuck to the old panel.
			go.transform.parent = null;
			GameObject.DestroyImmediate( go );
		}

		m_ChildrenOrdered.Clear();

		Resolution[] resolutions = Screen.resolutions;

		for (int i = 0; i != resolutions.Length; ++i)
		{
			// Create Child
			GameObject childItem = NGUITools.AddChild(gameObject, m_Item);
			m_ChildrenOrdered.Add( childItem );
			
			// Fill
			UILabel label = Utility.FindChildWithScript<UILabel>(childItem.transform);
			// Produces labels such as "1920 x 1080 60hz".
			label.text = resolutions[i].width + " x " + resolutions[i].height + " " + resolutions[i].refreshRate + "hz";

			// Configure the scroll view.
			childItem.GetComponent<UIDragScrollView>().scrollView = panel;
		}

		// Same wrap-around links as the quality list. Nothing is linked when there is only one
		// resolution.
		if( m_ChildrenOrdered.Count > 1 )
		{
			m_ChildrenOrdered[0].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1];
			m_ChildrenOrdered[0].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[1];
			
			m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1 ].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[ m_ChildrenOrdered.Count - 2];
			m_ChildrenOrdered[ m_ChildrenOrdered.Count - 1 ].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[0];
			
			for( int i = 1; i < m_ChildrenOrdered.Count - 1; ++i )
			{
				m_ChildrenOrdered[i].GetComponent<UIKeyNavigation>().onUp = m_ChildrenOrdered[i-1];
				m_ChildrenOrdered[i].GetComponent<UIKeyNavigation>().onDown = m_ChildrenOrdered[i+1];
			}
		}
	}

	public void Clicked()
	{
		// For now assume the first resolution supports the ideal refresh rate.
		// So select the first one.
		m_ChildrenOrdered[0].GetComponent<UIKeyNavigation>().SetSelected();
	}
}
