using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for anything that fills grid cells; m_Shape holds the cell offsets it covers.
/// </summary>
public abstract class IOccupier : MonoBehaviour
{
  public enum EType
  {
    Static,
    Dynamic,
    StaticTransparent,
  }

  private EType m_Type;
  public bool m_Pushable = false;
  public List< Point2DI > m_Shape = new List<Point2DI>();
  public bool m_IsRigidShape = true;

  protected IOccupier( EType a_Type )
  {
    m_Type = a_Type;
  }

  public EType Type
  {
    get
    {
      return m_Type;
    }
  }

  /// <summary>
  /// An empty shape means the object isn't ready yet.
  /// </summary>
  public bool Empty()
  {
    return m_Shape.Count == 0;
  }

    public virtual bool Blocks( GameObject a_GO )
    {
        return true;
    }

  public void SetShapeNoUpdate( List<Point2DI> a_NewShape )
  {
    // Takes a copy without telling GridLogic, so the grid's own record is not updated.
    m_Shape = new List<Point2DI>( a_NewShape );
  }

  public List<Point2DI> Shape
  {
    get
    {
      // Returns a copy so callers cannot change the stored shape.
      return new List<Point2DI>( m_Shape );
    }
    set
    {
      // Since shape is 0,0 for empty ( meaning object reports not ready ) then this will not hit for everything.
      // This is however not a problem since for empty all occluded checks returns false anyway!
      if( transform.parent )
      {
        // The setter stores nothing itself; GridLogic on the parent does the update, and without a
        // parent the value is dropped.
        transform.parent.GetComponent<GridLogic>().UpdateShape( this.gameObject, value );
      }
    }
  }

  public static List< Point2DI > GetShape( GameObject a_Object )
  {
    // Objects with no IOccupier count as covering only the single cell (0,0).
    List< Point2DI > retVal = new List<Point2DI>( 1 );
    retVal.Add( new Point2DI( 0, 0 ) );

    IOccupier occupier = a_Object.GetComponent<IOccupier>();
    if( occupier == null )
    {
      return retVal;
    }
    return new List<Point2DI>( occupier.Shape );
  }
}
