/*
 * Keeps one static stamina value and the time of the last heal. Initialize grants one point per
 * full 900 seconds since the given quit time, and Update does the same each frame while healing is
 * flagged. Set clamps every change to the range from zero to the level-based maximum in the
 * player's growth table, and Add clears the healing flag once that maximum is reached. Heal always
 * restamps the time, so leftover seconds short of a full period are not carried forward.
 */
using UnityEngine;

/// <summary>
/// スタミナ
/// </summary>
public class Stamina : MonoBehaviour
{
    /// <summary>
    /// Seconds per stamina point, which is fifteen minutes.
    /// </summary>
    public const int HEAL_SECONDS = 900;
    
    public const string LAST_HEAL_TIME_STAMP = "LastHealTimeStamp";

    /// <summary>
    /// 現在、スタミナは回復中か
    /// </summary>
    private static bool sIsHealing;

    /// <summary>
    /// 起動時には初期化されていない
    /// </summary>
    private static bool sIsInitialize = false;

    /// <summary>
    /// スタミナ
    /// </summary>
    private static int sStamina;
    /// <summary>
    /// タイムスタンプ保存に対するスタミナ
    /// </summary>
    private static int sHealSeconds;

    /// <summary>
    /// 次のスタミナが回復するまでの時間
    /// </summary>
    private static System.DateTime sPreviousTime;

    /// <summary>
    /// スタミナを初期化する
    /// </summary>
    /// <param name="iPreviousQuitTime"></param>
    public static void Initialize(System.DateTime iPreviousQuitTime)
    {
        sPreviousTime = iPreviousQuitTime;

        #region 回復処理
        System.TimeSpan lSpan = System.DateTime.Now - sPreviousTime;
        // Whole seconds elapsed. For 2000 seconds the division below grants 2 points, and Heal's
        // new timestamp drops the remaining 200 seconds.
        int lElapsedSeconds = (int)lSpan.TotalSeconds;

        if (lElapsedSeconds >= HEAL_SECONDS)
        {
            // スタミナ回復
            Heal(Mathf.Max(lElapsedSeconds / HEAL_SECONDS, 1));
        }
        #endregion

        sIsInitialize = true;
        // Healing only while below the maximum, as Add decides it.
        sIsHealing = sStamina < GetCurrentMaxStamina();
    }

    /// <summary>
    /// スタミナを設定する
    /// </summary>
    /// <param name="iStamina"></param>
    public static void Set(int iStamina)
    {
        // When the player or the growth info is missing, the maximum is 0 and every value clamps
        // to 0.
        sStamina = Mathf.Clamp(iStamina, 0, GetCurrentMaxStamina());
    }

    /// <summary>
    /// 保持しているスタミナを取得する
    /// </summary>
    /// <returns></returns>
    public static int Get()
    {
        return sStamina;
    }

    /// <summary>
    /// スタミナを全回復する
    /// </summary>
    public static void FullHeal()
    {
        Set(GetCurrentMaxStamina());
        sIsHealing = false;
    }

    /// <summary>
    /// 引数分スタミナを増減する
    /// </summary>
    /// <param name="iStamina"></param>
    /// <returns></returns>
    public static int Add(int iStamina)
    {
        int lBefore = Get();

        Set(lBefore + iStamina);

        // Healing continues only while stamina is below the maximum; healing that starts here
        // counts from now, not from the last heal before stamina was full.
        if (!sIsHealing && sStamina < GetCurrentMaxStamina())
        {
            sPreviousTime = System.DateTime.Now;
        }
        sIsHealing = !(sStamina == GetCurrentMaxStamina());

        // Returns the change actually applied: with 8 of 10, Add(5) sets 10 and returns 2.
        return Get() - lBefore;
    }

    /// <summary>
    /// 最後にスタミナが回復した時間を取得する
    /// </summary>
    /// <returns>最後にスタミナが回復した時間</returns>
    public static System.DateTime GetPreviousHealTime()
    {
        return sPreviousTime;
    }
    
    /// <summary>
    /// 現在の上限スタミナを取得する
    /// </summary>
    /// <returns>現在の上限スタミナ</returns>
    public static int GetCurrentMaxStamina()
    {
        Player loPlayer = EL_Singleton<Player>.GetInstance();
        if (loPlayer == null)
        {
            Debug.LogError("PlayerInstance is null");
            return 0;
        }

        PlayerGrowth loGrowthInfo = PlayerGrowthTable.GetGrowthInfo(loPlayer.mLv);
        if (loGrowthInfo == null)
        {
            Debug.LogError("PlayerGrowthInfo is null");
            return 0;
        }

        return loGrowthInfo.Stamina;
    }

    /// <summary>
    /// 現在、スタミナは回復中であるか
    /// </summary>
    /// <returns></returns>
    public static bool IsHealing()
    {
        return sIsHealing;
    }

    /// <summary>
    /// スタミナが回復するまでの残り時間（秒）を取得する
    /// </summary>
    /// <returns>スタミナが回復するまでの残り時間（秒）</returns>
    public static int GetHealRemainingSeconds()
    {
        if (!sIsInitialize)
        {
            return sHealSeconds;
        }

        System.TimeSpan lSpan       = System.DateTime.Now - sPreviousTime;
        // This is negative when a full period has passed but Update has not yet healed. For 125
        // elapsed seconds it returns 775, formatted as 12:55.
        return HEAL_SECONDS - (int)lSpan.TotalSeconds;
    }

    /// <summary>
    /// スタミナが回復するまでの残り時間（秒）を取得する
    /// </summary>
    /// <returns>スタミナが回復するまでの残り時間（秒）</returns>
    public static string GetHealRemainingSecondsAsString()
    {
        if (!sIsInitialize)
        {
            return string.Empty;
        }

        if (!IsHealing())
        {
            return string.Empty;
        }

        int lRemSeconds = GetHealRemainingSeconds();
        return string.Format("{0:00}:{1:00}", lRemSeconds / 60, lRemSeconds % 60);
    }

    /// <summary>
    /// スタミナを回復させる
    /// </summary>
    /// <param name="iCount">回復させるスタミナ量</param>
    /// <returns>実際に回復したスタミナ量</returns>
    public static int Heal(int iCount)
    {
        // The timestamp is reset even when nothing is healed, which happens for a negative count
        // or full stamina and returns 0.
        sPreviousTime = System.DateTime.Now;

        if(iCount >= 0 && Stamina.Get() < GetCurrentMaxStamina())
        {
            // The grant is capped at the missing amount, so a request of 3 with 9 of 10 adds 1.
            return Add(Mathf.Min(GetCurrentMaxStamina() - Stamina.Get(), iCount));
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update()
    {
        if(!sIsInitialize)
        {
            return;
        }

        if(!sIsHealing)
        {
            return;
        }

        #region 回復処理
        // Same catch-up as Initialize, run each frame only while initialized and healing.
        System.TimeSpan lSpan = System.DateTime.Now - sPreviousTime;
        int lElapsedSeconds = (int)lSpan.TotalSeconds;

        if (lElapsedSeconds >= HEAL_SECONDS)
        {
            // スタミナ回復
            Heal(Mathf.Max(lElapsedSeconds / HEAL_SECONDS, 1));
        }

        #endregion
    }
}
