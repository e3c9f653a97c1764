/*
 * Holds one catalogue entry for a placeable creature or vehicle. The public fields (ID, name,
 * description, type, Reality value, unlock and build prices) are serialized data. The unlocked
 * flag and owned count are private runtime state that Unity's serializer skips, so they start at
 * false and zero and change only through their setters.
 */
using UnityEngine;

// ----------------------------------------------------------------
/// <summary>
///		生物データクラス
/// </summary>
// ----------------------------------------------------------------
[System.Serializable]
public class AIObject : EL_IDMapValue<int>
{

  //--------------------------------------------------------------
  /// <summary>
  ///		フィールド
  /// </summary>
  //--------------------------------------------------------------

  public int ID;
  public string Name;
  public string Description;
  public AIObjectType Type;
  public int Reality;
  public int UnlockPrice;
  public int BulidPrice;

  private bool mIsUnlocked;
  private int mHaveCount;


  //--------------------------------------------------------------
  /// <summary>
  ///		メソッド
  /// </summary>
  //--------------------------------------------------------------

  public int GetID()
  {
    // Supplies the key under which AIObjects stores this entry in its EL_IDMap.
    return ID;
  }

  /// <summary>
  ///		解放済みを返す
  /// </summary>
  public bool IsUnlocked()
  {
    return mIsUnlocked;
  }

  /// <summary>
  ///		解放済みを設定する
  /// </summary>
  public void SetUnlocked(bool iIs)
  {
    mIsUnlocked = iIs;
  }

  /// <summary>
  ///		所持数を返す
  /// </summary>
  public int GetHaveCount()
  {
    return mHaveCount;
  }

  /// <summary>
  ///		所持数を設定する
  /// </summary>
  public void SetHaveCount(int iCount)
  {
    mHaveCount = iCount;
  }

}
