/*
 * Loads files bundled in the Android package's assets folder through WWW, building a jar URL from
 * Application.dataPath once and caching it.
 */
using UnityEngine;

public class EL_StreamingAssets
{
	private const string STREAMING_ASSET_PATH_FORMAT = "jar:file://{0}!/assets/";
	
	private static string sStreamingAssetPath = null;
	
	
	public static WWW Load(string iPath)
	{
		return new WWW (MakePath (iPath));
	}

	private static string MakePath(string iPath)
	{
		if (sStreamingAssetPath == null) {
			sStreamingAssetPath = string.Format (STREAMING_ASSET_PATH_FORMAT, Application.dataPath);
		}
		
		// The path is appended as given. Example: "a.txt" becomes the cached prefix followed by
		// "a.txt".
		return sStreamingAssetPath + iPath;
	}
}
