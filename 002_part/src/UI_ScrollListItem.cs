/*
 * Sets an item's pose from the list offset. The object's default clip is started and frozen at
 * speed 0. Each OnScroll then sets the clip time to (offset + ZeroSeconds) / 60 seconds, clamped
 * to the clip's length, and samples it. Example: an offset of 90 and ZeroSeconds of 30 give 2
 * seconds.
 */
using UnityEngine;

/** CXg */
public class UI_ScrollListItem : MonoBehaviour
{
    //--------------------------------------------------------------------------------
    //	\ MonoBehaviour o[
    //--------------------------------------------------------------------------------
    /** X0 */
    public float ZeroSeconds = 0;

    //--------------------------------------------------------------------------------
    //	o[ϐ
    //--------------------------------------------------------------------------------
    Animation mAnimation        = null; // A[V
    AnimationState mState       = null; // A[VXe[g

    //--------------------------------------------------------------------------------
    /** XV */
    public void OnScroll(Vector2 iScroll)
    {
        // ݒ
        SetupAnimation();

        // A[VĂȂȂ
        if (mState == null)
            return;

        // St[VvZŔ
        float time = Mathf.Clamp((iScroll.x + ZeroSeconds) / 60, 0, mState.length);

        // Đ^C
        if (time != mState.time)
        {
            // Đ^CΓŐݒ
            mState.time = (time);
            // Applies the pose at once, and only when the time has changed.
            mAnimation.Sample();
        }
    }

    //--------------------------------------------------------------------------------
    /** ú¡ﾟ */
    void Awake()
    {
        mAnimation = animation;
        mState     = null;
    }

    //--------------------------------------------------------------------------------
    /** ݒ */
    void SetupAnimation()
    {
        // AjCVݒ
        string clipName = mAnimation.clip.name;
        // The first OnScroll starts the clip and keeps its state. Until then the state stays null.
        if (!mAnimation.IsPlaying(clipName))
        {
            mAnimation.Play(clipName);
            mState = mAnimation[clipName];
            mState.speed = 0;
        }
    }
}
