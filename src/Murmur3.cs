using System;

/// <summary>
/// Incremental 128-bit MurmurHash3 (x64 variant, seed 0): ComputeHash may be called any number of
/// times with chunks of any size, and Bake gives the READ_SIZE bytes of the hash of everything fed
/// in, the same as hashing all the bytes at once.
/// </summary>
public class Murmur3
{
    public const int READ_SIZE = 16;

    private const ulong C1 = 0x87c37b91114253d5UL;
    private const ulong C2 = 0x4cf5ad432745937fUL;

    private ulong m_H1 = 0;
    private ulong m_H2 = 0;
    private ulong m_Length = 0;

    // Bytes waiting for a full 16-byte block.
    private byte[] m_Block = new byte[READ_SIZE];
    private int m_BlockFill = 0;

    public void ComputeHash(byte[] a_Bytes)
    {
        m_Length += (ulong)a_Bytes.Length;
        foreach (byte b in a_Bytes)
        {
            m_Block[m_BlockFill++] = b;
            if (m_BlockFill == READ_SIZE)
            {
                MixBody(m_Block.GetUInt64(0), m_Block.GetUInt64(8));
                m_BlockFill = 0;
            }
        }
    }

    /// <summary>
    /// Mixes in the last partial block and the length and returns h1 then h2, each little endian.
    /// </summary>
    public byte[] Bake()
    {
        ulong l_H1 = m_H1;
        ulong l_H2 = m_H2;
        if (m_BlockFill > 0)
        {
            byte[] l_Tail = new byte[READ_SIZE];
            Array.Copy(m_Block, l_Tail, m_BlockFill);
            ulong l_K1 = l_Tail.GetUInt64(0);
            ulong l_K2 = l_Tail.GetUInt64(8);
            if (m_BlockFill > 8)
            {
                l_H2 ^= MixKey2(l_K2);
            }
            l_H1 ^= MixKey1(l_K1);
        }

        l_H1 ^= m_Length;
        l_H2 ^= m_Length;
        l_H1 += l_H2;
        l_H2 += l_H1;
        l_H1 = FMix(l_H1);
        l_H2 = FMix(l_H2);
        l_H1 += l_H2;
        l_H2 += l_H1;

        byte[] l_Hash = new byte[READ_SIZE];
        for (int i = 0; i < 8; ++i)
        {
            l_Hash[i] = (byte)(l_H1 >> (8 * i));
            l_Hash[i + 8] = (byte)(l_H2 >> (8 * i));
        }
        return l_Hash;
    }

    private void MixBody(ulong a_K1, ulong a_K2)
    {
        m_H1 ^= MixKey1(a_K1);
        m_H1 = m_H1.RotateLeft(27);
        m_H1 += m_H2;
        m_H1 = m_H1 * 5 + 0x52dce729;

        m_H2 ^= MixKey2(a_K2);
        m_H2 = m_H2.RotateLeft(31);
        m_H2 += m_H1;
        m_H2 = m_H2 * 5 + 0x38495ab5;
    }

    private static ulong MixKey1(ulong a_K1)
    {
        a_K1 *= C1;
        a_K1 = a_K1.RotateLeft(31);
        return a_K1 * C2;
    }

    private static ulong MixKey2(ulong a_K2)
    {
        a_K2 *= C2;
        a_K2 = a_K2.RotateLeft(33);
        return a_K2 * C1;
    }

    private static ulong FMix(ulong a_K)
    {
        a_K ^= a_K >> 33;
        a_K *= 0xff51afd7ed558ccdUL;
        a_K ^= a_K >> 33;
        a_K *= 0xc4ceb9fe1a85ec53UL;
        a_K ^= a_K >> 33;
        return a_K;
    }
}
