/*
 * Keeps up to RECORD_MAX recent visitors in two static collections that must stay in step: a list
 * ordered newest first, and a map from user code to the same AccessTime objects. RecordAccessTime
 * finds or makes a record, stamps it with the current local time and moves it to the front.
 * Initialize replaces both collections with saved records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// ----------------------------------------------------------------
/// <summary>
///		アクセス時間管理クラス。
/// </summary>
// ----------------------------------------------------------------
public class AccessTimeManager
{

  //--------------------------------------------------------------
  /// <summary>
  ///		定数
  /// </summary>
  //--------------------------------------------------------------

  public const int RECORD_MAX = 256;


  //--------------------------------------------------------------
  /// <summary>
  ///		静的フィールド
  /// </summary>
  //--------------------------------------------------------------

  // 情報リスト
  private static List< AccessTime > sList = new List< AccessTime >();

  // ユーザーコードマップ
  private static Dictionary< string, AccessTime > sMap = new Dictionary< string, AccessTime >();


  //--------------------------------------------------------------
  /// <summary>
  ///		静的メソッド
  /// </summary>
  //--------------------------------------------------------------

  /// <summary>
  ///		登録数を返す。
  /// </summary>
  public static int GetAccessTimeCount()
  {
    return sList.Count;
  }

  /// <summary>
  ///		リストを返す。
  /// </summary>
  public static List< AccessTime > GetAccessTimes()
  {
    return sList;
  }

  /// <summary>
  ///		指定ユーザーのアクセス時刻を返す。
  /// </summary>
  public static DateTime GetAccessTime( string iUserCode )
  {
    if( sMap.ContainsKey( iUserCode ) )
    {
      return sMap[ iUserCode ].DateTime;
    }
    // DateTime.MinValue stands for a user with no record.
    return DateTime.MinValue;
  }

  /// <summary>
  ///		アクセスを記録する。
  /// </summary>
  public static void RecordAccessTime( string iUserCode )
  {
    AccessTime accessTime = null;
    if( sMap.ContainsKey( iUserCode ) )
    {
      accessTime = sMap[ iUserCode ];
    }
    else if( GetAccessTimeCount() < RECORD_MAX )
    {
      accessTime = new AccessTime();
      accessTime.UserCode = iUserCode;
      sList.Add( accessTime );
      sMap.Add( accessTime.UserCode, accessTime );
    }
    else
    {
      // When full, the last entry, the least recently recorded, is reused for the new user. Its
      // old code leaves the map before the rename so no stale key remains.
      accessTime = sList[ sList.Count - 1 ];
      sMap.Remove( accessTime.UserCode );
      accessTime.UserCode = iUserCode;
      sMap.Add( accessTime.UserCode, accessTime );
    }
    accessTime.DateTime = DateTime.Now;

    UpdateAccessTime( accessTime );
  }

  /// <summary>
  ///		アクセス情報を初期化する。
  /// </summary>
  public static void Initialize( AccessTime[] iAccessTimes )
  {
    sList.Clear();
    sMap.Clear();
    // Dictionary.Add throws if a user code appears twice in the input, and the input order becomes
    // the list order.
    foreach( AccessTime accessTime in iAccessTimes ){
      sList.Add( accessTime );
      sMap.Add( accessTime.UserCode, accessTime );
    }
  }


  private static void UpdateAccessTime( AccessTime iAccessTime )
  {
    // Removing and then inserting at index 0 keeps the list newest first; recording C in [A, B, C]
    // gives [C, A, B].
    sList.Remove( iAccessTime );
    sList.Insert( 0, iAccessTime );
  }

}
