using System;
using System.IO;
using UnityEngine;

/// <summary>
/// A grid cell. A class, so "no cell" can be null; equal by value, and ordered by X then Y so it
/// can key sorted dictionaries. Operators always give a new cell; only the indexer, Normalize and
/// Load change this one.
/// </summary>
[Serializable]
public class Point2DI : IComparable<Point2DI>
{
    public int X;
    public int Y;

    public Point2DI()
    {
    }

    public Point2DI(int a_X, int a_Y)
    {
        X = a_X;
        Y = a_Y;
    }

    /// <summary>
    /// The nearest cell to the vector's x and y; z is dropped.
    /// </summary>
    public Point2DI(Vector3 a_Vector)
        : this((int)Math.Round(a_Vector.x), (int)Math.Round(a_Vector.y))
    {
    }

    public Point2DI(Vector2 a_Vector)
        : this((int)Math.Round(a_Vector.x), (int)Math.Round(a_Vector.y))
    {
    }

    public int this[int a_Index]
    {
        get
        {
            switch (a_Index)
            {
                case 0: return X;
                case 1: return Y;
                default: throw new IndexOutOfRangeException("Invalid Point2DI index " + a_Index);
            }
        }
        set
        {
            switch (a_Index)
            {
                case 0: X = value; break;
                case 1: Y = value; break;
                default: throw new IndexOutOfRangeException("Invalid Point2DI index " + a_Index);
            }
        }
    }

    /// <summary>
    /// True when a_Other is one of the four cells next to this one.
    /// </summary>
    public bool Neighbors(Point2DI a_Other)
    {
        return Math.Abs(a_Other.X - X) + Math.Abs(a_Other.Y - Y) == 1;
    }

    public float Length()
    {
        return (float)Math.Sqrt(X * X + Y * Y);
    }

    /// <summary>
    /// Turns this into a unit step along its longer axis (X on a tie), e.g. (3,-1) becomes (1,0)
    /// and (0,0) stays; returns this cell.
    /// </summary>
    public Point2DI Normalize()
    {
        if (Math.Abs(X) >= Math.Abs(Y))
        {
            X = Math.Sign(X);
            Y = 0;
        }
        else
        {
            X = 0;
            Y = Math.Sign(Y);
        }
        return this;
    }

    public void Save(ref BinaryWriter a_Sink)
    {
        a_Sink.Write(X);
        a_Sink.Write(Y);
    }

    public void Load(ref BinaryReader a_Source)
    {
        X = a_Source.ReadInt32();
        Y = a_Source.ReadInt32();
    }

    public static Point2DI operator +(Point2DI a_LHS, Point2DI a_RHS)
    {
        return new Point2DI(a_LHS.X + a_RHS.X, a_LHS.Y + a_RHS.Y);
    }

    public static Point2DI operator -(Point2DI a_LHS, Point2DI a_RHS)
    {
        return new Point2DI(a_LHS.X - a_RHS.X, a_LHS.Y - a_RHS.Y);
    }

    public static Point2DI operator -(Point2DI a_Point)
    {
        return new Point2DI(-a_Point.X, -a_Point.Y);
    }

    /// <summary>
    /// A vector offset by a cell gives the cell nearest to the sum.
    /// </summary>
    public static Point2DI operator +(Vector3 a_LHS, Point2DI a_RHS)
    {
        return new Point2DI(a_LHS + (Vector3)a_RHS);
    }

    public static Point2DI operator -(Point2DI a_LHS, Vector3 a_RHS)
    {
        return new Point2DI((Vector3)a_LHS - a_RHS);
    }

    public static implicit operator Vector3(Point2DI a_Point)
    {
        return new Vector3(a_Point.X, a_Point.Y, 0);
    }

    // Explicit, so that a cell passed where a vector is expected picks the Vector3 overload.
    public static explicit operator Vector2(Point2DI a_Point)
    {
        return new Vector2(a_Point.X, a_Point.Y);
    }

    public override bool Equals(object a_Other)
    {
        Point2DI l_Other = a_Other as Point2DI;
        return l_Other != null && l_Other.X == X && l_Other.Y == Y;
    }

    public override int GetHashCode()
    {
        return X * 397 ^ Y;
    }

    public int CompareTo(Point2DI a_Other)
    {
        return X != a_Other.X ? X.CompareTo(a_Other.X) : Y.CompareTo(a_Other.Y);
    }
}
