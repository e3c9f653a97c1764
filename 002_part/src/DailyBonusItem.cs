/// <summary>
/// Serializable record of one daily reward: the item type, the streak day it matches, the item ID
/// and the amount.
/// </summary>
[System.Serializable]
public class DailyBonusItem
{
    public ITEM_TYPE ItemType;
    public int ContinuanceCount;
    public int ItemID;
    public int Count;
}
