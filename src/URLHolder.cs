/*
 * Holds a URL and multi-line label text set in the inspector.
 */
using UnityEngine;

public class URLHolder : MonoBehaviour
{
	public string URL;
	[TextArea(3, 10)]
	public string LabelText;
}
