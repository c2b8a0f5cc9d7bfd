/*
 * Provides one Load overload per primitive type, each reading the matching value from a
 * BinaryReader into the ref target. The overload is chosen by the target's type, so callers must
 * load fields in the same order and with the same types they were written.
 */
using System.IO;

public class LoadHelper
{
  /// <summary>
  /// ReadInt32 reads four bytes in little-endian order and advances the stream.
  /// </summary>
  public static void Load( ref BinaryReader a_Source, ref int a_Dest )
  {
    a_Dest = a_Source.ReadInt32();
  }
		
  public static void Load( ref BinaryReader a_Source, ref short a_Dest )
  {
    a_Dest = a_Source.ReadInt16();
  }
		
  public static void Load( ref BinaryReader a_Source, ref long a_Dest )
  {
    a_Dest = a_Source.ReadInt64();
  }
		
  public static void Load( ref BinaryReader a_Source, ref uint a_Dest )
  {
    a_Dest = a_Source.ReadUInt32();
  }
		
  public static void Load( ref BinaryReader a_Source, ref ushort a_Dest )
  {
    a_Dest = a_Source.ReadUInt16();
  }

  public static void Load( ref BinaryReader a_Source, ref ulong a_Dest )
  {
    a_Dest = a_Source.ReadUInt64();
  }

  public static void Load( ref BinaryReader a_Source, ref bool a_Dest )
  {
    a_Dest = a_Source.ReadBoolean();
  }
		
  public static void Load( ref BinaryReader a_Source, ref char a_Dest )
  {
    // The number of bytes read depends on the reader's text encoding.
    a_Dest = a_Source.ReadChar();
  }
		
  public static void Load( ref BinaryReader a_Source, ref float a_Dest )
  {
    a_Dest = a_Source.ReadSingle();
  }
		
  public static void Load( ref BinaryReader a_Source, ref decimal a_Dest )
  {
    a_Dest = a_Source.ReadDecimal();
  }
		
  public static void Load( ref BinaryReader a_Source, ref double a_Dest )
  {
    a_Dest = a_Source.ReadDouble();
  }

  public static void Load( ref BinaryReader a_Source, ref string a_Dest )
  {
    // Reads a string with a 7-bit encoded length prefix, as written by BinaryWriter.Write(string).
    a_Dest = a_Source.ReadString();
  }
}
