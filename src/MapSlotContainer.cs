/*
 * Gathers every MapSlot under this object, inactive ones included, into MapSlots when it starts.
 */
using UnityEngine;

public class MapSlotContainer : BaseControlContainer
{
	public MapSlot []MapSlots;

	
	#region protected methods
	
	protected override void Start ()
	{
		base.Start();
		
		MapSlots = GetComponentsInChildren<MapSlot>(true);
		
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
	}
	#endregion
	
	
	
}
