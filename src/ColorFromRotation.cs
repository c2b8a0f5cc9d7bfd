using UnityEngine;

/// <summary>
/// Tints this object's material between two colours according to how far transformToCheck's
/// rotation is from identity, using the shader's _Color property.
/// </summary>
public class ColorFromRotation : MonoBehaviour {
	
	public Color32 color1 ;
	public Color32 color2 ;
	public Color curColor;
	public Transform transformToCheck;
	private float angle;
	private float facingRatio;
	private Quaternion front;
	private Material mat;
	
	void Start () {
		
		front = Quaternion.Euler(new Vector3(0, 0, 0));
		mat = GetComponent<Renderer>().material;
	}
	
	// Update is called once per frame
	void Update () {
	angle = Quaternion.Angle(transformToCheck.rotation, front);
	// The angle divided by 90 is ping-ponged into the range 0 to 1, then multiplied by 10 and
	// clamped. For example, 4.5° gives 0.5, halfway between the colours. From 9° to 171° the tint
	// is fully color2, and it fades back to color1 near 180°.
	facingRatio = Mathf.Clamp01(Mathf.PingPong(angle/90, 1)* 10);
	curColor = Color.Lerp(color1, color2, facingRatio);
	
	mat.SetColor("_Color",curColor);
	
	}
}
