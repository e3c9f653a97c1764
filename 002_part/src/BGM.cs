using UnityEngine;
using System;

/// <summary>
/// Looping background music player. All state is static, so one active track is tracked at a time;
/// Initialize must run before PlayBGM, which reads the ID map it builds.
/// </summary>
public class BGM : EL_ObjectPool<BGM>
{
    /// <summary>
    /// 리소스 경로 포맷.
    /// </summary>
    private const string RESOURCE_PATH_FORMAT = "BGMClips/{0}";

    /// <summary>
    /// 사운드 클립 목록.
    /// </summary>
    public BGMClip[] BGMClips;

    /// <summary>
    /// 플레이중인 사운드 클립.
    /// </summary>
    public static GameObject sCurrentBGMClip;

    /// <summary>
    /// 사운드 클립 배열.
    /// </summary>
    private static BGM.BGMClip[] sBGMClips;

    /// <summary>
    /// 사운드 맵.
    /// </summary>
    private static EL_IDMap<string, BGMClip> sSoundMap;

    /// <summary>
    /// 모두 멈춤 ?
    /// </summary>
    private static bool sIsMute;

    /// <summary>
    /// 기본 사운드 소스.
    /// </summary>
    private static AudioSource sCurrentSoundSource;

    /// <summary>
    /// 사운드 켜짐 ?
    /// </summary>
    private static bool sIsSound = true;

    /// <summary>
    /// 사운드 꺼짐
    /// </summary>
    /// <param name="iMute"></param>
    public static void Mute(bool iMute)
    {
        sIsMute = iMute;

        // 배경음.

        if (sCurrentSoundSource == null)
        {
            if (sIsMute)
            {
            }
            else
            {
                // With no source created yet, unmuting starts the "CityMap" track instead of
                // resuming.
                BGM.PlayBGM("CityMap");
            }
        }
        else
        {
            if (sIsMute)
            {
                // Stop rather than Pause, so unmuting restarts the current track from the
                // beginning.
                sCurrentSoundSource.Stop();
            }
            else
            {
                sCurrentSoundSource.Play();
            }
        }
    }

    /// <summary>
    /// 사운드 상태.
    /// </summary>
    /// <returns>On/Off 여부.</returns>
    public static bool IsMute()
    {
        return sIsMute;
    }

    /// <summary>
    /// 사운드 출력.
    /// </summary>
    /// <param name="iID">ID</param>
    public static void PlayBGM(string iID)
    {
        // PlayBGM silently ignores unknown IDs and muted state; nothing is queued for later.
        if (sIsSound == false)
        {
            return;
        }

        if (!sSoundMap.ContainsKey(iID))
        {
            return;
        }

        if (IsMute())
        {
            return;
        }

        // Each call instantiates a new clip object from Resources; the previous one is stopped
        // and removed below.
        sCurrentBGMClip = null;
        string path = string.Format(RESOURCE_PATH_FORMAT, sSoundMap[iID].ObjectName);
        GameObject go = (GameObject)Resources.Load(path, typeof(GameObject));
        // The loaded prefab must carry an AudioSource, or the GetComponent below returns null and
        // Play fails.
        sCurrentBGMClip = Generate(go, Vector3.zero, Quaternion.identity);

        go = null;

        // The old source is stopped after the new object exists, so two tracks never play together
        // once the new one starts.
        if (sCurrentSoundSource != null)
        {
            if (sCurrentSoundSource.isPlaying == true)
            {
                sCurrentSoundSource.Stop();
            }
            Destroy(sCurrentSoundSource.gameObject);
        }

        sCurrentSoundSource = sCurrentBGMClip.GetComponent<AudioSource>();
        sCurrentSoundSource.loop = true;
        sCurrentSoundSource.Play();
    }

    /// <summary>
    /// 볼륨 설정.
    /// </summary>
    /// <param name="iVolume">볼륨.</param>
    public static void SetVolumeBGM(float iVolume)
    {
        if (sIsSound == false)
        {
            return;
        }

        // While muted, or before any track has played, volume changes are dropped rather than
        // stored for later.
        if (IsMute() || sCurrentSoundSource == null)
        {
            return;
        }

        sCurrentSoundSource.volume = iVolume;
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        sBGMClips = BGMClips;
        sSoundMap = new EL_IDMap<string, BGM.BGMClip>(sBGMClips, string.Empty);
        sIsSound = true;
        // Disabled after setup because this component only holds static state and needs no
        // per-frame update.
        enabled = false;
    }

    /// <summary>
    /// 사운드 클립 정보.
    /// </summary>
    [System.Serializable]
    public class BGMClip : EL_IDMapValue<string>
    {
        public string ID;
        public GameObject Object;
        public string ObjectName;

        /// <summary>
        /// ID 를 리턴.
        /// </summary>
        /// <returns>ID.</returns>
        public string GetID()
        {
            return ID;
        }
    }
}
