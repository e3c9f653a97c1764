/*
 * Reduces touch input to one shared static touch per frame. Update copies Unity's touch when
 * exactly one finger is down and derives the phase itself from the previous frame, and IsTouch and
 * GetTouch let other scripts read the result. After a finger lifts, it reports one extra Ended
 * frame at the last position.
 */
using UnityEngine;

/**
 * 入力管理
 */
public class EL_InputManager : EL_Singleton<EL_InputManager>
{
    //--------------------------------------------------
    // 静的プロパティ
    //--------------------------------------------------

    //入力したか
    private static bool	sIsTouch = false;

    //前回入力したか
    private static bool	sPreviousIsTouch = false;

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
        public Vector2 deltaPosition;
    }

    //入力データ
    private static Touch sTouch;

    //前回の入力データ
    private static Touch sPreviousTouch;

    //--------------------------------------------------
    // 静的公開メソッド
    //--------------------------------------------------

    /**
     * 入力したか
     */
    public static bool IsTouch() { return sIsTouch; }

    /**
     * タッチデータの取得
     */
    public static bool GetTouch(out Touch oTouch)
    {
        oTouch = sTouch;

        return sIsTouch;
    }

    //--------------------------------------------------
    // Singletonのメソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    protected override void Initialize()
    {
        sIsTouch = false;
        sPreviousIsTouch = false;
        
        sTouch.phase = TouchPhase.Canceled;
        sTouch.position = Vector2.zero;
        sTouch.deltaPosition = Vector2.zero;

        sPreviousTouch.phase = TouchPhase.Canceled;
        sPreviousTouch.position = Vector2.zero;
        sPreviousTouch.deltaPosition = Vector2.zero;
    }

    //--------------------------------------------------
    // Unity Frameworkのメソッド
    //--------------------------------------------------
    private void Update()
    {
        //入力データを更新
        sPreviousIsTouch = sIsTouch;
        sPreviousTouch = sTouch;

        sIsTouch = false;
        sTouch.phase = TouchPhase.Canceled;
        sTouch.position = Vector2.zero;
        sTouch.deltaPosition = Vector2.zero;

        // Zero fingers, or two or more, count as no touch, so adding a second finger ends the
        // current touch.
        if (Input.touchCount == 1)
        {
            UnityEngine.Touch aTouch = Input.GetTouch(0);

            sIsTouch = true;
            sTouch.phase = aTouch.phase;
            sTouch.position = aTouch.position;
            sTouch.deltaPosition = aTouch.deltaPosition;
        }

        //タッチしている
        if (sIsTouch)
        {
            //指を置いた
            if (!sPreviousIsTouch || sPreviousTouch.phase == TouchPhase.Ended)
            {
                // The phase is recomputed rather than taken from Unity. The first touched frame,
                // or the frame after an Ended one, is Began.
                sTouch.phase = TouchPhase.Began;
            }
            //静止
            else if (sTouch.position == sPreviousTouch.position)
            {
                // An unchanged position since the last frame counts as Stationary, whatever
                // Unity's own phase says.
                sTouch.phase = TouchPhase.Stationary;
            }
            //移動
            else
            {
                sTouch.phase = TouchPhase.Moved;
            }
        }
        //指を離した
        else if (sPreviousIsTouch && sPreviousTouch.phase != TouchPhase.Ended)
        {
            // Lifting the finger produces one synthetic Ended frame with IsTouch true and zero
            // delta. Because the previous phase is then Ended, the following frame reports no
            // touch.
            sIsTouch = true;

            //最後のタッチ座標をセーブ
            sTouch.phase = TouchPhase.Ended;
            sTouch.position = sPreviousTouch.position;
            sTouch.deltaPosition = Vector2.zero;
        }
    }
}
