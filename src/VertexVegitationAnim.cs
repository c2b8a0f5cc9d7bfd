using System.Collections.Generic;

using UnityEngine;
/// <summary>
/// Sways mesh vertices each frame with two cosine waves, weighted per vertex by the alpha of its
/// vertex color; alpha 0 leaves a vertex still.
/// </summary>
public class VertexVegitationAnim : MonoBehaviour 
{
	Mesh msh;
	Vector3[] vertices;
	Vector3[] verticesOrg;
	Vector3 vertPos = Vector3.zero;
	Color32[] colors;
    GameObject meshGo;

    public bool paintWhite;
    public bool useMeshCombiner = true;

	public float speed = 10.0f;
	public float amplitude = 1.0f;
	public float scale = 10.0f;

	public float speed2 = 2.0f;
	public float amplitude2 = 5.0f;
	public float scale2 = 0.1f;

	void Start()
	{
		if (useMeshCombiner)
		{
			// One list of combine instances per distinct shared material found on any child
			// renderer.
			var materialToInstance = new Dictionary< Material, List<CombineInstance> >();
			var rt = transform.worldToLocalMatrix; //gets us going back into "local space" eg. renders in proper child location		
			
			MeshRenderer[] mrs;
			mrs = GetComponentsInChildren<MeshRenderer>(); // gets all mesh renderers
			
			foreach ( var mr in mrs)
			{							
				var materials = mr.sharedMaterials; // gets material slots
				
				foreach ( var m in materials )
				{
					if ( m != null )
					{
						if ( !materialToInstance.ContainsKey( m ) )
						{
							materialToInstance.Add( m, new List<CombineInstance>() );
						}
						
					}
				}						
			}
			
			
			var mfs = GetComponentsInChildren<MeshFilter>(); // gets all mesh filters
			
			foreach ( var mf in mfs )
			{
				if (mf.sharedMesh == null)
				{
					continue;
				}
				
				
				var ci = new CombineInstance();
				ci.mesh = mf.sharedMesh;
				// Child local-to-world followed by this object's world-to-local, so the combined
				// vertices land in this object's local space.
				ci.transform = rt * mf.transform.localToWorldMatrix;
				
				
				// Keyed by the renderer's first material only; a material not collected above
				// throws here, and a filter without a Renderer fails too.
				materialToInstance[mf.GetComponent<Renderer>().sharedMaterial].Add( ci );							
				mf.GetComponent<Renderer>().enabled = false;
			}
			//the combine instances have now been configured (meshes + transforms), each grouped into the correct material
			
			
			
			
			//we've grouped materials to their own list of combineInstances
			foreach ( var m in materialToInstance.Keys )
			{
				// A combined mesh made before this one is swayed by a copy of these settings on it;
				// the last one is swayed here.
				if ( this.meshGo != null )
				{
					VertexVegitationAnim part = this.meshGo.AddComponent< VertexVegitationAnim >();
					part.useMeshCombiner = false;
					part.paintWhite = paintWhite;
					part.speed = speed;
					part.amplitude = amplitude;
					part.scale = scale;
					part.speed2 = speed2;
					part.amplitude2 = amplitude2;
					part.scale2 = scale2;
				}
				//create our new material2mesh utility object! (eg. an empty game object)
				this.meshGo = new GameObject( "Combined mesh" ); 
				
           		//properly set our object's gameobject transform correctly so it shows up in child
				this.meshGo.transform.parent = this.transform;
				
				this.meshGo.transform.localPosition = Vector3.zero;
				this.meshGo.transform.localRotation = Quaternion.identity;
				this.meshGo.transform.localScale = Vector3.one;	
				
				
				var mf = this.meshGo.AddComponent< MeshFilter >(); //adds the meshfilter to the game object										
				// Reading mf.mesh creates a fresh instance mesh to combine into.
				mf.mesh.CombineMeshes( materialToInstance[ m ].ToArray(), true, true ); // true = combine "into a single mesh with one transform"
				
				var mr = this.meshGo.AddComponent< MeshRenderer >(); //adds the meshrenderer
				mr.material = m; // sets up its material 
			}			
			
			
			
			msh = meshGo.GetComponent< MeshFilter >().mesh;
			
		}
		
		else
		{
			msh = GetComponent<MeshFilter> ().mesh;
		}
		

		
		
        if (paintWhite)
        {
            // Vertex colors are reset to opaque white so every vertex sways at full weight.
            msh.colors32 = new Color32[msh.vertices.Length];
            colors = msh.colors32;
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i] = new Color32(0xff, 0xff, 0xff, 0xff);
            }
            msh.colors32 = colors;
        }
        else
        {
            // A mesh without vertex colors gives an empty array here; Update then leaves it still.
            colors = msh.colors32;
        }

        vertices = msh.vertices;

        // A second copy kept as the rest pose, so offsets never accumulate frame to frame.
        verticesOrg = msh.vertices;
		
	}
	

	void Update () 
	{

		for (int i = 0; i < vertices.Length; i++) 
		{
			if (i < colors.Length && colors[i].a != 0) 
			{
				// Alpha 128 gives a blend of about 0.5, half the sway.
				float blend = colors [i].a / 255.0f;

				// Phase comes from the rest position so neighbouring vertices sway out of step.
				float vertPosOffset = verticesOrg [i].x + verticesOrg [i].y;
				
				vertPos.x = CosWave (scale, speed, amplitude, vertPosOffset);
				// Vertical offset is clamped to 0..100, so vertices only ever lift, never sink.
				vertPos.y = Mathf.Clamp (CosWave (scale2, speed2, amplitude2, vertPosOffset), 00, 100);

				vertices [i] = verticesOrg [i] + (vertPos * blend);
			}
		}

		// reassign our mesh's vertices to the array of vertices we have created
		msh.vertices = vertices;
	}
		
	/// This returns our noise value the scale, speed, amplitude and vertex offset were initialized with
	private float CosWave(float scaleIn, float speedIn, float ampIn, float vertPosOffsetIn)
	{
		// Subtracting time makes the wave travel toward higher x + y as time advances.
		var phase = (-Time.time + vertPosOffsetIn * scaleIn) * speedIn;   
		return Mathf.Cos (phase) * ampIn;
	}
}
