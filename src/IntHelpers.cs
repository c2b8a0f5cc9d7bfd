using System;

public static class IntHelpers
{
    //Hash Functions
    public static UInt64 RotateLeft(this UInt64 original, int bits)
    {
        // C# masks ulong shift counts to six bits, so 0 bits returns the original unchanged.
        return (original << bits) | (original >> (64 - bits));
    }

    public static UInt64 RotateRight(this UInt64 original, int bits)
    {
        return (original >> bits) | (original << (64 - bits));
    }

    public static UInt64 GetUInt64(this byte[] bb, int pos)
    {
        return BitConverter.ToUInt64(bb, pos);
    }

}
