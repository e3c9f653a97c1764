/*
 * Caches materials loaded from Resources under "Materials/", keyed by the path the caller passes,
 * with a reference count per path. Load reads a path from Resources on first use and increments
 * its count on every call. Unload decrements the count and, at zero, unloads the asset and drops
 * the entry, so each Load needs a matching Unload.
 */
using UnityEngine;
using System.Collections.Generic;

public class EL_MaterialManager
{
	private const string MATERIAL_RESOURCE_PATH_FORMAT = "Materials/{0}";
	
	/// <summary>
	/// Static map shared by all callers; an entry lives only while its count is above zero.
	/// </summary>
	private static Dictionary<string, MaterialInformation> sMaterialMap = new Dictionary<string, MaterialInformation>();
	
	public static Material Load(string iMaterialPath)
	{
		MaterialInformation informationInstance = null;
		if (sMaterialMap.ContainsKey(iMaterialPath)) {
			informationInstance = sMaterialMap[iMaterialPath];
		} else {
			informationInstance = new MaterialInformation ();
			informationInstance.Path = iMaterialPath;
			informationInstance.ReferenceCount = 0;
			// If Resources.Load finds nothing, the null result is still cached and counted like a
			// real material.
			informationInstance.Material = LoadResource (iMaterialPath);
			sMaterialMap.Add (iMaterialPath, informationInstance);
		}
		
		++informationInstance.ReferenceCount;
		
		return informationInstance.Material;
	}
	
	public static void Unload(string iMaterialPath)
	{
		if (!sMaterialMap.ContainsKey (iMaterialPath)) {
			return;
		}
		
		MaterialInformation informationInstance = sMaterialMap [iMaterialPath];
		
		// Example: two Loads give a count of 2; the first Unload leaves 1 and keeps the asset, the
		// second reaches 0 and frees it. Unloading an unknown path returns early with no effect.
		if (--informationInstance.ReferenceCount <= 0) {			
			UnloadResource (informationInstance.Material);
			informationInstance.Material = null;
			sMaterialMap.Remove (iMaterialPath);
		}
	}
	
	private static Material LoadResource(string iMaterialPath)
	{
		string path = string.Format (MATERIAL_RESOURCE_PATH_FORMAT, iMaterialPath);
		return (Material)Resources.Load (path, typeof(Material));
	}
	
	private static void UnloadResource(Material iResource)
	{
		Resources.UnloadAsset (iResource);
	}
	
	
	private class MaterialInformation
	{
		public string Path;
		public int ReferenceCount;
		public Material Material;
	}
}
