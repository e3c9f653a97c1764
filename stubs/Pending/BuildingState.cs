/*
 * Placeholder until the city classes land (002_part/src/BuildingState.cs): only the fields that
 * CityData and Areas use, so that CityData (the cities the server keeps) builds. Game.csproj
 * leaves this file out as soon as the real one exists.
 */
using UnityEngine;

public class BuildingState
{
	public int mBuildingID;
	public int mPositionW;
	public int mPositionL;
	public Direction mDirection;
	public GameObject mBuilding;
}
