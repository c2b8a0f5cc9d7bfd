/*
 * For its first 31 physics steps (counter 0 through 30), shifts every vertex of this object's mesh
 * along x by that vertex's index. It then rebuilds the mesh from the cached arrays.
 */
using UnityEngine;

public class BoxesVerticeAnimation : MonoBehaviour {

	private int counter = 0;
	private Mesh mesh;
	private Vector3[] vertices;
	private Vector3[] normals;
	private Vector2[] uv;
	private int[] triangles;
	
	
	// Use this for initialization
	void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		vertices = mesh.vertices;
		normals = mesh.normals;
		uv = mesh.uv;
		triangles = mesh.triangles;
	}
	
	void FixedUpdate () {
		
     	if(counter <= 30){
		 	
			for (int i = 0; i < vertices.Length;){
				// The index is used before it is incremented, so vertex 0 gains 0 and vertex 3
				// gains 3 per step. These offsets accumulate across steps.
				vertices[i].x +=i++;
			}
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.uv = uv;
			mesh.triangles = triangles;
			
			counter++;
		}
	}
}
