using UnityEngine;

/// <summary>
/// Fades the teleporter material's _Sat and _Val toward targets set by Close (saturation 0, value
/// 1.5) and Open (both 1).
/// </summary>
public class TeleporterSaturation : MonoBehaviour {
	public GameObject targetMesh;
	public float changeSpeed = 1;
	private float saturation = 1;
	private float value = 1;
	private float curValue = 0;
	private float curSaturation = 0;

	private float curWeight = 1;

	Material teleporterMat;

	// Use this for initialization
	void Start () {
		teleporterMat = targetMesh.GetComponent<Renderer>().material;
		curSaturation = saturation;
		curValue = value;
	}
	
	// Update is called once per frame
	void Update () {
		if(curSaturation < 1 || curSaturation > 0) {
			// Each frame closes changeSpeed*deltaTime of the gap, for example 1/60 at speed 1 and
			// 60 fps, which gives an exponential fade.
			curSaturation = Mathf.Lerp(curSaturation, saturation, changeSpeed*Time.deltaTime);
			curValue = Mathf.Lerp(curValue, value, changeSpeed*Time.deltaTime);
			teleporterMat.SetFloat("_Sat",curSaturation);
			teleporterMat.SetFloat("_Val",curValue);
		}
	}

	public void Close() {
		saturation = 0;
		value = 1.5f;
		curWeight = 2;
	}

	public void Open() {
		saturation = 1;
		value = 1;
		curWeight = 1;
	}
}
