/*
 * Persists this object's local position, scale and rotation through the binary save stream. Load
 * must read exactly what Save wrote and in the same order: position, scale, then rotation.
 */
using UnityEngine;
using System.IO;

public class TransformSaver : MonoBehaviour, ISavesState
{
	public void FinnishedLoad() {}

	public void Save(ref BinaryWriter a_Sink)
	{
		UnitySerialize.Save(ref a_Sink, gameObject.transform.localPosition);
		UnitySerialize.Save(ref a_Sink, gameObject.transform.localScale);
		UnitySerialize.Save(ref a_Sink, gameObject.transform.localRotation);
	}
	
	public void Load(ref BinaryReader a_Source)
	{
		// The same vector receives position and then scale; each is copied into the transform
		// before the next read.
		Vector3 vec = new Vector3();
		UnitySerialize.Load(ref a_Source, ref vec);
		gameObject.transform.localPosition = vec;
		UnitySerialize.Load(ref a_Source, ref vec);
		gameObject.transform.localScale = vec;
		Quaternion rot = new Quaternion();
		UnitySerialize.Load(ref a_Source, ref rot);
		gameObject.transform.localRotation = rot;
	}
}
