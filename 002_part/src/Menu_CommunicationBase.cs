/*
 * Lets a derived menu run one communication dialog at a time. StartCommunication boots the
 * "Dialog_DuringCommunication" child menu and sets a busy flag. When that child is dismissed, the
 * flag clears and the derived OnCommunicationFinish runs.
 */
using UnityEngine;

public abstract class Menu_CommunicationBase : GARRILIX_Menu
{
    private const string DIALOG_NAME = "Dialog_DuringCommunication";

    private bool mIsCommunication;

    public override void Boot(GameObject iResumeObject)
    {
		base.Boot(iResumeObject);
    }

	protected bool IsCommunication()
	{
		return mIsCommunication;
	}

	/**
	 * 会話開始
	**/
    protected bool StartCommunication()
    {
        // While a dialog is running, it returns false and boots nothing. The flag is set only once
        // the child menu has booted.
        if (IsCommunication() == true)
        {
            return false;
        }

        if (GUIManager.BootChildMenu(this, DIALOG_NAME) == false)
        {
            return false;
        }

        mIsCommunication = true;
        return true;
    }

    /**
     * 会話中の演出が終わったら、最終的な処理に飛ばします。
     * OnCommunicationFinish メソッドに飛びます。
     */ 

    protected override void OnDismissFinish(GARRILIX_Menu iMenu)
	{
		base.OnDismissFinish(iMenu);

		if (iMenu.name == DIALOG_NAME)
		{
			mIsCommunication = false;
			OnCommunicationFinish();
		}
	}

	protected override void Awake()
    {
		base.Awake();

        mIsCommunication = false;
    }

    protected abstract void OnCommunicationFinish();
}
