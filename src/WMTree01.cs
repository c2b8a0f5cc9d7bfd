/*
 * Animates a tree with three layers. A base idle plays at a random phase, and a wind idle on layer
 * 1 has a weight that follows an added WMWind_Legacy. Additive one-shot click clips on layer 2
 * play over both without replacing them.
 */
using UnityEngine;

public class WMTree01 : MonoBehaviour {
	private WMWind_Legacy windScript;
	
	private AnimationState idle;
	private AnimationState idleWind;
	private AnimationState clicked;
	private AnimationState clicked2;
	
	public string idleName;
	public string idleWindName;
	public string clickedName;
	public string clicked2Name;

	public bool useWind = true;

	public float idleSpeed = 1.0f;
	public float idleWindSpeed = 1.0f;
	
	// Use this for initialization
	void Start () {
		idle = GetComponent<Animation>()[idleName];
		idle.speed = idleSpeed;
		// Random phases keep neighbouring trees from swaying in step.
		GetComponent<Animation>()[idleName].normalizedTime = Random.Range(0.0f, 1.0f);
		
		idleWind = GetComponent<Animation>()[idleWindName];
		idleWind.speed = idleWindSpeed;
		GetComponent<Animation>()[idleWindName].normalizedTime = Random.Range(0.0f, 1.0f);
		idleWind.layer = 1;
		idleWind.weight = 0.0f;
		
		clicked = GetComponent<Animation>()[clickedName];
		clicked.layer = 2;
		clicked.wrapMode = WrapMode.Once;
		clicked.blendMode = AnimationBlendMode.Additive;
		
		clicked2 = GetComponent<Animation>()[clicked2Name];
		clicked2.layer = 2;
		clicked2.wrapMode = WrapMode.Once;
		clicked2.blendMode = AnimationBlendMode.Additive;
		
		if (useWind)	{
			windScript = gameObject.AddComponent<WMWind_Legacy>();
			idleWind.enabled = true;
		}
		else	{
			idleWind.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (useWind)
			idleWind.weight = windScript.newWind;
	}
	
	public void Clicked ()	{
		// Once the first click clip is past 10%, a repeated click plays the second clip instead of
		// restarting the first.
		if (clicked.normalizedTime > 0.1f)
			GetComponent<Animation>().CrossFade(clicked2Name, 0.1f);
		else
			GetComponent<Animation>().CrossFade(clickedName, 0.1f);
	}
}
