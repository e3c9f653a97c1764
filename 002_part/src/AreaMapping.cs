/*
 * Serializable area grid: dimensions plus one row-major Sites flag per cell.
 */
using System;

//-------------------------------------------------------------
[Serializable]
public class AreaMapping : EL_XMLImport
{
	public int AreaLength;
	public int AreaWidth;
	public bool[] Sites;

}
