/// <summary>
/// Tracks a daily login streak in static state, with the bonus table taken from the XML-imported
/// Bonuses array at Initialize. Each Update compares today's date with the stored timestamp: on a
/// new calendar day it marks a bonus ready and advances the streak, capped at MaxContinuanceCount.
/// TryBootDailyBonus opens Menu_DailyBonus once the tutorial is done and a bonus is ready. PayBonus
/// consumes the ready flag, finds the item for the current streak and grants coins for COIN items.
/// The setters restore saved streak, timestamp and ready state.
/// </summary>
public class DailyBonuses : EL_XMLImportSingleton<DailyBonuses>
{
    public const int BONUS_COUNT = 5;

    public int MaxContinuanceCount;
    public DailyBonusItem[] Bonuses;

    static int s_ContinuanceCount;
    static System.DateTime s_LatestTimeStamp;
    static bool s_IsReady;
    static DailyBonusItem[] s_Bonuses;

    public static void SetReady(bool iReady) { s_IsReady = iReady; }
    public static void SetContinuanceCount(int iCount) { s_ContinuanceCount = iCount; }
    public static void SetLatestTimeStamp(string iTimeStamp) { s_LatestTimeStamp = System.DateTime.Parse(iTimeStamp); }

    public static bool IsReady() { return s_IsReady; }
    public static DailyBonusItem[] GetBonuses() { return s_Bonuses; }
    public static int GetContinuanceCount() { return s_ContinuanceCount; }
    public static string GetLatestTimeStamp() { return s_LatestTimeStamp.ToString(); }

    public static DailyBonusItem GetCurrentBonusItem()
    {
        // Returns the first entry whose ContinuanceCount equals the streak; null when none
        // matches, e.g. streak 0 before any new day has passed.
        foreach (DailyBonusItem item in s_Bonuses)
            if (item.ContinuanceCount == s_ContinuanceCount)
                return item;

        return null;
    }

    /// <summary>
    /// デイリーダイアログを表示するか試みます。
    /// </summary>
    /// <returns>表示するならばtrue。</returns>
    public static bool TryBootDailyBonus()
    {
        if (!SaveLoadManager.IsTutorialFinish)
            return false;

        Menu_DailyBonus menu = GUIManager.GetMenu<Menu_DailyBonus>("Menu_DailyBonus");

        if (s_ContinuanceCount > 0 && DailyBonuses.IsReady())
        {
            if (menu == null || !menu.IsBoot())
            {
                GUIManager.BootMenu(null, "Menu_DailyBonus");

                return true;
            }
        }

        return false;
    }

    public static DailyBonusItem PayBonus()
    {
        if (!s_IsReady)
            return null;

        // Cleared before the lookup, so a second call on the same day returns null even if no item
        // matched the first time.
        s_IsReady = false;
        
        DailyBonusItem item = DailyBonuses.GetCurrentBonusItem();
        
        if (item != null)
        {
            switch (item.ItemType)
            {
                case ITEM_TYPE.COIN:
                    {
                        Player player = Player.GetInstance();
                        player.AddMoney(item.Count);
                    }
                    break;
                // BUILDING and AIOBJECT grant nothing here; the item is still returned to the
                // caller.
                case ITEM_TYPE.BUILDING:
                    break;
                case ITEM_TYPE.AIOBJECT:
                    break;
            }
        }

        return item;
    }

    private void Update()
    {
        // 日付を比較

        int diff = (int)System.DateTime.Now.Date.Subtract(s_LatestTimeStamp.Date).TotalDays;

        // 1日以上時間が経過していたら
        
        if (diff > 0)
        {
            s_IsReady = true;

            // A missed day breaks the streak, which starts again at the first day.
            if (diff > 1)
                s_ContinuanceCount = 0;

            // E.g. a stamp from yesterday gives diff 1 and streak 3 becomes 4; a stamp two days
            // old gives diff 2, so the streak resets to 0 and then becomes 1.
            s_ContinuanceCount++;

            if (s_ContinuanceCount > MaxContinuanceCount)
                s_ContinuanceCount = MaxContinuanceCount;

            // 最終更新を記録
            s_LatestTimeStamp = System.DateTime.Now;
        }
    }

    protected override void Initialize()
    {
        // Starting at now with streak 0 means the first new calendar day produces streak 1.
        s_LatestTimeStamp = System.DateTime.Now;
        s_IsReady = false;
        s_Bonuses = Bonuses;
        s_ContinuanceCount = 0;
    }
}
