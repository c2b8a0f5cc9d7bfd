using UnityEngine;

public class SplashToWorldmap : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// Any key, mouse button or touch leaves the splash for scene index 1.
		bool userInput = Input.anyKeyDown;
		
		if (userInput || Input.touchCount > 0)
		{
			Application.LoadLevel(1);
		}
	}
}
