/*
 * Spawns fruit prefabs around the object named GameCamera: five at random spots inside the view at
 * start, then one every timeBetweenSpawns seconds just past the right edge. CameraBounds turns the
 * orthographic size and screen aspect into the padded rectangle that both paths use.
 */
using UnityEngine;

public class OutroFruitSpawner : MonoBehaviour
{
    GameObject GameCamera;
    float timer;
    public float timeBetweenSpawns = 3;
    public GameObject[] fruits;

    Vector3 camPos;
    /// <summary>
    /// Packed as (minX, minY, maxX, maxY) by CameraBounds.
    /// </summary>
    Vector4 bounds;

    // Use this for initialization
    void Start()
    {
        //use game camera as position
        GameCamera = GameObject.Find("GameCamera");
        
		camPos = new Vector3(GameCamera.transform.position.x, GameCamera.transform.position.y, 0);

		bounds = CameraBounds(GameCamera.GetComponent<Camera>());

        for (int i = 0; i < 5; i++)
            {
                Vector3 startPos = new Vector3(Random.Range(bounds.x, bounds.z), Random.Range(bounds.y, bounds.w));

                // The int overload excludes the upper bound, so any prefab can be picked; fruits
                // must not be empty.
                int fruitIndex = Random.Range(0, fruits.Length);
                GameObject fruit = (GameObject)Instantiate(fruits[fruitIndex], startPos, Quaternion.identity);
            }
        
    }

    // Update is called once per frame
    void Update()
    {

        //SEND FRUITS TO RIGHT SCREEN EDGE
        if (timer >= timeBetweenSpawns)
        {
            // Five units past the right bound, at a random height.
            Vector3 startPos = new Vector3(bounds.z + 5, Random.Range(bounds.y, bounds.w));
            int fruitIndex = Random.Range(0, fruits.Length);
            GameObject fruit = (GameObject)Instantiate(fruits[fruitIndex], startPos, Quaternion.identity);
            timer = 0;
        }
        timer += Time.deltaTime;

    }
	public Vector4 CameraBounds(Camera camera)
	{
		//where is the edge of the screen?
		Vector2 edge = new Vector2(camera.orthographicSize * Screen.width / Screen.height, camera.orthographicSize);
		//give it a little padding
		Vector2 buffer = new Vector2(0.2f, 0.2f);

		// Example: a camera at (0,0) with orthographicSize 5 on a 1920x1080 screen gives edge
		// (8.89, 5), so the bounds run from (-9.09, -5.2) to (9.09, 5.2).
		Vector2 minCorner = new Vector2(camera.transform.position.x, camera.transform.position.y) - (edge + buffer);
		Vector2 maxCorner = new Vector2(camera.transform.position.x, camera.transform.position.y) + (edge + buffer);

		return new Vector4(minCorner.x, minCorner.y, maxCorner.x, maxCorner.y);
	}

}
