/*
 * A singleton that reads the save data to decide whether the tutorial still has to run. While it
 * runs, the singleton turns touch input into a flag that is true only in the frame a touch is
 * released. The static queries read the shared instance and answer false when there is none.
 * Initialize clears every flag, Start sets the boot flag or disables the component, and Update
 * polls the touch each frame.
 */
using UnityEngine;

public class TutorialManagerTemplate : EL_Singleton<TutorialManagerTemplate>
{
	private enum TUTORIAL
	{
		TutorialWelcome,
	}

	//	チュートリアルのステップ番号
	private int mTutorialIndex;

	//	起動フラグ
	private bool mIsBoot;

	//	他からの入力をブロックするかどうか
	private bool mIsBlockAnotherInput;

    //	画面をタッチされた瞬間
    private bool mIsTouch;
    private bool mIsTouchBegan;

	public TutorialManagerTemplate()
	{
	}

	private bool IsTouch()
	{
		return mIsTouch;
	}

	public static bool IsTutorial()
	{
		TutorialManagerTemplate instance = EL_Singleton<TutorialManagerTemplate>.GetInstance();
		if (instance != null)
		{
			if (instance.mIsBoot)
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsTutorialBlocking()
	{
		TutorialManagerTemplate instance = EL_Singleton<TutorialManagerTemplate>.GetInstance();
		if (instance != null)
		{
			if (instance.mIsBlockAnotherInput)
			{
				return true;
			}
		}
		return false;
	}

	private void GetTouchState()
	{
		// Cleared every frame, so a tap is seen for one frame only. A release counts only after a
		// Began has been seen, so a touch that was already down when polling started gives no tap.
		mIsTouch = false;
		EL_InputManager.Touch touch = default(EL_InputManager.Touch);
		if (EL_InputManager.GetTouch(out touch))
		{
			if (mIsTouchBegan && touch.phase == TouchPhase.Ended)
			{
				//	タッチされたのを検出
				mIsTouch = true;
				mIsTouchBegan = false;
			}
			if (touch.phase == TouchPhase.Began)
			{
				//	タッチし始めたのを検知
				mIsTouchBegan = true;
			}
		}
	}

	protected override void Initialize()
	{
		mIsBoot = false;
		mIsBlockAnotherInput = false;
		mIsTouch = false;
		mIsTouchBegan = false;
	}

	private void Start()
	{
        // The tutorial runs only while the save data says it is unfinished; otherwise the
        // component disables itself and Update no longer runs.
        mIsBoot = !SaveLoadManager.IsTutorialFinish;
		if (!mIsBoot)
		{
			enabled = false;
		}
	}

	private void Update()
	{
		if (!mIsBoot)
		{
			return;
		}

		GetTouchState();
	}
}
