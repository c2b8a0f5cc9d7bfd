using UnityEngine;

public class CameraBackground : MonoBehaviour {
    public Material mat;
    
    private Mesh mesh;
 
    private GameObject gradientPlane;
 
    // Use this for initialization
    void Start () 
    {
        // Without a camera or material, no background plane is built and Update stays off.
        if( !GetComponent<Camera>() || !mat)
        {
            Debug.LogError("must be assigned to a camera, and must have a material assigned");
            enabled = false;
            return;
        }
       
        GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;
 
        // Basic mesh with a quad taking up the whole screen.
        mesh = new Mesh();
        // A quad spanning -1..1 in x and y at z 1.
        mesh.vertices = new Vector3[]
        {
            new Vector3(-1, 1, 1), 
            new Vector3(1, 1, 1), 
            new Vector3(-1, -1, 1), 
            new Vector3(1, -1, 1)
        };
       
        // Two triangles sharing the 1–2 edge cover the quad.
        mesh.triangles = new int[]
        {
            0, 1, 2, 
            1, 3, 2
        };
       
        gradientPlane = new GameObject("Gradient Plane", typeof(MeshFilter), typeof(MeshRenderer));
        ((MeshFilter)gradientPlane.GetComponent(typeof(MeshFilter))).mesh = mesh;
        // UpdateUVs reads the plane's MeshFilter, so it must run after the mesh is assigned.
        UpdateUVs();
        
        gradientPlane.GetComponent<Renderer>().material = mat;
        gradientPlane.transform.parent = transform;
        // Parented one unit in front of the camera so it follows the camera.
        gradientPlane.transform.localPosition = new Vector3(0, 0, 1);
        
        // Without this it wouldn't render in the right panel viewport for some reason, fixes lightfusion as well.
        gradientPlane.layer = LayerMask.NameToLayer("Perspective");
    }
    
    float m_PrevPixWidth;
    float m_PrevPixHeight;
    private void UpdateUVs()
    {
        // Calc the aspect ratio of the image and scale to fit.
       
        Camera camera = gameObject.GetComponent<Camera>();
        // The size is stored so Update rebuilds the UVs only when the camera's pixel size changes.
        m_PrevPixWidth = camera.pixelWidth;
        m_PrevPixHeight = camera.pixelHeight;
        Texture tex = mat.GetTexture( "_MainTex" );
        // One screen pixel in UV units, used to inset each edge by a pixel.
        float texWidth = 1.0f / camera.pixelWidth;
        float texHeight = 1.0f / camera.pixelHeight; 
        // U spans up to screen aspect times texture height/width, and V spans 0..1. For example, a
        // 1920x1080 screen with a 1024x512 texture gives 1.78*0.5 = 0.89.
        float aspectRatio = ((float)camera.pixelWidth / camera.pixelHeight) * ( (float)tex.height / (float)tex.width );
       
        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0+texWidth, 1-texHeight);  
        uv[1] = new Vector2(aspectRatio - texWidth, 1-texHeight);
        uv[2] = new Vector2(0+texWidth, 0+texHeight);
        uv[3] = new Vector2(aspectRatio-texWidth, 0+texHeight);
       
        // Apply our new uvs
        ((MeshFilter)gradientPlane.GetComponent(typeof(MeshFilter))).mesh.uv = uv;
    }
    
    // Update is called once per frame
    void Update ()
    {
        Camera camera = gameObject.GetComponent<Camera>();
        if( camera.pixelHeight != m_PrevPixHeight ||
            camera.pixelWidth != m_PrevPixWidth
          )
        {
        	UpdateUVs();
        }
    }
}
