/*
 * Works like the other communication base but defers OnCommunicationFinish. Dismissing the dialog
 * enables this component, and the next Update clears the flag, calls OnCommunicationFinish once
 * and disables the component again.
 */
using UnityEngine;

public abstract class Menu_CommunicationBase2 : GARRILIX_Menu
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
        if (IsCommunication() == true)
        {
            return false;
        }

		// The flag is set before booting. If the boot fails, the menu of that name is found and
		// re-enabled instead, and true is still returned.
		mIsCommunication = true;
		
        if (GUIManager.BootChildMenu(this, DIALOG_NAME) == false)
        {
            GUIManager.GetMenu<GARRILIX_Menu>(DIALOG_NAME).enabled = true;
        }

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
			enabled = true;
		}
	}

	protected override void Awake()
    {
		base.Awake();

        mIsCommunication = false;
    }

    /// <summary>
    /// Unity calls this each frame while the component is enabled. Disabling it at the end makes
    /// the finish run only once per enable.
    /// </summary>
    private void Update()
    {
        mIsCommunication = false;
        OnCommunicationFinish();

        enabled = false;
    }
    
    protected abstract void OnCommunicationFinish();
}
