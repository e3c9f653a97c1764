/// <summary>
/// 通信ダイアログ
/// </summary>
public class Dialog_DuringCommunication : GARRILIX_Menu
{
	/// <summary>
	/// Modal dialog shown while communication runs. The static Boot preloads it, places it in front
	/// and boots it as a child of a parent menu; it refuses if the menu cannot load or is already
	/// booted. mIsOpened turns true only after the boot finishes. Update then waits for
	/// CommunicationManager to report no communication before closing or handing control back to
	/// the resume menu.
	/// </summary>
	public const string NAME = "Dialog_DuringCommunication";

	static readonly UnityEngine.Vector3 POSITION = new UnityEngine.Vector3(0.0f, 0.0f, -500.0f);

	public SpriteText Message;

	public bool mIsOpened;

	public static bool Boot(GARRILIX_Menu iParent)
	{
		GARRILIX_Menu menu = GUIManager.PreLoadMenu<GARRILIX_Menu>(NAME);

		if (menu == null) return false;
		if (menu.IsBoot()) return false;

		menu.transform.localPosition = POSITION;
		iParent.BootChild(menu);

		return true;
	}

	public override void Boot(UnityEngine.GameObject iResumeObject)
	{
		this.Message.Text = GameStrings.GetString("Communication_DuringCommunicationMessage");

		base.Boot(iResumeObject);
	}

	public override void Terminate()
	{
		mIsOpened = false;

		base.Terminate();
	}

	protected override void OnBootFinish()
	{
		base.OnBootFinish();

		this.mIsOpened = true;
	}

	protected override void Awake()
	{
		base.Awake();
		this.mIsOpened = false;
	}


	void Update()
	{
		if (this.mIsOpened && !CommunicationManager.IsDuringCommunication())
		{
			Menu_FriendRoot menu = this.GetResumeObject().GetComponent<Menu_FriendRoot>();
			if (menu != null)
			{
				if (menu.IsChainCommunication())
				{
					// If the friend menu chains another request, the dialog stays booted but stops
					// updating and re-enables that menu instead of closing.
					this.enabled = false;
					menu.enabled = true;
				}
				else
				{
					this.Terminate();
				}

				return;
			}

			Menu_FriendList_Present presentMenu = this.GetResumeObject().GetComponent<Menu_FriendList_Present>();
			if (presentMenu != null)
			{
				if (presentMenu.IsChainCommunication())
				{
					this.enabled = false;
					presentMenu.enabled = true;
				}
				else
				{
					this.Terminate();
				}

				return;
			}

			this.Terminate();
		}
	}
}
