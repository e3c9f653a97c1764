using UnityEngine;

/// <summary>
/// Sound effects by name. Each Play makes a new OneShotSE object in the scene that plays the clip
/// once and then destroys itself; the object is returned, so a caller can keep it past a scene
/// change by reparenting it. The mute state is static and saved by SaveLoadManager.
/// </summary>
public class SoundPool : EL_Singleton<SoundPool>
{
	public SoundClip[]	SoundClips;

	private static EL_IDMap<string, SoundClip>	sSoundMap = null;
	private static bool	sIsMute = false;

	/// <summary>
	/// While muted the object is still made, with its source muted, so callers always get one;
	/// an unknown name logs an error and gives null.
	/// </summary>
	public static GameObject Play(string iName)
	{
		SoundClip lClip = sSoundMap.Get(iName);
		if (lClip == null) {
			Debug.LogError("SoundPool : unknown sound " + iName);
			return null;
		}

		GameObject lObject = new GameObject(iName);
		lObject.AddComponent<AudioSource>().mute = sIsMute;
		lObject.AddComponent<OneShotSE>().SE = lClip.Clip;
		return lObject;
	}

	public static void Mute(bool iMute)
	{
		sIsMute = iMute;
	}

	public static bool IsMute()
	{
		return sIsMute;
	}

	protected override void Initialize()
	{
		sSoundMap = new EL_IDMap<string, SoundClip>(SoundClips, string.Empty);
	}

	/// <summary>
	/// One sound effect: its name and its clip.
	/// </summary>
	[System.Serializable]
	public class SoundClip : EL_IDMapValue<string>
	{
		public string		ID;
		public AudioClip	Clip;

		public string GetID()
		{
			return ID;
		}
	}
}
