/*
 * Grid occupier of type Static, set through the IOccupier base constructor.
 */
using UnityEngine;

public class StaticOccupier : IOccupier
{
	public StaticOccupier() : base(EType.Static) {}
}
