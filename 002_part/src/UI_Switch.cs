/*
 * Shows one of two objects for a boolean: SwitchOn and its children when true, SwitchOff and its
 * children when false. Either may be left unset.
 */
using UnityEngine;

/** \Xbc */
public class UI_Switch : MonoBehaviour
{
	//--------------------------------------------------------------------------------
	//	\ MonoBehaviour o[
	//--------------------------------------------------------------------------------
	public GameObject SwitchOn;		///< ON¾ݒj
	public GameObject SwitchOff;	///< OFF¾ݒj

	//--------------------------------------------------------------------------------
	/** itO */
	public void SetValue(bool iOnOff)
	{
		if (SwitchOn != null)
		{
			SwitchOn.SetActiveRecursively(iOnOff);
		}
		if (SwitchOff != null)
		{
			SwitchOff.SetActiveRecursively(!iOnOff);
		}
	}
}
