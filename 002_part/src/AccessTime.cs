/*
 * Pairs a visitor's user code with the local time of their latest recorded access, as kept by
 * AccessTimeManager.
 */
using System;
using UnityEngine;

// ----------------------------------------------------------------
/// <summary>
///		アクセス時間情報クラス。
/// </summary>
// ----------------------------------------------------------------
public class AccessTime
{

  //--------------------------------------------------------------
  /// <summary>
  ///		フィールド
  /// </summary>
  //--------------------------------------------------------------

  public string UserCode;
  public DateTime DateTime;

}
