/*
 * Shows the level-up dialog: stats before and after the new level, a level-up effect, and buttons
 * that share the level on Facebook or LINE after a yes/no question. Setup must be called before
 * Boot, because Boot reads the level it stores. The posting flags mark which question or post is
 * active, so OnDialogFinish can tell the dialogs apart. The done flags stop a service from being
 * shared twice while the dialog is open.
 */
using System;
using UnityEngine;

public class Menu_LvupDialog : GARRILIX_Menu
{
	public SpriteTextManager TextManager;
	public Transform LvUpEffectResource;
	public Transform LvUpLocator;
	public GameObject FacebookIcon;
	public GameObject LineIcon;
	private bool mIsFacebookPostDone;
	private bool mIsLinePostDone;
	private bool mIsFacebookPosting;
	private bool mIsLinePosting;
	private Transform mLvUpEffect;
	private Animation mAnimation;
	private int mNewLv;

	public void Setup(int iNewLv)
	{
		this.mNewLv = iNewLv;
	}

	public override void Boot(GameObject iResumeObject)
	{
		// The previous level is mNewLv - 1, so a new level of 5 shows level 4's HP, SP and attack
		// beside level 5's.
		PlayerGrowth beforeGrowth = PlayerGrowthTable.GetGrowthInfo(this.mNewLv - 1);
		PlayerGrowth afterGrowth = PlayerGrowthTable.GetGrowthInfo(this.mNewLv);
		this.TextManager.SetString("AfterLv", this.mNewLv.ToString());
		this.TextManager.SetString("AfterHP", afterGrowth.Hp.ToString());
		this.TextManager.SetString("AfterSP", afterGrowth.Sp.ToString());
		this.TextManager.SetString("AfterAttack", afterGrowth.Attack.ToString());
		this.TextManager.SetString("BeforeLv", (this.mNewLv - 1).ToString());
		this.TextManager.SetString("BeforeHP", beforeGrowth.Hp.ToString());
		this.TextManager.SetString("BeforeSP", beforeGrowth.Sp.ToString());
		this.TextManager.SetString("BeforeAttack", beforeGrowth.Attack.ToString());
		// The texts are filled before base.Boot runs.
		base.Boot(iResumeObject);
	}

	protected override void BringIn(GameObject iResumeObject)
	{
		base.BringIn(iResumeObject);
		this.mIsLinePosting = false;
		this.mIsFacebookPosting = false;
		this.mIsLinePostDone = false;
		this.mIsFacebookPostDone = false;
		// The Facebook icon is shown only when the account is linked, and the LINE icon only after
		// the tutorial is finished.
		this.FacebookIcon.SetActiveRecursively(SaveLoadManager.IsFacebookLinked);
		this.LineIcon.SetActiveRecursively(SaveLoadManager.IsTutorialFinish);
	}

	protected override void OnBootFinish()
	{
		base.OnBootFinish();
		// The effect is created on each boot finish and placed at the locator with zero offset,
		// unit scale and no rotation.
		this.mLvUpEffect = (Transform)UnityEngine.Object.Instantiate(this.LvUpEffectResource);
		this.mLvUpEffect.parent = this.LvUpLocator;
		this.mLvUpEffect.localPosition = Vector3.zero;
		this.mLvUpEffect.localScale = Vector3.one;
		this.mLvUpEffect.localRotation = Quaternion.Euler(Vector3.zero);
	}

	public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
	{
		string buttonName = iButton.name.Replace("Button_", string.Empty);
		// A share question opens only when that service is neither mid-question nor already done.
		if (buttonName == "Facebook" && !this.mIsFacebookPosting && !this.mIsFacebookPostDone)
		{
			this.mIsFacebookPosting = true;
			string facebookQuestion = GameStrings.GetString("ShareLevelUp_Facebook");
			GUIManager.BootCommonDialog(base.gameObject, facebookQuestion, new int[]
			{
				GUIManager.DIALOG_BUTTON_YES,
				GUIManager.DIALOG_BUTTON_NO
			});
		}
		else if (buttonName == "Line" && !this.mIsLinePosting && !this.mIsLinePostDone)
		{
			this.mIsLinePosting = true;
			string lineQuestion = GameStrings.GetString("ShareLevelUp_Line");
			GUIManager.BootCommonDialog(base.gameObject, lineQuestion, new int[]
			{
				GUIManager.DIALOG_BUTTON_YES,
				GUIManager.DIALOG_BUTTON_NO
			});
		}
		else if (buttonName == "Close" && !this.mIsFacebookPosting)
		{
			// Close is ignored while a Facebook question or post is active. On the first press, if
			// the effect animation is still playing, every state jumps to its end and stops
			// instead of closing. mAnimation is cached by then, so the next press closes the
			// dialog.
			if (this.mAnimation == null)
			{
				this.mAnimation = this.mLvUpEffect.GetComponentInChildren<Animation>();
				if (this.mAnimation.isPlaying)
				{
					foreach (AnimationState animationState in this.mAnimation)
					{
						animationState.speed = 0f;
						animationState.time = animationState.length;
					}
					return;
				}
			}
			this.Terminate();
		}
	}

	private void OnDialogFinish(GARRILIX_Dialog iDialog)
	{
		// On Yes, LINE sends at once and is marked done, and its flag is cleared whatever the
		// answer.
		if (this.mIsLinePosting)
		{
			this.mIsLinePosting = false;
			if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
			{
				string messageFormat = GameStrings.GetString("ShareLevelUpMessage");
				string message = string.Format(messageFormat, this.mNewLv);
				Native.SendLine(message);
				this.mIsLinePostDone = true;
			}
		}
		if (this.mIsFacebookPosting)
		{
			// On Yes the flag stays set while the post runs. Facebook_Callback then opens an OK
			// dialog, whose OK result below marks Facebook done and clears the flag.
			if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_YES)
			{
				string messageFormat = GameStrings.GetString("ShareLevelUpMessage");
				string message = string.Format(messageFormat, this.mNewLv);
				Native.Facebook_WallPost(base.gameObject, message, string.Empty);
			}
			else
			{
				this.mIsFacebookPosting = false;
			}
		}
		if (iDialog.GetResult() == GUIManager.DIALOG_BUTTON_OK)
		{
			this.mIsFacebookPostDone = true;
			this.mIsFacebookPosting = false;
		}
	}

	private void Facebook_Callback(string iParameter)
	{
		// Shows the same completion text whatever the parameter.
		string message = GameStrings.GetString("Facebook_Invite_Complete");
		GUIManager.BootCommonDialog(base.gameObject, message, new int[]{GUIManager.DIALOG_BUTTON_OK});
	}
}
