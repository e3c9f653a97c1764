//============================================================
//	クエスト設計
//	ステータス。
//============================================================

/// <summary>
/// クエスト情報
/// </summary>
[System.Serializable]
public class Quest : EL_IDMapValue<int>
{
    /// <summary>
    /// クエストID
    /// </summary>
    public int ID;

    /// <summary>
    /// クエスト名
    /// </summary>
    public string Name;

    /// <summary>
    /// フレーバーテキスト。
    /// </summary>
    public string Description;

    /// <summary>
    /// 最大体力
    /// </summary>
    public int Hp;

    /// <summary>
    /// 攻撃力
    /// </summary>
    public int Attack;

    /// <summary>
    /// プレイヤー経験値
    /// </summary>
    public int Exp;

    /// <summary>
    /// スキル名
    /// </summary>
    public string SkillType;

    /// <summary>
    /// 攻撃インターバル。
    /// </summary>
    public int AttackInterval;

    /// <summary>
    /// スキル使用インターバル
    /// </summary>
    public int SkillInterval;

    /// <summary>
    /// 報酬金
    /// </summary>
    public int PrizeMoneyBase;

    /// <summary>
    /// ID is also the key used by the quest ID map.
    /// </summary>
    public int GetID()
    {
        return ID;
    }

}
