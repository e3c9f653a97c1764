/*
 * Holds framework-wide entry points and a fixed-step clock. Time.Initialize sets the frame rate,
 * each Time.Update call advances the elapsed time by one frame's duration and the frame counter by
 * one, and the getters read these shared static values. Time never reads the real clock, so its
 * time is always the frame count times seconds per frame.
 */
using UnityEngine;

/*********************************************************/
/*       フレームワーク                                  */
/*********************************************************/
public class EL
{
    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    public static bool Initialize()
    {
        // Initialize always reports success, so callers can rely on it returning true.
        return true;
    }

    /**
     * 終了
     */
    public static void Terminate()
    {
    }

    /**
     * 時間
     */
    public class Time
    {
        //--------------------------------------------------
        // 静的プロパティ
        //--------------------------------------------------

        //FPS
        private static int sFPS = 0;

        private static float sFloatFPS;

        //SPF
        private static float sSPF;

        //実行時間
        private static float sTime;

        //フレーム
        private static int sFrame;

        //--------------------------------------------------
        // 静的公開メソッド
        //--------------------------------------------------

        /**
         * 初期化
         */
        public static void Initialize(int iFPS)
        {
            //初期化
            sFPS = iFPS;
            sFloatFPS = sFPS;
            // Seconds per frame is the reciprocal of the rate: 60 FPS gives about 0.01667. An FPS
            // of 0 gives positive infinity under float division.
            sSPF = 1F / sFloatFPS;
            sTime = 0F;
            sFrame = 0;
        }

        /**
         * 終了
         */
        public static void Terminate()
        {
            //初期化
            sTime = 0F;
            // Terminate keeps the frame rate values, so Update can resume after Terminate without
            // another Initialize.
            sFrame = 0;
        }

        /**
         * 更新
         */
        public static void Update()
        {
            //更新
            sTime += sSPF;
            sFrame++;
        }

        /**
         * FPS取得
         */
        public static int GetFPS() { return sFPS; }
        public static float GetFloatFPS() { return sFloatFPS; }

        /**
         * SPF取得
         */
        public static float GetSPF() { return sSPF; }

        /**
         * 時間取得
         */
        public static float GetTime() { return sTime; }
        public static int GetFrame() { return sFrame; }
    }
}
