/*
 * While the mouse drags this object, it turns yellow and snaps to whole-number x,y positions at z
 * 0; on release it turns blue.
 */
using UnityEngine;

public class MouseTest : MonoBehaviour
{
  void OnMouseDrag()
  {
    GetComponent<Renderer>().material.color = Color.yellow;  
    // The z of 10 sets the distance from the camera at which the point is projected.
    Vector3 pos = Camera.main.ScreenToWorldPoint( new Vector3( Input.mousePosition.x, Input.mousePosition.y, 10 ) );
    pos = new Vector3( (float)System.Math.Round( pos.x ), (float)System.Math.Round( pos.y ), 0.0f );                    
    transform.position = pos;
  }
        
  void OnMouseUp()
  {
    GetComponent<Renderer>().material.color = Color.blue;  
  }
}
