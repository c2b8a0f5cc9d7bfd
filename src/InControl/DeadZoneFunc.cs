/*
 * Delegate mapping x, y and lower and upper dead zones to a Vector2.
 */
using UnityEngine;

namespace InControl
{
    public delegate Vector2 DeadZoneFunc( float x, float y, float lowerDeadZone, float upperDeadZone );
}
