using UnityEngine;

public class BlendTreeRandomIndex : MonoBehaviour {
	private Animator animator;
	public int statesInBlendTree = 1;
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator>();
		
		// The int overload excludes the maximum, so indices run from 0 to statesInBlendTree - 1.
		float randomVal = UnityEngine.Random.Range(0,statesInBlendTree);
		print(randomVal);
		animator.SetFloat("index",randomVal);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
