using UnityEngine;

/// <summary>
/// Animates a UV offset as scroll speed times elapsed time, and writes it to the _UVScroll vector
/// with uvScale in z. newSpeedU and newSpeedV only set targets that the speeds ease toward.
/// OnDisable resets the time and offset, so a reactivated object starts again at zero.
/// </summary>
public class UVScroller : MonoBehaviour {
	
	public float uScroll = 0f;
	public float vScroll = 0f;
	public float uvScale = 1f;
	public bool useGlobalTime = false;
	public bool useSineTime = false;
	public int specificMatIndex = -1;
	public bool disableWhenDone = false;
	Vector4 uvScroll = Vector4.zero;
	Vector2 uvScrollTarget = Vector2.zero;
	float localTime = 0;
	
	void Start() {
		uvScroll.z=uvScale;
		uvScrollTarget.x=uScroll;
		uvScrollTarget.y=vScroll;
	}
	
	void Update() {
		if(useGlobalTime) {
			localTime=Time.time;
		} else {
			localTime+=Time.deltaTime;
		}

		if(!Mathf.Approximately(uvScrollTarget.x,uScroll)) {
			// Closes 0.2*deltaTime of the gap each frame, so a speed change takes several seconds.
			uScroll=Mathf.Lerp(uScroll, uvScrollTarget.x, 0.2f*Time.deltaTime);
		}

		if(!Mathf.Approximately(uvScrollTarget.y,vScroll)) {
			vScroll=Mathf.Lerp(vScroll, uvScrollTarget.y, 0.2f*Time.deltaTime);
		}

		if (useSineTime) {
			// Sine mode swings the offset between 0.2 and 0.8 instead of wrapping.
			uvScroll.x = Mathf.Sin(uScroll * localTime) * 0.3f + 0.5f;
			uvScroll.y = Mathf.Sin(vScroll * localTime) * 0.3f + 0.5f;
		} else {
			// Wraps into 0..1, so speed 0.35 at 4 seconds gives 1.4, shown as 0.4.
			uvScroll.x = Mathf.Repeat(uScroll*localTime, 1f);
			uvScroll.y = Mathf.Repeat(vScroll*localTime, 1f);
		}
		uvScroll.z=uvScale;
		transform.GetComponent<Renderer>().material.SetVector("_UVScroll", uvScroll);
		int i = 0;
		foreach(Material m in transform.GetComponent<Renderer>().materials) {
			// If specificMatIndex is not -1 and not above the material count, only that index is
			// updated; otherwise every material with _UVScroll is.
			if(specificMatIndex != -1 && specificMatIndex <= transform.GetComponent<Renderer>().materials.Length) {
				if(m.HasProperty("_UVScroll") && specificMatIndex == i) {
					m.SetVector("_UVScroll", uvScroll);
				}
				i++;
			} else if(m.HasProperty("_UVScroll")) {
				m.SetVector("_UVScroll", uvScroll);
			}
		}
		if(disableWhenDone) {
			// At speed 0.35 this happens after about 2.86 seconds.
			if(uScroll*localTime>=1 || vScroll*localTime>=1) {
				gameObject.SetActive(false);
			}
		}
	}

	void OnDisable() {
		localTime = 0;
		uvScroll = Vector4.zero;
		transform.GetComponent<Renderer>().material.SetVector("_UVScroll", uvScroll);
	}

	public void newSpeedU(float newScrollSpeed) {
		uvScrollTarget.x = newScrollSpeed;
	}

	public void newSpeedV(float newScrollSpeed) {
		uvScrollTarget.y = newScrollSpeed;
	}
}
