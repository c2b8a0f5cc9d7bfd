/*
 * Reports an object as resolved unless one of its IIsResolved components returns false; an object
 * with none counts as resolved.
 */
using UnityEngine;

internal static class SIsResolved
{
  public static bool IsObjectResolved( GameObject a_GO )
  {
    Component[] components = a_GO.GetComponents<Component>();
    foreach( Component component in components )
    {
      if( ( component as IIsResolved ) != null )
      {
        if( !( component as IIsResolved ).IsResolved() )
        {
          return false;
        }
      }
    }
    return true;
  }
}
