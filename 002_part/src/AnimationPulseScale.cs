/*
 * Makes a counter pulse while it counts up. OnCountupStart sets the scale to ScaleMin and starts
 * an endless iTween ping-pong that adds ScaleMax minus ScaleMin to x and y over ScaleInterval
 * seconds. OnCountupFinish stops it and restores unit scale.
 */
using UnityEngine;

// ----------------------------------------------------------------
/// <summary>
///		カウントアップ演出用
/// </summary>
// ----------------------------------------------------------------
public class AnimationPulseScale : MonoBehaviour
{

  //--------------------------------------------------------------
  /// <summary>
  ///		Inspectorフィールド
  /// </summary>
  //--------------------------------------------------------------

  // 拡大率(最小)
  public float ScaleMin = 0.8f;

  // 拡大率(最大)
  public float ScaleMax = 1.2f;

  // 拡大率秒数
  public float ScaleInterval = 0.2f;


  //--------------------------------------------------------------
  /// <summary>
  ///		メソッド
  /// </summary>
  //--------------------------------------------------------------

  /// <summary>
  ///	パルススケール開始
  /// </summary>
  private void OnCountupStart()
  {
    //拡大率からスケールを選択あとは処理任せ
    gameObject.transform.localScale = ScaleMin * Vector3.one;
    // With the defaults, x and y swing between 0.8 and 1.2 every 0.2 seconds, while z stays at 0.8
    // because only x and y are added.
    iTween.ScaleAdd( 
      gameObject, 
      iTween.Hash( 
        "x", ScaleMax - ScaleMin, 
        "y", ScaleMax - ScaleMin, 
        "time",ScaleInterval, 
        "looptype", iTween.LoopType.pingPong
    ));
  }


  /// <summary>
  ///	パルススケール終了
  /// </summary>
  private void OnCountupFinish()
  {
    // Stops every iTween running on this object, not only the pulse, before resetting the scale.
    iTween.Stop( gameObject );
    gameObject.transform.localScale = Vector3.one;
  }

}
