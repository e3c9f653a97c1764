/*
 * Serializable per-area record with a name, locator coordinates, unlock rules and a price, exposed
 * by ID.
 */
using System;

[Serializable]
public class AreaInformation : EL_IDMapValue<int>
{
	public int ID;	
	
	public string Name;

	public string Description;

	public int LocatorX;

	public int LocatorZ;

	public bool DefaultUnlock;
	
	public int UnlockNumber;
	
	public int UnlockPrice;
	
	public int GetID() { return ID; }
}
