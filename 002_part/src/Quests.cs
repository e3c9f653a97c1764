//============================================================
//	クエスト設定集合管理クラス
//	クエストの総合的な情報をリストにして管理する
//============================================================

/// <summary>
/// クエスト設定集合管理クラス
/// </summary>
public class Quests : EL_XMLImportSingleton<Quests>
{
    /// <summary>
    /// XML間接設定コンテントに各パズルの設定を入れることで、XMLから各パズルの設定を登録する
    /// </summary>
	public Quest[]  QuestList;

    /// <summary>
    /// クエスト設定データ
    /// </summary>
    private static Quest[] sQuests;

    /// <summary>
    /// クエストコントローラ格納配列
    /// </summary>
    private static QuestControler[] sQuestControllers;

    /// <summary>
    /// クエスト設定集合
    /// </summary>
    private static EL_IDMap<int, Quest> sQuestMap;

    /// <summary>
    /// １周クリアチェック用フラグ
    /// </summary>
    private static bool sDayClearBonus;

    //
    // ゲーム進度情報
    //

    /// <summary>
    /// ゲーム内の日数
    /// </summary>
    private static int  sDay = 1;

    /// <summary>
    /// プレイヤーの日数を設定する。
    /// </summary>
    /// <param name="iDay"></param>
    public static void SetDayCount(int iDay)
    {
        // Does the same as SetDay. sDay starts at 1.
        sDay = iDay;
    }

    /// <summary>
    /// クエスト数を取得する
    /// </summary>
    /// <returns></returns>
    public static int GetQuestCount()
    {
        // Needs Initialize to have run, because sQuests is assigned there.
        return sQuests.Length;
    }

    /// <summary>
    /// クエストデータの配列を返します
    /// </summary>
    /// <returns></returns>
    public static Quest[] GetQuests()
    {
        return sQuests;
    }

    /// <summary>
    /// 指定したクエストをIDから取得します
    /// </summary>
    /// <param name="iQuestID"></param>
    /// <returns></returns>
    public static Quest GetQuest(int iQuestID)
    {
        // Returns null for unknown IDs; QuestControler.Setup checks for this.
        if (sQuestMap.ContainsKey(iQuestID))
        {
            return sQuestMap[iQuestID];
        }

        return null;
    }

    /// <summary>
    /// 現在のDayCountを取得する
    /// </summary>
    /// <returns></returns>
    public static int GetDay()
    {
        return sDay;
    }

    /// <summary>
    /// クエスト周回数を設定する
    /// </summary>
    public static void SetDay(int iDay)
    {
        sDay = iDay;
    }
    
    /// <summary>
    /// クエストコントローラー配列を取得する
    /// </summary>
    /// <returns></returns>
    public static QuestControler[] GetQuestControllers()
    {
        return sQuestControllers;
    }

    /// <summary>
    /// クエストコントローラーを取得する
    /// </summary>
    /// <returns></returns>
    public static QuestControler GetQuestController(int aIndex)
    {
        // Slots past GetValidQuestCount hold null.
        return sQuestControllers[aIndex];
    }

    #region Update

    protected override void Initialize()
    {
        // Publishes the imported list statically, builds the ID map and makes one controller slot
        // per quest.
        sQuests = this.QuestList;
        sQuestMap = new EL_IDMap<int, Quest>(sQuests, 0);
        sQuestControllers = new QuestControler[sQuests.Length];
    }

    /// <summary>
    /// 全クエスト終了している場合にクエストをリフレッシュする
    /// 全クエストクリアで次の日に進み、クエストリフレッシュってなるから
    /// 次の日へのフローはQuests側で完結したい
    /// </summary>
    public static void UpdateDayCountByQuestStatus()
    {
        bool isAllClear = true;

        // Only the leading filled slots are checked. With none, isAllClear stays true and the day
        // still advances.
        for (int i = 0; i < GetValidQuestCount(); i++)
        {
            isAllClear = isAllClear && (sQuestControllers[i].GetQuestState() == (int)QuestState.CLEARED);
        }

        if (isAllClear)
        {
            //Dayを増やす
            sDay++;

            //Questを指定した日数に基づいて再構築する
            GenerateDayQuests(sDay);

            // 1周ボーナス演出をセット
            SetDayClearBonus(true);
        }
    }

    /// <summary>
    /// １週終了フラグチェック
    /// </summary>
    /// <returns></returns>
    public static bool IsUpdateDay()
    {
        return sDayClearBonus;
    }

    /// <summary>
    /// １週終了フラグセット
    /// </summary>
    /// <param name="iEnable"></param>
    public static void SetDayClearBonus(bool iEnable)
    {
        sDayClearBonus = iEnable;
    }

    #endregion

    #region Generate

    /// <summary>
    /// 指定した日数に基づいて、クエストを再生成する。
    /// </summary>
    public static void GenerateDayQuests(int iDayCount)
    {
        // All slots are cleared so that GetValidQuestCount counts only the controllers made below.
        for (int i = 0; i < sQuestControllers.Length; i++)
        {
            sQuestControllers[i] = null;
        }

        int aQuestLvMin = DayDifficultyTable.GetDayDifficulty(iDayCount).StartQuestID;
        int aQuestCount = DayDifficultyTable.GetDayDifficulty(iDayCount).Quest;

        // Indexes 1 to 10 are display points, and true means free. Index 0 is never used.
        bool[] aIsOverlapCheckArray = new bool[10 + 1];
        for (int aCheckIndex = 0; aCheckIndex < aIsOverlapCheckArray.Length; aCheckIndex++)
        {
            aIsOverlapCheckArray[aCheckIndex] = true;
        }

        for (int i = 0; i < aQuestCount; i++)
        {
            //
            // クエスト設定を格納する変数。
            // 難易度に応じた周回(Day)数に比例して難易度も増加する。
            //
            int aQuestLv = (aQuestLvMin + i -1) % sQuests.Length + 1;
            QuestControler aQuestController = new QuestControler();
            sQuestControllers[i] = aQuestController;
            aQuestController.Setup(aQuestLv, iDayCount);

            // クエスト表示場所を決める
            int aDisplayPoint = UnityEngine.Random.Range(0, 10) + 1; // 01 - 10
            if (aIsOverlapCheckArray[aDisplayPoint] == false)
            {
                // 使用済みの場所ならば、空いている最初の場所を使う
                for (int aCheckIndex = 1; aCheckIndex <= 10; aCheckIndex++)
                {
                    if (aIsOverlapCheckArray[aCheckIndex])
                    {
                        aDisplayPoint = aCheckIndex;
                        break;
                    }
                }
            }

            aQuestController.SetDisplayPoint(aDisplayPoint);

            // The chosen point is marked as used so that later quests move to another point.
            aIsOverlapCheckArray[aDisplayPoint] = false;
        }
    }

    #endregion

    /// <summary>
    /// 有効化されているクエスト数を返す
    /// </summary>
    /// <returns></returns>
    public static int GetValidQuestCount()
    {
        // Counts filled slots up to the first null.
        int aIndex = 0;
        for (aIndex = 0; aIndex < sQuestControllers.Length; aIndex++)
        {
            if (sQuestControllers[aIndex] == null)
            {
                break;
            }
        }

        return aIndex;
    }

    public static void __DebugSetDayCountImmideate( int aDay )
    {
        sDay = aDay;

        // Regenerates the quests for the day without setting the day-clear bonus flag.
        GenerateDayQuests( sDay );
    }
}
