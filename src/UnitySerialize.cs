/*
 * Writes Unity vectors, colours, quaternions and transforms to a BinaryWriter as raw floats, and
 * reads them back through LoadHelper. The stream carries no tags, so each Load must match the Save
 * of the same type, in the same order. A Vector3 takes 3 floats, a Color or Quaternion 4, and a
 * Transform 10.
 */
using UnityEngine;
using System.IO;

public class UnitySerialize
{
	public static void Save(ref BinaryWriter a_Sink, Vector3 a_Vec)
	{
		a_Sink.Write(a_Vec.x);
		a_Sink.Write(a_Vec.y);
		a_Sink.Write(a_Vec.z);
	}

	public static void Save(ref BinaryWriter a_Sink, Color a_Color)
	{
		a_Sink.Write(a_Color.r);
		a_Sink.Write(a_Color.g);
		a_Sink.Write(a_Color.b);
		a_Sink.Write(a_Color.a);
	}

	public static void Save(ref BinaryWriter a_Sink, Quaternion a_Quaternion)
	{
		a_Sink.Write(a_Quaternion.x);
		a_Sink.Write(a_Quaternion.y);
		a_Sink.Write(a_Quaternion.z);
		a_Sink.Write(a_Quaternion.w);
	}

	/// <summary>
	/// Writes position, rotation, then scale. There is no Transform Load, so a reader has to load a
	/// Vector3, a Quaternion and a Vector3 in that order.
	/// </summary>
	public static void Save(ref BinaryWriter a_Sink, Transform a_Transform)
	{
		Save(ref a_Sink, a_Transform.localPosition);
		Save(ref a_Sink, a_Transform.localRotation);
		Save(ref a_Sink, a_Transform.localScale);
	}

	public static void Load(ref BinaryReader a_Source, ref Vector3 a_Dest)
	{
		// Passing the fields by ref writes each float straight into the caller's struct.
		LoadHelper.Load(ref a_Source, ref a_Dest.x);
		LoadHelper.Load(ref a_Source, ref a_Dest.y);
		LoadHelper.Load(ref a_Source, ref a_Dest.z);
	}

	public static void Load(ref BinaryReader a_Source, ref Color a_Dest)
	{
		LoadHelper.Load(ref a_Source, ref a_Dest.r);
		LoadHelper.Load(ref a_Source, ref a_Dest.g);
		LoadHelper.Load(ref a_Source, ref a_Dest.b);
		LoadHelper.Load(ref a_Source, ref a_Dest.a);
	}

	public static void Load(ref BinaryReader a_Source, ref Quaternion a_Dest)
	{
		LoadHelper.Load(ref a_Source, ref a_Dest.x);
		LoadHelper.Load(ref a_Source, ref a_Dest.y);
		LoadHelper.Load(ref a_Source, ref a_Dest.z);
		LoadHelper.Load(ref a_Source, ref a_Dest.w);
	}
}
