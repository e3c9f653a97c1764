/*
 * Loads the catalogue of creature and vehicle entries and serves lookups from it. Initialize, the
 * override called through the EL_XMLImportSingleton base, copies the imported AIObjectList into
 * static storage and builds an ID map from it. The static getters therefore need it to have run
 * first. Prefabs and other assets are loaded separately by ID from a numbered Resources path.
 */
using UnityEngine;

// ----------------------------------------------------------------
/// <summary>
///		生物リソースインポートクラス
/// </summary>
// ----------------------------------------------------------------
public class AIObjects : EL_XMLImportSingleton< AIObjects >
{

  //--------------------------------------------------------------
  /// <summary>
  ///		定数
  /// </summary>
  //--------------------------------------------------------------

  // リソースパスフォーマット
  private const string AIOBJECTS_RESOURCE_FORMAT = "Objects/AIObjects/AIObject_{0:000}";


  //--------------------------------------------------------------
  /// <summary>
  ///		フィールド
  /// </summary>
  //--------------------------------------------------------------
  public AIObject[] AIObjectList;

  // 生物リスト
  private static AIObject[] sAIObjects = null;

  // 生物マップ
  private static EL_IDMap< int, AIObject > sAIObjectMap;


  //--------------------------------------------------------------
  /// <summary>
  ///		メソッド
  /// </summary>
  //--------------------------------------------------------------

  /// <summary>
  ///		生物数を取得する
  /// </summary>
  public static int GetAIObjectCount()
  {
    // Counts the entries imported into AIObjectList, whatever their IDs are.
    return sAIObjects.Length;
  }

  /// <summary>
  ///		生物リストを返す
  /// </summary>
  public static AIObject[] GetAIObjects()
  {
    return sAIObjects;
  }

  /// <summary>
  ///		生物を取得する
  /// </summary>
  public static AIObject GetAIObject( int iAIObjectID )
  {
    // An unknown ID gives null instead of a lookup exception.
    if( !sAIObjectMap.ContainsKey( iAIObjectID ) ) 
    { 
      return null; 
    }
    return sAIObjectMap[ iAIObjectID ];
  }

  /// <summary>
  ///		生物リソースを取得する
  /// </summary>
  public static T_TYPE GetAIObjectResource< T_TYPE >( int iAIObjectID ) where T_TYPE : Object
  {
    // The ID is zero-padded to three digits, so ID 7 loads Objects/AIObjects/AIObject_007. A
    // missing asset or wrong type gives null through the as cast.
    var path = string.Format( AIOBJECTS_RESOURCE_FORMAT, iAIObjectID );
    return Resources.Load( path, typeof( T_TYPE ) ) as T_TYPE;
  }

  /// <summary>
  ///		初期化処理
  /// </summary>
  protected override void Initialize()
  {
    sAIObjects = AIObjectList;
    sAIObjectMap = new EL_IDMap< int, AIObject >( sAIObjects );
  }

}
