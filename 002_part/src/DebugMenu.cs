/// <summary>
/// Debug menu that shows player stats and lets buttons change the quest day, player level, money,
/// building unlocks, workshop draft counts and tutorial mode. Boot caches the Player and draws the
/// state before the base boot. OnButtonPressed identifies each button by its name without the
/// "Button_" prefix. It applies the change through Quests, Player, Buildings, AIObjects or
/// TutorialManager, then redraws. Each toggle flag only mirrors this menu's last press and is not
/// read back from the game.
/// </summary>
public class DebugMenu : GARRILIX_Menu
{
	public SpriteTextManager TextManager;

	public UnityEngine.Transform AllUnlockOn;
	public UnityEngine.Transform AllUnlockOff;

	public UnityEngine.Transform AllDraftMaxOn;
	public UnityEngine.Transform AllDraftMaxOff;

	public UnityEngine.Transform TutorialOn;
	public UnityEngine.Transform TutorialOff;

	Player mPlayer;
	bool mIsAllUnlock;
	bool mIsDraftMax;
	bool mIsTutorialOn = true;

	int mDayCount;


	#region GARRILIX_Menu
	public override void Boot(UnityEngine.GameObject iResumeObject)
	{
		// プレイヤー情報を取得
		mPlayer = Player.GetInstance();

		// プレイヤーの状態を記録
		UpdateState();

		// 基本機能の起動
		base.Boot(iResumeObject);
	}
	#endregion

	#region public function
	/// <summary>
	/// Writes the stat labels through TextManager, then shows exactly one of each On/Off pair by
	/// scaling it to one and the other to zero.
	/// </summary>
	void UpdateState()
	{
		TextManager.SetString("Level", this.mPlayer.mLv.ToString());
		TextManager.SetString("Hp", this.mPlayer.GetMaxHp().ToString());
		TextManager.SetString("Sp", this.mPlayer.GetMaxSp().ToString());
		TextManager.SetString("Attack", this.mPlayer.GetAttack().ToString());
		TextManager.SetString("Day", Quests.GetDay().ToString());
		TextManager.SetString("Money", mPlayer.GetMoney().ToString());


		this.AllUnlockOn.localScale = this.mIsAllUnlock ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;
		this.AllUnlockOff.localScale = !this.mIsAllUnlock ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;

		this.AllDraftMaxOn.localScale = this.mIsDraftMax ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;
		this.AllDraftMaxOff.localScale = !this.mIsDraftMax ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;

		this.TutorialOn.localScale = this.mIsTutorialOn ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;
		this.TutorialOff.localScale = !this.mIsTutorialOn ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;
	}

	#region Building Hack

	void UnlockAllBuilding(bool iUnlock)
	{
		foreach (Building building in Buildings.GetBuildings())
		{
			building.SetUnlocked(iUnlock);
		}
		foreach (AIObject aiObject in AIObjects.GetAIObjects())
		{
			aiObject.SetUnlocked(iUnlock);
		}
	}

	void FullBuildingsDrafts(bool iFull)
	{
		foreach (Building building in Buildings.GetBuildings())
		{
			// Calls AddDraftCount on every building with 999 when iFull and 0 otherwise; AI
			// objects are not touched.
			building.AddDraftCount(iFull ? 999 : 0);
		}
	}

	#endregion
	#region GARRILIX_Menu
	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		// A button named Button_DayAdd yields the action DayAdd.
		string action = iButton.name.Replace("Button_", string.Empty);

		switch (action) {
		case "Back":
			this.Terminate();
			return;

		case "DayAdd":
			// The day is clamped to 1..100 and that day's quests are regenerated, e.g. day 95 with
			// DayAdd10 becomes 100 and day 3 with DaySub10 becomes 1.
			Quests.SetDay(UnityEngine.Mathf.Clamp(Quests.GetDay() + 1, 1, 100));
			Quests.GenerateDayQuests(Quests.GetDay());
			TextManager.SetString("Day", Quests.GetDay().ToString());
			break;
		case "DayAdd10":
			Quests.SetDay(UnityEngine.Mathf.Clamp(Quests.GetDay() + 10, 1, 100));
			Quests.GenerateDayQuests(Quests.GetDay());
			TextManager.SetString("Day", Quests.GetDay().ToString());
			break;
		case "DaySub":
			Quests.SetDay(UnityEngine.Mathf.Clamp(Quests.GetDay() - 1, 1, 100));
			Quests.GenerateDayQuests(Quests.GetDay());
			TextManager.SetString("Day", Quests.GetDay().ToString());
			break;
		case "DaySub10":
			Quests.SetDay(UnityEngine.Mathf.Clamp(Quests.GetDay() - 10, 1, 100));
			Quests.GenerateDayQuests(Quests.GetDay());
			TextManager.SetString("Day", Quests.GetDay().ToString());
			break;

		case "LvAdd":
			// Level steps are passed unclamped, e.g. level 5 with LvSub10 requests -5.
			this.mPlayer.__DebugLvChange(mPlayer.mLv + 1);
			break;
		case "LvAdd10":
			this.mPlayer.__DebugLvChange(mPlayer.mLv + 10);
			break;
		case "LvSub":
			this.mPlayer.__DebugLvChange(mPlayer.mLv - 1);
			break;
		case "LvSub10":
			this.mPlayer.__DebugLvChange(mPlayer.mLv - 10);
			break;

		case "MoneyOn":
			this.mPlayer.__DebugSetMoney(9999999);
			break;

		case "MoneyOff":
			this.mPlayer.__DebugSetMoney(0);
			break;

		// Pressing the button that shows On turns the flag off and applies it, and Off does the
		// reverse, so each pair works as one toggle.
		case "UnlockOn":
			this.mIsAllUnlock = false;
			this.UnlockAllBuilding(mIsAllUnlock);
			break;
		case "UnlockOff":
			this.mIsAllUnlock = true;
			this.UnlockAllBuilding(mIsAllUnlock);
			break;

		case "DraftMaxOn":
			this.mIsDraftMax = false;
			this.FullBuildingsDrafts(mIsDraftMax);
			break;
		case "DraftMaxOff":
			this.mIsDraftMax = true;
			this.FullBuildingsDrafts(mIsDraftMax);
			break;
		case "TutorialOn":
			this.mIsTutorialOn = false;
			TutorialManager.TutorialOnOffImmidiate(mIsTutorialOn);
			break;
		case "TutorialOff":
			this.mIsTutorialOn = true;
			TutorialManager.TutorialOnOffImmidiate(mIsTutorialOn);
			break;
		}

		// Runs after every action except Back, which returns right after terminating.
		this.UpdateState();
	}
	#endregion
	#endregion

}
