/*
 * Keeps the game's progress in PlayerPrefs and restores it into the static game systems and the
 * Player singleton. Save reads every system and writes flat keys, built from format patterns plus
 * suffixes, then flushes them. Load reads the same keys back with new-game defaults and pushes the
 * values into the systems. Initialize loads once, and when AutoSaveSpan is positive, Update saves
 * once per span; pausing or quitting also saves. The stored tutorial flag gates both sides: Save
 * writes nothing until TutorialFinish has stored it, and Load applies starting skill settings
 * while it is unset.
 */
using UnityEngine;
using System;


/// <summary>
/// セーブ・ロード機能管理クラス
/// </summary>
public class SaveLoadManager : EL_Singleton<SaveLoadManager>
{
    #region 定数
    /// <summary>
    /// Every key lives in one flat PlayerPrefs namespace, so Save and Load must build identical
    /// strings for each value.
    /// </summary>
    private const string KEY_LEVEL = "Level";   //!< キー：レベル
    private const string KEY_EXP = "Exp";   //!< キー：経験値
    private const string KEY_MONEY = "Money";   //!< キー：金
    private const string KEY_MAX_HP = "MaxHp";  //!< キー：最大HP
    private const string KEY_MAX_SP = "MaxSp";  //!< キー：最大SP
    private const string KEY_HP = "Hp"; //!< キー：HP
    private const string KEY_SP = "Sp"; //!< キー：SP
    private const string KEY_ATTACK = "Attack"; //!< キー：攻撃力
    private const string KEY_SKILL_POINT = "SkillPoint";    //!< キー：獲得済みスキルポイント
    /// <summary>
    /// The index is padded to two digits, so skill 3 is stored under "Skill_03" and index 100 under
    /// "Skill_100".
    /// </summary>
    private const string KEY_SKILL_LV_PREFIX = "Skill_{0:00}";  //!< キー：各スキルのレベル
    private const string KEY_SKILL_EQUIPMENT_PREFIX = "SkillEquipment_{0:00}"; //!< キー：装備中のスキルIDのプレフィクス
    private const string KEY_ITEM_COUNT_PREFIX = "ItemCount_{0:00}";    //!< キー：所持アイテム数
    /// <summary>
    /// Building keys use the building's ID padded to three digits: ID 7 gives "BuildingUnlock_007".
    /// </summary>
    private const string KEY_BUILDING_UNLOCK_PREFIX = "BuildingUnlock_{0:000}";  //!< キー：建築物のアンロック状態
    private const string KEY_BUILDING_HAVECOUNT_PREFIX = "BuildingHave_{0:000}";  //!< キー：建築物の設置数
    private const string KEY_BUILDING_DRAFTCOUNT_PREFIX = "BuildingDraft_{0:000}"; //!< キー：建築物の配置数

    private const string KEY_AIOBJECT_UNLOCK_PREFIX = "AIObjectUnlock_{0:00}";   //!< キー：AIオブジェクトのアンロック状態
    private const string KEY_AIOBJECT_HAVECOUNT_PREFIX = "AIObjectHave_{0:00}";   //!< キー：AIオブジェクトの配置数

    private const string KEY_AREA_UNLOCK_PREFIX = "AreaUnlock_{0:00}";      //!< キー：エリアのアンロック状態
    private const string KEY_AREA_BUILDING_COUNT_PREFIX = "AreaBuildingCount_{0:00}";    //!< キー：エリアを構成している建築物の数
    /// <summary>
    /// The first slot takes the area index and the second takes the compacted slot index, and a
    /// suffix such as _BuildingID is appended: area 2, slot 5 reads
    /// "AreaBuildingState_02_05_BuildingID".
    /// </summary>
    private const string KEY_AREA_BUILDING_STATE_PREFIX = "AreaBuildingState_{0:00}_{1:00}";    //!< キー：エリアを構成している建築物群の状態

    private const string KEYPART_BUILDING_ID = "_BuildingID";   //!< キーパート：建築物のID
    private const string KEYPART_BUILDING_POS_W = "_PositionW";  //!< キーパート：建築物の位置W
    private const string KEYPART_BUILDING_POS_L = "_PositionL";   //!< キーパート：建築物の位置L
    private const string KEYPART_BUILDING_DIRECTION = "_Direction"; //!< キーパート：建築物の向き
    private const string KEYPART_BUILDING_BUIDLING = "_IsBuilding"; //!< キーパート：建築物の建築中 or 建築済み
    private const string KEYPART_BUILDING_LASTTIME = "_BuildingLastTime"; //!< キーパート：建築物の建設時間の残り　
    private const string KEYPART_BUILDING_TIMESTAMP = "_BuildingTimeStamp"; //!< キーパート：建築物のセーブ時刻　

    
    private const string KEY_LATEST_TIMESTAMP = "TimeStamp";    //!< キー：最終タイムスタンプ
    private const string KEY_CONTINUANCE_COUNT = "Continuance"; //!< キー：継続ログイン回数

    private const string KEY_STAMINA = "Stamina";    //!< キー：スタミナ
    private const string KEY_STAMINA_HEALING_TIMESTAMP = "StaminaHealing";    //!< キー：スタミナ回復の基準時刻

    private const string KEY_QUEST_OF_DAY = "Day";  //!< キー：何日目かクエストをジェネレートしたか。
    private const string KEY_QUEST_ONMAP_COUNT = "QuestCount"; //!< キー：画面上のクエスト数
    /// <summary>
    /// Quest suffixes are appended with no separator, so quest 3's ID lives under
    /// "Quest_03QuestID".
    /// </summary>
    private const string KEY_QUEST_INFO_PREFIX = "Quest_{0:00}";  //!< キー：クエストの情報
    private const string KEYPART_QUEST_ID = "QuestID";  //!< キーパート：クエストのID
    private const string KEYPART_QUEST_HP = "QuestLastHP";  //!< キーパート：クエストのHP
    private const string KEYPART_QUEST_GENERATED_DAY = "QuestDay";  //!< キーパート：クエストの発生日
    private const string KEYPART_QUEST_RANDOM_DIFFICULT = "QuestRandom";  //!< キーパート：クエストの難易度に掛かるランダム倍率
    private const string KEYPART_QUEST_STATE = "QuestState";  //!< キーパート：クエストの状態
    private const string KEYPART_QUEST_DISPLAYPOINT = "QuestDisplayPoint";  //!< キーパート：クエストの表示座標

    private const string KEY_BGM_IS_MUTE = "BGM_IsMute";    //!< キー：BGM Mute状態
    private const string KEY_SE_IS_MUTE = "SE_IsMute";      //!< キー：SE Mute状態

    private const string KEY_IS_TUTORIAL_FINISH = "IsTutorialFinish";    //!< キー：チュートリアル終了状態

    private const string KEY_IS_FRIENDCITY_VISITED = "IsFriendCityVisited";    //!< キー：友達の街を訪れたかどうか
    
    private const string KEY_IS_FACEBOOK_LINKED = "IsFacebookLinked";    //!< キー：FBとリンクしているかどうか

    private const string KEY_ACCESS_COUNT = "AT_Count";
    /// <summary>
    /// The trailing underscore separates the entry index from its suffix, as in "AT_005_UserCode".
    /// </summary>
    private const string KEY_ACCESS_PREFIX = "AT_{0:000}_";

    private const string KEYPART_ACCESS_USER_CODE = "UserCode";
    private const string KEYPART_ACCESS_DATE_TIME = "DateTime";
    #endregion

    #region  セーブ設定
    /// <summary>
    /// When this is zero or less, Initialize disables the component, so Update never runs and only
    /// pause and quit save.
    /// </summary>
    public float AutoSaveSpan;  //!< 自動セーブ,ロードの間隔 （0インスペクタ上で設定で自動セーブOFF)
    /// <summary>
    /// Seconds gathered since the last autosave; Update resets it to zero after each save.
    /// </summary>
    private float mAutoSaveSeconds;    //!<チェック用
    #endregion


    #region プロパティ
    /// <summary>
    /// These flags are static and are set only by Load and by the matching flag methods below.
    /// </summary>
    public static bool IsTutorialFinish { get; private set; }    //!< チュートリアルを終了済みかどうか
    
    public static bool IsFriendCityFirstVisit { get; private set; }    //!< 友達の街に一回行ったかどうか
    
    public static bool IsFacebookLinked { get; private set; }    //<! FB連携しているかどうか
    #endregion

    #region 関数

    /// <summary>
    /// ゲームセーブ
    /// </summary>
    public static void Save()
    {
        // No save is made while GetLoadSceneName reports the Puzzle scene.
        if (SceneManager.GetLoadSceneName() == "Puzzle") return;

        // This reads the stored key, not IsTutorialFinish, so nothing is saved until
        // TutorialFinish has written it.
        if (PlayerPrefs.GetInt(KEY_IS_TUTORIAL_FINISH, 0) == 0) return;

        Player aPlayer = EL_Singleton<Player>.GetInstance();

        // The save time becomes the base time that Load hands to Stamina.Initialize.
        PlayerPrefs.SetString(KEY_STAMINA_HEALING_TIMESTAMP, DateTime.Now.ToString());
        PlayerPrefs.SetInt(KEY_STAMINA, Stamina.Get());

        // 最終ログイン時間
        PlayerPrefs.SetString(KEY_LATEST_TIMESTAMP, DailyBonuses.GetLatestTimeStamp());
        PlayerPrefs.SetInt(KEY_CONTINUANCE_COUNT, DailyBonuses.GetContinuanceCount());

        // 各ステータスセーブ
        PlayerPrefs.SetInt(KEY_MONEY, aPlayer.mMoney);
        PlayerPrefs.SetInt(KEY_LEVEL, aPlayer.mLv);
        PlayerPrefs.SetInt(KEY_EXP, aPlayer.mExp);
        PlayerPrefs.SetInt(KEY_MAX_HP, aPlayer.mMaxHp);
        PlayerPrefs.SetInt(KEY_HP, aPlayer.mCurrentHp);
        PlayerPrefs.SetInt(KEY_MAX_SP, aPlayer.mMaxSp);
        PlayerPrefs.SetInt(KEY_SP, aPlayer.mCurrentSp);
        PlayerPrefs.SetInt(KEY_ATTACK, aPlayer.mAttack);
        PlayerPrefs.SetInt(KEY_SKILL_POINT, aPlayer.mSkillPoint);
        // Save writes as many entries as the player's arrays hold, but Load rebuilds them with six
        // levels and two equipment slots.
        for (int aCountSkillLv = 0; aCountSkillLv < aPlayer.mSkillLv.Length; aCountSkillLv++)
        {
            string aSKey = string.Format(KEY_SKILL_LV_PREFIX, aCountSkillLv);
            PlayerPrefs.SetInt(aSKey, aPlayer.mSkillLv[aCountSkillLv]);
        }
        for (int aCountSkillEqiupment = 0; aCountSkillEqiupment < aPlayer.mSkillEquipment.Length; aCountSkillEqiupment++)
        {
            string aSKey = string.Format(KEY_SKILL_EQUIPMENT_PREFIX, aCountSkillEqiupment);
            PlayerPrefs.SetString(aSKey, aPlayer.mSkillEquipment[aCountSkillEqiupment]);
        }
        // アイテム所持数
        int aItemAmount = Items.GetItems().Length;
        // Items are numbered from 1 both here and in Load, so keys start at "ItemCount_01".
        for (int cntItem = 1; cntItem <= aItemAmount; ++cntItem)
        {
            Item aItem = Items.GetItem(cntItem);
            string aIKey = string.Format(KEY_ITEM_COUNT_PREFIX, cntItem);
            PlayerPrefs.SetInt(aIKey, aItem.GetHasCount());
        }
        // 建物個数
        Building[] aBuildings = Buildings.GetBuildings();
        for (int cntBuilding = 0; cntBuilding < aBuildings.Length; ++cntBuilding)
        {
            // Keys use the building's ID, not its array position, so a reordered array still
            // matches saved values.
            int aID = aBuildings[cntBuilding].GetID();
            string aComUnlock = string.Format(KEY_BUILDING_UNLOCK_PREFIX, aID);
            int aUnlock = (aBuildings[cntBuilding].IsUnlocked()) ? 1 : 0;
            PlayerPrefs.SetInt(aComUnlock, aUnlock);

            string aComHave = string.Format(KEY_BUILDING_HAVECOUNT_PREFIX, aID);
            PlayerPrefs.SetInt(aComHave, aBuildings[cntBuilding].GetHaveCount());

            string aComDraft = string.Format(KEY_BUILDING_DRAFTCOUNT_PREFIX, aID);
            PlayerPrefs.SetInt(aComDraft, aBuildings[cntBuilding].GetDraftCount());
        }
        // AIObject
        AIObject[] aAIObjects = AIObjects.GetAIObjects();
        for (int cntAIObject = 0; cntAIObject < aAIObjects.Length; ++cntAIObject)
        {
            int aID = aAIObjects[cntAIObject].GetID();

            string aComUnlock = string.Format(KEY_AIOBJECT_UNLOCK_PREFIX, aID);
            int aUnlock = (aAIObjects[cntAIObject].IsUnlocked()) ? 1 : 0;
            PlayerPrefs.SetInt(aComUnlock, aUnlock);

            string aComHave = string.Format(KEY_AIOBJECT_HAVECOUNT_PREFIX, aID);
            PlayerPrefs.SetInt(aComHave, aAIObjects[cntAIObject].GetHaveCount());
        }

        // 将来的にはエリア数は可変になるかもしれない
        int aAreaAmount = Areas.AREA_COUNT;
        // エリアのアンロック状態
        bool[] aAreaUnLockStatus = Areas.GetAreaUnLockStatus();
        // The area count is fixed at six, so GetAreaUnLockStatus must return at least six entries.
        for (int cntArea = 0; cntArea < aAreaAmount; ++cntArea)
        {
            string aComUnlock = string.Format(KEY_AREA_UNLOCK_PREFIX, cntArea);
            int aUnlock = (aAreaUnLockStatus[cntArea]) ? 1 : 0;
            PlayerPrefs.SetInt(aComUnlock, aUnlock);
        }
        
        // エリアを構成する建築物
        for (int cntAreaBuilding = 0; cntAreaBuilding < aAreaAmount; ++cntAreaBuilding)
        {
            // Each area array is read as fifty slots, in which empty slots are null.
            BuildingState[] aAreaBuildings = Areas.GetAreaBuildings(cntAreaBuilding);

            string aComAreaBuildingCount = string.Format(KEY_AREA_BUILDING_COUNT_PREFIX, cntAreaBuilding);
            // A first pass counts the filled slots, so Load knows how many indexed entries to
            // read.
            int aBuildingCount = 0;
            for (int cntBuilding = 0; cntBuilding < Areas.BUILDING_MAX; ++cntBuilding)
            {
                if (aAreaBuildings[cntBuilding] != null)
                {
                    ++aBuildingCount;
                }
            }
            PlayerPrefs.SetInt(aComAreaBuildingCount, aBuildingCount);
            int aSavedBuildingCount = 0;
            // A second pass writes only filled slots under consecutive indexes. If slots 0, 3 and
            // 7 are filled, they are saved as 00, 01 and 02 and come back in slots 0 to 2, so the
            // slot position is not kept.
            for (int cntBuilding = 0; cntBuilding < Areas.BUILDING_MAX; ++cntBuilding)
            {
                if(aAreaBuildings[cntBuilding] == null) continue;

                BuildingState aBuildingState = aAreaBuildings[cntBuilding];

                // 個別データの保存
                string aComAreaBuilding = string.Format(KEY_AREA_BUILDING_STATE_PREFIX, cntAreaBuilding, aSavedBuildingCount);
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_ID, aBuildingState.mBuildingID);
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_POS_W, aBuildingState.mPositionW);
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_POS_L, aBuildingState.mPositionL);
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_DIRECTION, (int)aBuildingState.mDirection);
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_BUIDLING, aBuildingState.GetIsBuilding() ? 1 : 0);

                // 建築物の建築情報
                PlayerPrefs.SetInt(aComAreaBuilding + KEYPART_BUILDING_LASTTIME, aBuildingState.GetLastSeconds());
                PlayerPrefs.SetString(aComAreaBuilding + KEYPART_BUILDING_TIMESTAMP, System.DateTime.Now.ToString());

                // 建築物の個数をインクリメント
                ++aSavedBuildingCount;
            }
        }
        // クエスト
        QuestControler[] aQuestControllers = Quests.GetQuestControllers();
        // Only the first GetValidQuestCount controllers are written, so the valid quests are
        // expected at the front of the array.
        int aQuestOnMapCount = Quests.GetValidQuestCount();
        PlayerPrefs.SetInt(KEY_QUEST_ONMAP_COUNT, aQuestOnMapCount);
        PlayerPrefs.SetInt(KEY_QUEST_OF_DAY, Quests.GetDay());
        for (int cntQuest = 0; cntQuest < aQuestOnMapCount; cntQuest++)
        {
            string aComQuest = string.Format(KEY_QUEST_INFO_PREFIX, cntQuest);
            int aQuestID = aQuestControllers[cntQuest].GetQuestID();
            PlayerPrefs.SetInt(aComQuest + KEYPART_QUEST_ID, aQuestID);
            int aQuestHP = aQuestControllers[cntQuest].GetHp();
            PlayerPrefs.SetInt(aComQuest + KEYPART_QUEST_HP, aQuestHP);
            int aQuestGeneratedDay = aQuestControllers[cntQuest].GetGeneratedDay();
            PlayerPrefs.SetInt(aComQuest + KEYPART_QUEST_GENERATED_DAY, aQuestGeneratedDay);
            int aQuestState = aQuestControllers[cntQuest].GetQuestState();
            PlayerPrefs.SetInt(aComQuest + KEYPART_QUEST_STATE, aQuestState);
            float aQuestRandDifficult = aQuestControllers[cntQuest].GetRandomDifficulty();
            PlayerPrefs.SetFloat(aComQuest + KEYPART_QUEST_RANDOM_DIFFICULT, aQuestRandDifficult);
            int aQuestDispPos = aQuestControllers[cntQuest].GetDisplayPoint();
            PlayerPrefs.SetInt(aComQuest + KEYPART_QUEST_DISPLAYPOINT, aQuestDispPos);
        }

        // アクセスログ
        PlayerPrefs.SetInt(KEY_ACCESS_COUNT, AccessTimeManager.GetAccessTimeCount());
        int aAccessTimeCounter = 0;
        foreach(AccessTime aAccessTime in AccessTimeManager.GetAccessTimes())
        {
            string aComAccessTime = string.Format(KEY_ACCESS_PREFIX, aAccessTimeCounter);
            PlayerPrefs.SetString(aComAccessTime + KEYPART_ACCESS_USER_CODE, aAccessTime.UserCode);
            // Load reads this text back with DateTime.Parse.
            PlayerPrefs.SetString(aComAccessTime + KEYPART_ACCESS_DATE_TIME, aAccessTime.DateTime.ToString());

            ++aAccessTimeCounter;
        }

        // 音関連
        PlayerPrefs.SetInt(KEY_BGM_IS_MUTE, (BGM.IsMute() ? 1 : 0)); // BGMのMute状態
        PlayerPrefs.SetInt(KEY_SE_IS_MUTE, (SoundPool.IsMute() ? 1 : 0));    // SEのMute状態

        // This flushes every key set above, together with any flag written by TutorialFinish,
        // FirstVisitFriendCity or FacebookLinked since the last save.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// エリアのセーブデータのみを読み込む
    /// </summary>
    public static void AreaStateLoad()
    {
        // 将来的にはエリアの数は可変
        int aAreaAmount = Areas.AREA_COUNT;
        // This is the same area reading that Load does, for callers that need only the area state
        // rebuilt.
        bool[] aAreaLoadedInfo = new bool[aAreaAmount];
        // アンロックされているかどうか
        for (int cntArea = 0; cntArea < aAreaAmount; cntArea++)
        {
            string aComUnlock = string.Format(KEY_AREA_UNLOCK_PREFIX, cntArea);
            // Area information is looked up from 1 while keys count from 0, so "AreaUnlock_00"
            // pairs with area 1; with no stored key, that area's DefaultUnlock decides.
            AreaInformation aAreaInfo = Areas.GetAreaInformation(cntArea + 1);
            int aIsReleased = ((aAreaInfo.DefaultUnlock) ? 1 : 0);
            aAreaLoadedInfo[cntArea] = PlayerPrefs.GetInt(aComUnlock, aIsReleased) == 1 ? true : false;
        }

        // 全エリアに配置されている建物
        BuildingState[][] aAreaStates = new BuildingState[aAreaAmount][];

        // 個別エリアごとの建築物の読み込み
        for (int cntArea = 0; cntArea < aAreaAmount; cntArea++)
        {
            string aComAreaBuildingCount = string.Format(KEY_AREA_BUILDING_COUNT_PREFIX, cntArea);
            int aAreaBuildingCount = PlayerPrefs.GetInt(aComAreaBuildingCount, 0);
            // Every area gets a fresh fifty-slot array; loaded buildings fill slots from 0 and the
            // rest stay null.
            aAreaStates[cntArea] = new BuildingState[Areas.BUILDING_MAX];
            for (int cntBuilding = 0; cntBuilding < aAreaBuildingCount; cntBuilding++)
            {
                string aComAreaBuilding = string.Format(KEY_AREA_BUILDING_STATE_PREFIX, cntArea, cntBuilding);
                int aBuildingID = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_ID, 0);
                int aBuildingPosW = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_POS_W, 0);
                int aBuildingPosL = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_POS_L, 0);
                // A missing direction or building flag reads as 0.
                Direction aBuildingDirection = (Direction)PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_DIRECTION);
                bool aIsBuilding = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_BUIDLING) == 1;

                // 建築中の建物の場合は、建築時間の対応
                int aLastSeconds = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_LASTTIME, 0);

                // 最後に保存時間からの時間差を計算
                string aTimeStampText = PlayerPrefs.GetString(aComAreaBuilding + KEYPART_BUILDING_TIMESTAMP, System.DateTime.Now.ToString());
                // The seconds elapsed since the save come off the stored remainder: 300 stored and
                // reloaded 120 s later gives 180, and 500 s later gives -200, which is passed on
                // as it is. A missing timestamp defaults to now, so nothing is subtracted.
                int aSubSeconds = aLastSeconds - ((int)(System.DateTime.Now - System.DateTime.Parse(aTimeStampText)).TotalSeconds);
                aAreaStates[cntArea][cntBuilding] = new BuildingState(aBuildingID, aBuildingPosW, aBuildingPosL, aBuildingDirection);
                aAreaStates[cntArea][cntBuilding].SetIsBuilding(aIsBuilding);
                aAreaStates[cntArea][cntBuilding].SetLastSeconds(aSubSeconds);
            }
        }

        // The loaded unlock flags and building sets are handed to Areas in one call.
        Areas.Setup(aAreaLoadedInfo, aAreaStates);
    }
    /// <summary>
    /// データロード
    /// </summary>
    private static void Load()
    {
        // A missing flag reads as 0, so a fresh install reports all three as false.
        IsTutorialFinish = (PlayerPrefs.GetInt(KEY_IS_TUTORIAL_FINISH, 0) == 0) ? false : true;

        IsFriendCityFirstVisit = (PlayerPrefs.GetInt(KEY_IS_FRIENDCITY_VISITED, 0) == 0) ? false : true;

        IsFacebookLinked = (PlayerPrefs.GetInt(KEY_IS_FACEBOOK_LINKED, 0) == 0) ? false : true;

        #region デイリーボーナス
        DailyBonuses.SetLatestTimeStamp(PlayerPrefs.GetString(KEY_LATEST_TIMESTAMP, DateTime.Now.ToString()));
        // With no saved value the login streak starts at 1.
        DailyBonuses.SetContinuanceCount(PlayerPrefs.GetInt(KEY_CONTINUANCE_COUNT, 1));
        #endregion

        #region プレイヤー
        Player aPlayer = EL_Singleton<Player>.GetInstance();

        // ステータスをロード、登録
        aPlayer.mMoney = PlayerPrefs.GetInt(KEY_MONEY, Player.DEFAULT_PLAUER_MONEY);
        aPlayer.mLv = PlayerPrefs.GetInt(KEY_LEVEL, Player.DEFAULT_PLAYER_LV);
        aPlayer.mExp = PlayerPrefs.GetInt(KEY_EXP, 0);
        aPlayer.mMaxHp = PlayerPrefs.GetInt(KEY_MAX_HP, Player.DEFAULT_PLAYER_HP);
        aPlayer.mCurrentHp = PlayerPrefs.GetInt(KEY_HP, Player.DEFAULT_PLAYER_HP);
        aPlayer.mMaxSp = PlayerPrefs.GetInt(KEY_MAX_SP, Player.DEFAULT_PLAYER_SP);
        aPlayer.mCurrentSp = PlayerPrefs.GetInt(KEY_SP, Player.DEFAULT_PLAYER_SP);
        aPlayer.mAttack = PlayerPrefs.GetInt(KEY_ATTACK, Player.DEFAULT_PLAYER_ATTACK);
        aPlayer.mSkillPoint = PlayerPrefs.GetInt(KEY_SKILL_POINT, 0);
        
        // The arrays are rebuilt at fixed sizes; missing skill levels read as 0 and missing
        // equipment as an empty string.
        aPlayer.mSkillLv = new int[Player.USER_SKILL_COUNT];
        for (int aCountSkillLv = 0; aCountSkillLv < aPlayer.mSkillLv.Length; aCountSkillLv++)
        {
            string aSKey = string.Format(KEY_SKILL_LV_PREFIX, aCountSkillLv);
            aPlayer.mSkillLv[aCountSkillLv] = PlayerPrefs.GetInt(aSKey, 0);
        }
        aPlayer.mSkillEquipment = new string[Player.EQUIPMENT_SKILL_SLOT];
        for (int aCountSkillEqiupment = 0; aCountSkillEqiupment < aPlayer.mSkillEquipment.Length; aCountSkillEqiupment++)
        {
            string aSKey = string.Format(KEY_SKILL_EQUIPMENT_PREFIX, aCountSkillEqiupment);
            aPlayer.mSkillEquipment[aCountSkillEqiupment] = PlayerPrefs.GetString(aSKey, string.Empty);
        }

        int aItemAmount = Items.GetItems().Length;
        // The item keys count from 1, as in Save.
        for (int cntItem = 1; cntItem <= aItemAmount; ++cntItem)
        {
            string aIKey = string.Format(KEY_ITEM_COUNT_PREFIX, cntItem);
            Item aItem = Items.GetItem(cntItem);
            aItem.SetItemCount(PlayerPrefs.GetInt(aIKey, 0));
        }

        Building[] aBuildings = Buildings.GetBuildings();
        for (int cntBuilding = 0; cntBuilding < aBuildings.Length; ++cntBuilding)
        {
            int aID = aBuildings[cntBuilding].GetID();
            string aComUnlock = string.Format(KEY_BUILDING_UNLOCK_PREFIX, aID);
            // A missing unlock key reads as 0, so buildings and AI objects start locked unless
            // they were saved as unlocked.
            aBuildings[cntBuilding].SetUnlocked(PlayerPrefs.GetInt(aComUnlock, 0) == 1);

            string aComHave = string.Format(KEY_BUILDING_HAVECOUNT_PREFIX, aID);
            aBuildings[cntBuilding].SetHaveCount(PlayerPrefs.GetInt(aComHave, 0));

            string aComDraft = string.Format(KEY_BUILDING_DRAFTCOUNT_PREFIX, aID);
            aBuildings[cntBuilding].SetDraftCount(PlayerPrefs.GetInt(aComDraft, 0));
        }
        AIObject[] aAIObjects = AIObjects.GetAIObjects();
        for (int cntAIObject = 0; cntAIObject < aAIObjects.Length; ++cntAIObject)
        {
            int aID = aAIObjects[cntAIObject].GetID();
            string aComUnlock = string.Format(KEY_AIOBJECT_UNLOCK_PREFIX, aID);
            aAIObjects[cntAIObject].SetUnlocked(PlayerPrefs.GetInt(aComUnlock, 0) == 1);

            string aComHave = string.Format(KEY_AIOBJECT_HAVECOUNT_PREFIX, aID);
            aAIObjects[cntAIObject].SetHaveCount(PlayerPrefs.GetInt(aComHave, 0));
        }
        #endregion

        #region スタミナ
        // After the player, whose level gives the maximum. The stamina value is set first, then
        // its recovery base time; with no saved time, recovery is measured from now.
        Stamina.Set(PlayerPrefs.GetInt(KEY_STAMINA));
        Stamina.Initialize(DateTime.Parse(PlayerPrefs.GetString(KEY_STAMINA_HEALING_TIMESTAMP, DateTime.Now.ToString())));
        #endregion

        #region エリア

        // 将来的にはエリアの数は可変
        int aAreaAmount = Areas.AREA_COUNT;
        bool[] aAreaLoadedInfo = new bool[aAreaAmount];
        // アンロックされているかどうか
        for (int cntArea = 0; cntArea < aAreaAmount; cntArea++)
        {
            string aComUnlock = string.Format(KEY_AREA_UNLOCK_PREFIX, cntArea);
            AreaInformation aAreaInfo = Areas.GetAreaInformation(cntArea + 1);
            int aIsReleased = ((aAreaInfo.DefaultUnlock) ? 1 : 0);
            aAreaLoadedInfo[cntArea] = PlayerPrefs.GetInt(aComUnlock, aIsReleased) == 1? true : false;
        }

        // 全エリアに配置されている建物
        BuildingState[][] aAreaStates = new BuildingState[aAreaAmount][];

        // 個別エリアごとの建築物の読み込み
        for (int cntArea = 0; cntArea < aAreaAmount; cntArea++)
        {
            string aComAreaBuildingCount = string.Format(KEY_AREA_BUILDING_COUNT_PREFIX, cntArea);
            int aAreaBuildingCount = PlayerPrefs.GetInt(aComAreaBuildingCount, 0);
            aAreaStates[cntArea] = new BuildingState[Areas.BUILDING_MAX];
            for (int cntBuilding = 0; cntBuilding < aAreaBuildingCount; cntBuilding++)
            {
                string aComAreaBuilding = string.Format(KEY_AREA_BUILDING_STATE_PREFIX, cntArea, cntBuilding);
                int aBuildingID = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_ID, 0);
                int aBuildingPosW = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_POS_W, 0);
                int aBuildingPosL = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_POS_L, 0);
                Direction aBuildingDirection = (Direction)PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_DIRECTION);
                bool aIsBuilding = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_BUIDLING) == 1;

                // 建築中の建物の場合は、建築時間の対応
                int aLastSeconds = PlayerPrefs.GetInt(aComAreaBuilding + KEYPART_BUILDING_LASTTIME, 0);
                
                // 最後に保存時間からの時間差を計算
                string aTimeStampText = PlayerPrefs.GetString(aComAreaBuilding + KEYPART_BUILDING_TIMESTAMP, System.DateTime.Now.ToString());
                // This is the same remaining-time arithmetic as in AreaStateLoad.
                int aSubSeconds = aLastSeconds - ((int)(System.DateTime.Now - System.DateTime.Parse(aTimeStampText)).TotalSeconds);
                aAreaStates[cntArea][cntBuilding] = new BuildingState(aBuildingID, aBuildingPosW, aBuildingPosL, aBuildingDirection);
                aAreaStates[cntArea][cntBuilding].SetIsBuilding(aIsBuilding);
                aAreaStates[cntArea][cntBuilding].SetLastSeconds(aSubSeconds);
            }
        }

        Areas.Setup(aAreaLoadedInfo, aAreaStates);
        #endregion

        #region クエスト
        // With no saved day, the quest day starts at 1.
        Quests.SetDay(PlayerPrefs.GetInt(KEY_QUEST_OF_DAY, 1));
        QuestControler[] aQuestControllers = Quests.GetQuestControllers();
        int aQuestOnMapCount = PlayerPrefs.GetInt(KEY_QUEST_ONMAP_COUNT, 0);

        // A stored quest count of 0 marks a player with no save data, so day 1's quests are
        // generated and the loop below does not run.
        if(aQuestOnMapCount == 0)
        {
            // セーブデータのないプレイヤーの場合
            Quests.GenerateDayQuests(1);
        }
        for (int cntQuest = 0; cntQuest < aQuestOnMapCount; ++cntQuest)
        {
            string aComQuest = string.Format(KEY_QUEST_INFO_PREFIX, cntQuest);
            // モンスターID
            int aQuestID = PlayerPrefs.GetInt(aComQuest + KEYPART_QUEST_ID, 0);
            // 発生日
            int aGenerateDate = PlayerPrefs.GetInt(aComQuest + KEYPART_QUEST_GENERATED_DAY, 1);
            // 最初に決めた難易度に掛かっているランダム倍率
            float aRandomDifficult = PlayerPrefs.GetFloat(aComQuest + KEYPART_QUEST_RANDOM_DIFFICULT, 1.0f);
            // 生成（上記3点をセットする。）
            aQuestControllers[cntQuest] = new QuestControler();
            // Each saved quest replaces its array entry with a new controller; entries beyond the
            // saved count are not touched.
            aQuestControllers[cntQuest].Setup(aQuestID, aGenerateDate, aRandomDifficult);

            // クエストの状況(HP)
            aQuestControllers[cntQuest].SetLastHp(PlayerPrefs.GetInt(aComQuest + KEYPART_QUEST_HP, 0));
            // クエストの状況(状態)
            aQuestControllers[cntQuest].SetQuestState((QuestState)PlayerPrefs.GetInt(aComQuest + KEYPART_QUEST_STATE, 0));
            // クエストの状況(表示座標)
            aQuestControllers[cntQuest].SetDisplayPoint(PlayerPrefs.GetInt(aComQuest + KEYPART_QUEST_DISPLAYPOINT, 0));
        }
        #endregion

        #region
        // This runs after the player data is loaded, so its values override the loaded first skill
        // level and left slot.
        if(!IsTutorialFinish)
        {
            SetInitialSettings();
        }

        #endregion

        #region アクセスログ
        // At most 256 entries are read, whatever count is stored.
        int aAccessCount = Mathf.Min(PlayerPrefs.GetInt(KEY_ACCESS_COUNT, 0), AccessTimeManager.RECORD_MAX);
        AccessTime[] aAccessTimes = new AccessTime[aAccessCount];
        // アクセス情報
        for (int cntAccessTime = 0; cntAccessTime < aAccessCount; cntAccessTime++)
        {
            AccessTime aAccessTime = new AccessTime();
            string aComAccessTime = string.Format(KEY_ACCESS_PREFIX, cntAccessTime);
            aAccessTime.UserCode = PlayerPrefs.GetString(aComAccessTime + KEYPART_ACCESS_USER_CODE, null);
            string aDateText = PlayerPrefs.GetString(aComAccessTime + KEYPART_ACCESS_DATE_TIME, null);
            // GetString returns the null default when the key is missing, and a missing date then
            // falls back to the current time.
            aAccessTime.DateTime = (aDateText != null) ? (DateTime.Parse(aDateText)) : DateTime.Now;

            aAccessTimes[cntAccessTime] = aAccessTime;
        }
        // The rebuilt list replaces the access history in AccessTimeManager.
        AccessTimeManager.Initialize(aAccessTimes);
        #endregion

        #region 音関連
        // Both mute states default to unmuted.
        BGM.Mute(PlayerPrefs.GetInt(KEY_BGM_IS_MUTE, 0) == 1);  // BGMのMute状態を得る
        SoundPool.Mute(PlayerPrefs.GetInt(KEY_SE_IS_MUTE, 0) == 1); // SEのMute状態を得る
        #endregion
    }

    /// <summary>
    /// Sets the first skill to level 1 and the left skill slot to the Attack skill; Load
    /// calls this only while the tutorial is unfinished.
    /// </summary>
    private static void SetInitialSettings()
    {
        Player aPlayer = EL_Singleton<Player>.GetInstance();

        aPlayer.GetSkillLvs();
        aPlayer.mSkillLv[0] = 1;
        aPlayer.SetSkillEquipment(PlayerSkillSlot.Left, "Attack");
    }

    /// <summary>
    /// セーブしたデータの初期化
    /// </summary>
    public static void DataReset()
    {
        // すべての保存を消去
        PlayerPrefs.DeleteAll();

        // The deletion is flushed before reloading, so Load sees only defaults: false flags,
        // starting stats and day-1 quests. The tutorial key is gone too, so Save writes nothing
        // until TutorialFinish runs again.
        PlayerPrefs.Save();

        // リロード
        Load();
    }

    /// <summary>
    /// チュートリアル終了
    /// </summary>
    public static void TutorialFinish()
    {
        // Only the key is set here; it is flushed by the next Save.
        PlayerPrefs.SetInt(KEY_IS_TUTORIAL_FINISH, 1);
        IsTutorialFinish = true;
    }

    /// <summary>
    /// 友達の町に初めて行ったときの処理
    /// </summary>
    public static void FirstVisitFriendCity()
    {
        // The same pattern as TutorialFinish: the key is set and flushed by the next Save.
        PlayerPrefs.SetInt(KEY_IS_FRIENDCITY_VISITED, 1);
        IsFriendCityFirstVisit = true;
    }

    /// <summary>
    /// フェイスブック連携をしたかどうか
    /// </summary>
    public static void FacebookLinked()
    {
        // The key is set here and flushed by the next Save.
        PlayerPrefs.SetInt(KEY_IS_FACEBOOK_LINKED, 1);
        IsFacebookLinked = true;
    }
    #endregion

    #region 派生クラスオーバーライド関数

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Initialize()
    {
        // Load runs once here; the timer starts at zero, so the first autosave comes one full span
        // later.
        mAutoSaveSeconds = 0.0f;
        Load();

        // A zero or negative span leaves the component disabled, so Update never autosaves.
        enabled = AutoSaveSpan > 0.0f;
    }
    void OnApplicationQuit()
    {
        // This goes through the same tutorial and scene checks as any other Save.
        Save();
    }
    /// <summary>
    /// アプリケーションがポーズに入っ時、
    /// PlayerPrefsの保存が出来ないので、実装。
    /// </summary>
    /// <param name="iIsPause"></param>
    void OnApplicationPause(bool iIsPause)
    {
        // Pausing saves in the same way as quitting; resuming frees unused assets instead.
        if (iIsPause)
        {
            OnApplicationQuit();
        }
        else
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// フレーム更新
    /// </summary>
    void Update()
    {
        mAutoSaveSeconds += Time.deltaTime;

        // The timer is reset to zero instead of being reduced by the span, so any overshoot is
        // dropped: with a span of 60, a total of 60.02 saves and restarts from 0.
        if (mAutoSaveSeconds >= AutoSaveSpan)
        {
            Save();
            mAutoSaveSeconds = 0.0f;
        }
    }
    #endregion
}
