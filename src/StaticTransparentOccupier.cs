/*
 * Grid occupier of type StaticTransparent, set through the IOccupier base constructor.
 */
using UnityEngine;

public class StaticTransparentOccupier : IOccupier
{
	public StaticTransparentOccupier() : base(EType.StaticTransparent) {}
}
