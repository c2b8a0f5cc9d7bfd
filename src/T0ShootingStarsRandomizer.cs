/*
 * Shows one shooting star child at a time: once the active star is no longer active and a random
 * wait has run out, another star is picked and turned on.
 */
using UnityEngine;

public class T0ShootingStarsRandomizer : MonoBehaviour {

	public Vector2 randomTimeSpanBetweenStars = new Vector2(1,5);
	float timer = 0;
	Transform[] stars;
	GameObject curStar;
	int rand;
	int prevRand;
	// Use this for initialization
	void Start () {
		// Index 0 is this object's own transform, so stars are drawn from index 1 up and index 0
		// stays active.
		stars = GetComponentsInChildren<Transform>();
		int i = 0;
		foreach(Transform star in stars) {
			if(i>0) {
				star.gameObject.SetActive(false);
			}
			i++;
		}
		timer = Random.Range(randomTimeSpanBetweenStars.x, randomTimeSpanBetweenStars.y);
		rand = Random.Range(1,stars.Length);
		stars[rand].gameObject.SetActive(true);
		prevRand = rand;
	}
	
	// Update is called once per frame
	void Update () {
		if(!stars[rand].gameObject.activeInHierarchy && timer <= 0) {
			rand = Random.Range(1,stars.Length);
			// Avoids showing the same star twice in a row when there is more than one star.
			while(rand == prevRand && stars.Length > 2) {
				rand = Random.Range(1,stars.Length);
			}
			stars[rand].gameObject.SetActive(true);
			timer = Random.Range(randomTimeSpanBetweenStars.x, randomTimeSpanBetweenStars.y);
		}
		timer -= Time.deltaTime;
		prevRand = rand;
	}
}
