/*
 * Shows a floating joystick where a touch begins and turns the drag into a direction value of
 * length 0 to 1. BootStick activates the stick only for a touch in its Began phase and stores the
 * base point in screen-centred coordinates. Update then follows the touch, computes the value and
 * moves the knob. It fades both sprites in while the stick is active and out otherwise.
 */
using UnityEngine;

public class EL_VirtualStick : MonoBehaviour
{
  public Transform	CursorBase;
  public Transform	CursorPoint;
  public float		FadeSpeed;
  public float		MoveRadius;
  public float		StickPlay;
  
  private	Vector2	mBasePoint;
  private	Vector2	mCursorPoint;
  private	Vector2	mValue;
  private	Color	mColor;
  private	bool	mIsActive;

  public Vector2 GetValue(){ return mValue;}
  public float GetX(){ return mValue.x;}
  public float GetY(){ return mValue.y;}

  // 一番最初にタッチした座標上にスティックを表示する
  public void BootStick( int iFingerID )
  {
    // アクティブ化されていなければ
    if( mIsActive == false)
    {
      // タッチ情報を取得して
      EL_InputManager.Touch	touch;
      if( EL_InputManager.GetTouch( out touch) == false)
      {
        return;
      }
      
      // タッチし始めでなければ
      if( touch.phase != TouchPhase.Began)
      {
        return;
      }
      
      // 初期位置設定
      mIsActive = true;
      mBasePoint = touch.position;
      // This moves the origin from Unity's bottom-left pixel corner to the screen centre, matching
      // how Update measures the drag.
      mBasePoint.x -= Screen.width * 0.5f;
      mBasePoint.y -= Screen.height * 0.5f;
      mCursorPoint = mBasePoint;
      CursorBase.position = mBasePoint;
    }
  }
  
	void
	Awake()
	{
    mBasePoint = Vector2.zero;
    mCursorPoint = Vector2.zero;
    mColor.r = mColor.g = mColor.b = 0.5f;
    mColor.a = 0f;
    mIsActive = false;
  }

	void
	Update ()
	{
    EL_InputManager.Touch	touch;
    if( mIsActive == true && EL_InputManager.GetTouch( out touch) == true)
    {
      // タッチオンリー
      if( touch.phase == TouchPhase.Began)
      {
      }
      else
      {
        // タッチ終了
        if( touch.phase == TouchPhase.Ended)
        {
          // Releasing the touch zeroes the value, so Normalize below keeps it zero and the knob
          // returns to the base.
          mValue = Vector2.zero;
          mIsActive = false;
        }
        // 最初の位置以外にタッチ
        else
        {
          mValue = touch.position;
          mValue.x -= Screen.width * 0.5f;
          mValue.y -= Screen.height * 0.5f;
          mValue -= mBasePoint;
        }
        
        float	range;
        range = MoveRadius - StickPlay;
        float	moveDistance;
        // This applies a dead zone and a clamp. With MoveRadius 100 and StickPlay 10, a drag of 55
        // gives (55-10)/90 = 0.5. A drag within 10 gives 0, and a drag past 100 gives 1.
        moveDistance = Mathf.Clamp( mValue.magnitude - StickPlay, 0f, range);
        float	rate;
        rate = moveDistance / range;
        mValue.Normalize();
        mValue *= rate;
        
        mCursorPoint = mBasePoint + mValue * MoveRadius;
      }
      
      Vector3	position;
      position = Vector3.zero;
      position.x = mCursorPoint.x;
      position.y = mCursorPoint.y;
      position.z = -1f;
      
      CursorPoint.position = position;
      // Alpha rises by FadeSpeed per second up to 1 while active and falls back to 0 otherwise.
      // The colour is pushed to both sprites every frame.
      mColor.a = Mathf.Min( mColor.a + FadeSpeed * Time.deltaTime, 1f);
    }
    else
    {
      mColor.a = Mathf.Max( mColor.a - FadeSpeed * Time.deltaTime, 0f);
    }
    
    CursorBase.GetComponent<UIButton>().SetColor( mColor);
    CursorPoint.GetComponent<UIButton>().SetColor( mColor);
  }
}
