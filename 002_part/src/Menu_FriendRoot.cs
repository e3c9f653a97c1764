/// <summary>
/// Drives the friend hub menu. On boot it checks that communication is initialized and the user is
/// registered. It then runs a chain of server requests for invites, activities and presents, and
/// loads the friend list after them. It switches between the notice, friend, popular-town,
/// Facebook, invite and information tabs. Every server reply returns through OnCommunicationFinish,
/// which first advances the friend-loading chain (friend list, Facebook user lookup, posting that
/// ID, Facebook friend IDs, matching friends, merge) and then dispatches on mTabState to finish a
/// remove, approve, request, receive or visit. mCommunicationState, mFriendLoadingState,
/// mCurrentOperation and mIsChainCommunication carry state between these callbacks. Follow-up work
/// after a message dialog is reserved by method name and invoked through SendMessage when the
/// dialog closes with an expected button.
/// </summary>
public class Menu_FriendRoot : Menu_CommunicationBase2 {

	/// <summary>
	/// Label slot for the notice tab. TabState.NOTICE is -1, so it matches no index in
	/// SetTabState's loop, and this slot is switched on by hand. It sits one past INFORMATION's
	/// index 4.
	/// </summary>
	private const int NOTICE_LABEL_INDEX = 5;

	/// <summary>
	/// Compared with the dismissed child menu's name in OnDismissFinish and passed to
	/// BootChildMenu, so it must equal the registration dialog's object name.
	/// </summary>
	private const string MENU_REGIST = "Menu_RegistDialog";

	/// <summary>
	/// Shown in both count labels while the communication layer is not initialized.
	/// </summary>
	private const string UNDEFINED_COUNTNUMBER = "--";
	private const string FRIEND_COUNT_LABEL = "FriendCountLabel";

	/// <summary>
	/// Formats the tab index to two digits, so index 3 gives "TabButtonName_03", which is the
	/// string key for that button's caption.
	/// </summary>
	private const string TAB_BUTTON_NAMEFORMAT  = "TabButtonName_{0:00}";
	/// <summary>
	/// The TAB_ constants are compared with the pressed button's object name in TabStatusChange, so
	/// each must match a tab button's name exactly.
	/// </summary>
	public const string TAB_FRIENDLIST = "FriendList";
	public const string TAB_POPULERTOWN = "PopulerTown";
	public const string TAB_FACEBOOK = "Facebook";
	public const string TAB_INVITE = "Invite";
	public const string TAB_INFORMATION = "Information";



	/// <summary>
	/// Indexed by TabState value 0 to 4, plus NOTICE_LABEL_INDEX. SetTabState activates only the
	/// entry whose index equals the new tab.
	/// </summary>
	public UnityEngine.GameObject[] Labels;  //カテゴリ名表示部分
	/// <summary>
	/// Indexed in step with TabState. BringIn captions each button and turns it off, and
	/// SetTabState turns on only the one matching the current tab.
	/// </summary>
	public UI_Switch[] TabButtons;						//カテゴリー切り替えボタン
	
	public SpriteText FriendCountLabel;
	public SpriteText CurrentFriendCount;
	public SpriteText MaxFriendCount;

	public Menu_FriendInviteSection InviteSection;
	public Menu_FriendListSection FriendListSection;
	public Menu_NoticeListSection NoticeSection;


	// 状態管理
	private bool		mIsFirstFacebookLInk = false;
	/// <summary>
	/// Dialog results that allow the reserved method to run. It is null whenever nothing is
	/// reserved.
	/// </summary>
	private int[]		mExpectDialogResults;
	/// <summary>
	/// Name of a parameterless method on this object, called through SendMessage after the next
	/// dialog closes. Only ReserveAPIRequestOnDialogFinish sets it, and OnDialogFinish clears it.
	/// </summary>
	private string		mReservedAPIRequest = null;
	private int			mFacebookState;
	/// <summary>
	/// While true, OnButtonPressed ignores every press. It is set when a request chain starts and
	/// cleared when the chain merges, fails or is ended by an error.
	/// </summary>
	private bool		mIsChainCommunication = false;
	/// <summary>
	/// Success text waiting to be shown after a remove, approve or request has reloaded and merged
	/// the list. RefreshOperationFinishMessage clears it once its dialog is closed with OK.
	/// </summary>
	private string		mOperationFinishMessage = null;
	//通信ステータス管理
	public enum CommunicationState {
		/// <summary>
		/// Set on any setup, start or reply failure. OnDismissFinish terminates the menu when it
		/// finds this state.
		/// </summary>
		ERROR				= -1,
		UNINITIALIZED	= 0,
		INITIALIZED		= 1,
		UNREGISTERED	= 2,
		REGISTERED		= 3,

		/// <summary>
		/// Values 4 to 7 form the notice chain. OnNoticeCommunicationFinish tests them with &gt;=
		/// START and &lt; RECEIVED, so their numeric order must be kept.
		/// </summary>
		NOTICE_RECEIVE_START	= 4,
		NOTICE_RECEIVE_REWARD	= 5,
		NOTICE_RECEIVE_ACTIVITY = 6,
		NOTICE_RECEIVE_PRESENT = 7,
		NOTICE_RECEIVED = 8,

		/// <summary>
		/// Held while the friend-list request sent after the notice chain is in flight. Its reply
		/// stores the lists and moves the state to REGISTERED.
		/// </summary>
		FRIEND_PRELOAD = 9,

		FACEBOOK_PRELOAD,
		FACEBOOK_LINKED
	}

	public enum TabState {
		/// <summary>
		/// NOTICE is -1 so it matches no button or label index. The other values double as indexes
		/// into TabButtons and Labels.
		/// </summary>
		NOTICE = -1,
		FRIEND,
		POPULARTOWN,
		FACEBOOK,
		INVITATION,
		INFORMATION,
		MAX
	}

	/// <summary>
	/// Steps of the friend-loading chain, driven by OnGetFriendListsCommunicationFinish and
	/// Facebook_Callback. NONE means no load owns the reply. DONE means the list is shown and
	/// operation replies can be handled.
	/// </summary>
	public enum FriendLoadState {
		NONE = 0,
		LOAD_FRIEND,
		LOAD_FACEBOOK_OWNID,
		POST_FACEBOOK_OWNID,
		LOAD_FACEBOOK_FRIEND_IDS,
		LOAD_FACEBOOK_FRIENDS,
		LIST_MERGE,
		DONE
	}
	//現在利用中のカテゴリー表示管理
	private TabState mTabState;
	//通信ステータス管理
	private CommunicationState mCommunicationState;
	//フレンドローディングステータス管理
	private FriendLoadState mFriendLoadingState;
	//現在のフレンドカテゴリーでの操作
	public enum Operation
	{
		/// <summary>
		/// Set through SetOperation or TabStatusChange before a request starts. The per-tab finish
		/// handlers read it to decide what the next reply means, and most of them reset it to NONE
		/// afterwards.
		/// </summary>
		NONE = 0,
		LOAD,//Load
		REQUEST,//Request
		REMOVE,//Remove
		APPROVE,//Approve
		RECEIVE,
		VISIT
	}
	private Operation mCurrentOperation;



	/// <summary>
	/// 親メニュー用のStart処理。
	/// 呼出制御したいのでstart無効
	/// </summary>
	protected override void Start() {
		base.Start();
		// Disabling the component stops Unity's per-frame callbacks on it; this menu then advances
		// only through BringIn and the menu and communication callbacks.
		this.enabled = false;
	}

	/// <summary>
	/// プロパティ：通信連結中であるか問い合わせ
	/// </summary>
	/// <returns></returns>
	public bool IsChainCommunication() {
		return mIsChainCommunication;
	}

	/// <summary>
	/// プロパティ：通信連結中であるかのセッター
	/// </summary>
	public void SetChainCommunication( bool iChainEnable ) {
		mIsChainCommunication = iChainEnable;
	}

	/// <summary>
	/// BringIn処理。
	/// 各種初期化は起動待ち状態が望ましい模様
	/// </summary>
	/// <param name="iResumeObject"></param>
	protected override void BringIn(UnityEngine.GameObject iResumeObject) {
		base.BringIn(iResumeObject);
		// Stops a pending notice-count request before this menu resets its state and starts its
		// own requests.
		CommunicationManager.AbortGetNoticeCount();

		// Every state field is reset here. OnButtonPressed refuses input while
		// mIsChainCommunication is set or mFriendLoadingState is between NONE and DONE, so a stale
		// value would lock the tabs.
		mTabState		= TabState.NOTICE;
		mCommunicationState = CommunicationState.UNINITIALIZED;
		mFriendLoadingState = FriendLoadState.NONE;
		mCurrentOperation = Operation.NONE;
		mIsChainCommunication = false;
		mIsFirstFacebookLInk = false;

		// Captions each tab button from its two-digit string key and leaves it switched off.
		// SetTabState below switches the right one on.
		for (int i=0; i<TabButtons.Length; ++i) {
			string tabNameID = string.Format(TAB_BUTTON_NAMEFORMAT, i);
			SpriteText buttonLabel = TabButtons[i].gameObject.GetComponentInChildren<SpriteText>();
			buttonLabel.Text = GameStrings.GetString(tabNameID);
			TabButtons[i].SetValue(false);
		}//for

		FriendCountLabel.Text = GameStrings.GetString(FRIEND_COUNT_LABEL);

		// Opens on the notice tab. This turns off every tab button and label except the one at
		// NOTICE_LABEL_INDEX.
		SetTabState(TabState.NOTICE);
		// Shows "--" counts until CommunicationManager is initialized.
		UpdateFriendCounts();
	}//BringIn（初期化）


	/// <summary>
	/// 起動終了検知時の処理。
	/// 親のIntialize後に開始される。
	/// 通信ルート
	/// </summary>
	protected override void OnBootFinish() {
		base.OnBootFinish();

		// Without an initialized communication layer no request can be made. The menu shows an
		// error and stays in ERROR, and OnDismissFinish then ends the menu when it sees that
		// state.
		if (false == CommunicationManager.IsInitialize()) {
			// エラーメッセージ設定
			mCommunicationState = CommunicationState.ERROR;
			string message = GameStrings.GetString("Communication_InitializeFailed");
			GUIManager.BootCommonDialog(this.gameObject, message, GUIManager.DIALOG_BUTTON_OK);
			return;
		}


		// An unregistered user gets a first request whose reply, in state UNREGISTERED, makes
		// OnNoticeCommunicationFinish open the registration dialog. If CheckRegist cannot prepare
		// that request, the menu closes. A registered user starts the notice chain directly.
		if (false == CommunicationManager.IsRegister() ) { 
			if ( CommunicationManager.CheckRegist() ) { 
				mCommunicationState = CommunicationState.UNREGISTERED;
				AsyncSafetyStartCommunication();
			} else {
				Terminate();
			}
		} else {
			NoticeListRequest();
		}
	}//OnBootFinish

	/// <summary>
	/// ダイアログ終了時、予約済みの処理を呼び出す
	/// </summary>
	private void OnDialogFinish(GARRILIX_Dialog iDialog) {
		// The reservation is cleared after any dialog closes, whether or not the pressed button
		// matched. A non-matching button therefore drops the follow-up instead of keeping it for
		// the next dialog.
		if (mReservedAPIRequest != null) {
			int result = iDialog.GetResult();
			bool isMatch = false;
			// For example, a reservation made with DIALOG_BUTTON_OK matches an OK result, and the
			// named method is invoked on this object through SendMessage.
			for (int i=0; i<mExpectDialogResults.Length; ++i) {
				if (result == mExpectDialogResults[i]) {
					isMatch = true;
					break;
				}
			}//if				
			if (isMatch) {
				SendMessage(mReservedAPIRequest);
			}
			mReservedAPIRequest = null;
			mExpectDialogResults = null;
		}
	}//OnDialogFinish


	/// <summary>
	/// 子メニューの終了が完了した際の処理。
	/// 通信開始タイミングの処理
	/// </summary>
	/// <param name="iMenu">終了したメニュー（ユーザー登録ダイアログ等）</param>
	protected override void OnDismissFinish(GARRILIX_Menu iMenu) {
		base.OnDismissFinish(iMenu);
		// After registration closes, a registered user jumps straight to the reward step of the
		// notice chain, skipping NOTICE_RECEIVE_START. The chain flag is set so buttons stay
		// locked until the chain ends. A user who did not register closes the friend menu.
		if (iMenu.name == MENU_REGIST) {
			if (CommunicationManager.IsRegister()) {
				// ダイアログが終了して、かつ登録完了していたら、
				// 告知受領報酬の取得処理に遷移
				mCommunicationState = CommunicationState.NOTICE_RECEIVE_REWARD;
				if ( CommunicationManager.GetInviteList() ) {
					mIsChainCommunication = true;
					AsyncSafetyStartCommunication();
				}
			} else {
				Terminate();
				return;
			}
		}

		// Any ERROR state set earlier ends the menu once a child menu has finished closing, for
		// example the error dialog.
		if (mCommunicationState == CommunicationState.ERROR) {
			Terminate();
			return;
		}
	}//OnDismissFinish

	/// <summary>
	/// 各ボタンが他との干渉をチェック処理されたのち、何らかの処理を行う際の処理。
	/// ガードを解除する場所、ボタンを押してここに到達する時は処理の進行を許可した場合、もしくは管理元の状態が変更される場合のみ
	/// </summary>
	/// <param name="iButton"></param>
	public override void OnButtonPressed(GARRILIX_ButtonAction iButton) {
		// 通信不可中はボタンイベントを無効化する
		// ダイアログは必ず操作ステートであるか調べること

		GARRILIX_Dialog dialog = GUIManager.GetMenu<GARRILIX_Dialog>("Common_Dialog");
		// Every guard returns before TabStatusChange. The per-tab finish handlers rely on
		// mTabState and mCurrentOperation staying unchanged until the pending reply arrives, so
		// input is dropped while a dialog, request, load, chain or the Facebook tutorial is
		// active.
		if (dialog != null && dialog.IsBoot()) {
			return;
		} else if (CommunicationManager.IsDuringCommunication()) {
			return;
		} else if (mTabState == TabState.POPULARTOWN) {
			return;
		} else if (IsFacebookStateLoading()) {
			return;
		} else if (mIsChainCommunication) {
			return;
		} else if (FacebookTutorialManager.IsBoot()) {
			return;
		}

		// OnStateオンになってるUISwitchであるかをチェック
		UI_Switch button = iButton.GetComponent<UI_Switch>();
		// A switch already showing its on state is the current tab. Pressing it again would
		// restart that tab's load, so the press is ignored.
		if (button != null && button.SwitchOn.active) {
			return;
		}


		// The tab switch, and any request it starts, happens before the base class handles the
		// press.
		TabStatusChange( iButton.name);
		base.OnButtonPressed(iButton);
	}//OnButtonPressed

	/// <summary>
	/// 各種通信終了イベントからのコール時の処理。
	/// シーン遷移をして操作を以降するケースがあるので基底クラスのTerminateに強制遷移しないようご注意
	/// </summary>
	protected override void OnCommunicationFinish() {
		// On error, no tab handler runs. The chain flag is cleared so that presses are accepted
		// again after the error dialog closes.
		if (CommunicationManager.GetError() != null) {
			// エラーメッセージ設定
			string message = GameStrings.GetString("Communication_CommunicationFailed");
			GUIManager.BootCommonDialog(this.gameObject, message, GUIManager.DIALOG_BUTTON_OK);
			// エラーステートへ
			mCommunicationState = CommunicationState.ERROR;
			mIsChainCommunication = false;
			return;
		}//if
		// The friend-loading chain advances first. A tab handler below therefore sees LIST_MERGE
		// on the same reply that completed the chain, and can display the merged list.
		OnGetFriendListsCommunicationFinish();	// 暗黙ステートはこちら
		// Counts are refreshed after every successful reply, since any of them may have changed
		// the stored friend list.
		UpdateFriendCounts();
		// 各ステータスのハンドリング
		switch (mTabState) {
			case TabState.NOTICE:
				OnNoticeCommunicationFinish();
				break;
			case TabState.FRIEND:
				OnFriendCommunicationFinish();
				break;
			case TabState.POPULARTOWN:
				OnPopulartownCommunicationFinish();
				break;
			case TabState.FACEBOOK:
				OnFacebookCommunicationFinish();
				break;
			case TabState.INVITATION:
				OnInvitationCommunicationFinish();
				break;
			case TabState.INFORMATION:
				OnInformationCommunicationFinish();
				break;
			default:
				break;
		}//switch
	}//OnCommunicationFinish



	/// <summary>
	/// 通信終了時　通知受取コントロール。
	/// 通知受取中の制御を行う、連結通信
	/// </summary>
	private void OnNoticeCommunicationFinish() {
		// 未登録
		if (mCommunicationState == CommunicationState.UNREGISTERED) {
			mCommunicationState = CommunicationState.UNINITIALIZED;
			// 未登録ダイアログ起動処理
			if (false == CommunicationManager.IsRegister()) {
				// ここからの遷移で各処理が始まる
				GUIManager.BootChildMenu( this, MENU_REGIST );
				// ステートを変遷
				mCommunicationState = CommunicationState.NOTICE_RECEIVE_START;
			}
		} else if (mCommunicationState >= CommunicationState.NOTICE_RECEIVE_START && mCommunicationState < CommunicationState.NOTICE_RECEIVED) {
			int result = CommunicationManager.GetResult();
			// 成功している場合のみ、次の処理へ
			if (result == (int) CommunicationResult.SUCCESS) {
				bool isChainRecive = false;
				if (mCommunicationState == CommunicationState.NOTICE_RECEIVE_START) {
					// 報酬受領へ
					mCommunicationState = CommunicationState.NOTICE_RECEIVE_REWARD;
					isChainRecive = CommunicationManager.GetInviteList();
				} else if (mCommunicationState == CommunicationState.NOTICE_RECEIVE_REWARD) {
					// アクティビティ受領へ
					mCommunicationState = CommunicationState.NOTICE_RECEIVE_ACTIVITY;
					isChainRecive = CommunicationManager.GetActivityList();
				} else if (mCommunicationState == CommunicationState.NOTICE_RECEIVE_ACTIVITY) {
					// プレゼント受領へ
					mCommunicationState = CommunicationState.NOTICE_RECEIVE_PRESENT;
					isChainRecive = CommunicationManager.GetPresentList();
				} else {
					mCommunicationState = CommunicationState.NOTICE_RECEIVED;
					isChainRecive = false;
				}//if

				if (isChainRecive) {
					AsyncSafetyStartCommunication();
				} else {
					mCommunicationState = CommunicationState.NOTICE_RECEIVED;
				}//if

			} else {
				// 次には進まず、終了として扱う
				mCommunicationState = CommunicationState.NOTICE_RECEIVED;
			}//if
		}//if

		//プレゼント受領完了（制御を抜けている場合のみ）
		if (mCommunicationState == CommunicationState.NOTICE_RECEIVED) {
			// If GetFriendList cannot prepare a request, the state goes straight to REGISTERED and
			// the preload block below is skipped.
			mCommunicationState = CommunicationState.FRIEND_PRELOAD;
			// 連結強制終了
			mIsChainCommunication = false;
			// 通知通信成功後にフレンドリストを取得
			if (CommunicationManager.GetFriendList()) {
				// The preload block below runs on the friend list's reply.
				AsyncSafetyStartCommunication();
				return;
			} else {
				mCommunicationState = CommunicationState.REGISTERED;
			}
		}//if


		// フレンド受領完了
		if (mCommunicationState == CommunicationState.FRIEND_PRELOAD) {
			mCommunicationState = CommunicationState.REGISTERED;
			FriendListSection.SaveAndSynthFriendList(CommunicationManager.GetFriends(), CommunicationManager.GetFacebookFriends());
			NoticeSection.UpdateListState(GenerateReceivedItems());
		} else if (mCommunicationState == CommunicationState.REGISTERED) {
			int result = CommunicationManager.GetResult();
			// 単発通信取得時の連鎖
			if (mCurrentOperation == Operation.RECEIVE) {
				ReceiveItem(result == (int)CommunicationResult.SUCCESS);
			} else if (mCurrentOperation == Operation.VISIT) {
				VisitOtherTown(result == (int)CommunicationResult.SUCCESS);
			}
			mCurrentOperation = Operation.NONE;
		}//if
	}//OnNoticeCommunicationFinish



	/// <summary>
	/// 通信終了時　フレンドタブのコントロール。
	/// </summary>
	private void OnFriendCommunicationFinish() {
		int result = CommunicationManager.GetResult();

		// LIST_MERGE was set by OnGetFriendListsCommunicationFinish on this same reply. The friend
		// tab shows only entries in FRIEND state from the stored merged list.
		if (mFriendLoadingState == FriendLoadState.LIST_MERGE) {
			Friend[] friends = FilteringFriendList(FriendListSection.GetStoredFriendList(), new FriendState[]{ FriendState.FRIEND });
			SetActiveFriendListSection(true);
			FriendListSection.UpdateListState(friends);
			mFriendLoadingState = FriendLoadState.DONE;
			mIsChainCommunication = false;
		} else if (mFriendLoadingState == FriendLoadState.DONE) {
			if (mCurrentOperation == Operation.REMOVE) {
				string successString = GameStrings.GetString("Communication_FriendList_RemoveSucceeded");
				string failString = GameStrings.GetString("Communication_FriendList_RemoveFailed");
				RemoveFriendFromList(result == (int)CommunicationResult.SUCCESS, successString, failString);
				mCurrentOperation = Operation.NONE;
			}
			else if (mCurrentOperation == Operation.VISIT)
			{	//フレンドリストからの街を訪問
				VisitOtherTown( result == (int)CommunicationResult.SUCCESS );
				mCurrentOperation = Operation.NONE;
			}
		}//if
	}//OnFriendCommunicationFinish



	/// <summary>
	/// 通信終了時　人気の街タブのコントロール。
	/// </summary>
	private void OnPopulartownCommunicationFinish() {
		int result = CommunicationManager.GetResult();

		// The only request this tab sends is GetPopularCity from TabStatusChange, which presets
		// VISIT. A success therefore loads the Friend scene directly.
		if(mCurrentOperation == Operation.VISIT)
		{//街を訪問
			if(result == (int)CommunicationResult.SUCCESS)
			{
				SceneManager.LoadScene("Friend");
			}
			else
			{// エラーメッセージ設定
				string message = GameStrings.GetString("Communication_CommunicationFailed");
				GUIManager.BootCommonDialog(this.gameObject, message, GUIManager.DIALOG_BUTTON_OK);
				FriendListSection.ReleaseFriendSelectState();
				// ERROR makes the menu terminate the next time a child menu finishes closing.
				mCommunicationState = CommunicationState.ERROR;
			}
		}
		mCurrentOperation = Operation.NONE;
	}//OnPopulartownCommunicationFinish

	/// <summary>
	/// 通信終了時　Facebookタブのコントロール。
	/// </summary>
	private void OnFacebookCommunicationFinish() {
		// The Facebook tab shows the stored Facebook friend list in full, without filtering by
		// state.
		if (mFriendLoadingState == FriendLoadState.LIST_MERGE) {
			SetActiveFriendListSection(true);
			FriendListSection.UpdateListState(FriendListSection.GetStoredFacebookFriendList());
			mFriendLoadingState = FriendLoadState.DONE;
		} else if (mFriendLoadingState == FriendLoadState.DONE) {
			int result = CommunicationManager.GetResult();
			// Approve, remove and request pass FRIEND, NONE and REQUESTING respectively. On
			// success UpdateFacebookFriendState reloads the whole list with the success text
			// queued. On failure it shows the failure text.
			if (mCurrentOperation == Operation.APPROVE) {
				string successString = GameStrings.GetString("Communication_FriendList_ApproveSucceeded");
				string failString = GameStrings.GetString("Communication_FriendList_ApproveFailed");
				UpdateFacebookFriendState(
					result == (int)CommunicationResult.SUCCESS,
					FriendState.FRIEND,
					successString, failString
				);
				mCurrentOperation = Operation.NONE;
			} else if (mCurrentOperation == Operation.REMOVE) {
				string successString = GameStrings.GetString("Communication_FriendList_RemoveSucceeded");
				string failString = GameStrings.GetString("Communication_FriendList_RemoveFailed");
				UpdateFacebookFriendState(
					result == (int)CommunicationResult.SUCCESS,
					FriendState.NONE,
					successString, failString
				);
				mCurrentOperation = Operation.NONE;
			} else if (mCurrentOperation == Operation.REQUEST) {
				string successString = GameStrings.GetString("Communication_FriendRequest_Succeeded");
				string failString = GameStrings.GetString("Communication_FriendRequest_Failed");
				UpdateFacebookFriendState(
					result == (int)CommunicationResult.SUCCESS,
					FriendState.REQUESTING,
					successString, failString
				);
				mCurrentOperation = Operation.NONE;
			} else if ( mCurrentOperation == Operation.VISIT ) {
				//街を訪問
				VisitOtherTown( result == (int)CommunicationResult.SUCCESS );
				mCurrentOperation = Operation.NONE;
			}//if
		}//if

	}//OnFacebookCommunicationFinish

	/// <summary>
	/// 通信終了時　招待タブのコントロール。
	/// </summary>
	private void OnInvitationCommunicationFinish() {
		// The invite tab shows only friends in PENDING or REQUESTING state.
		if (mFriendLoadingState == FriendLoadState.LIST_MERGE) {
			Friend[] allFriends = FriendListSection.GetStoredFriendList();
			Friend[] pendedFriends = FilteringFriendList(allFriends, new FriendState[]{FriendState.PENDING, FriendState.REQUESTING});

			SetActiveFriendListSection(true);
			FriendListSection.UpdateListState(pendedFriends);
			mFriendLoadingState = FriendLoadState.DONE;
		} else if (mFriendLoadingState == FriendLoadState.DONE) {
			int result = CommunicationManager.GetResult();
			if (mCurrentOperation == Operation.REMOVE) {
				string successString = GameStrings.GetString("Communication_FriendList_RemoveSucceeded");
				string failString = GameStrings.GetString("Communication_FriendList_RemoveFailed");
				RemoveFriendFromList(result == (int)CommunicationResult.SUCCESS, successString, failString);
			} else if (mCurrentOperation == Operation.APPROVE) {
				string successString = GameStrings.GetString("Communication_FriendList_ApproveSucceeded");
				string failString = GameStrings.GetString("Communication_FriendList_ApproveFailed");
				RemoveFriendFromList(result == (int)CommunicationResult.SUCCESS, successString, failString);
			} else if (mCurrentOperation == Operation.VISIT) {
				//街を訪問
				VisitOtherTown( result == (int)CommunicationResult.SUCCESS );
			}//if
		}//if
		// Reset after every reply on this tab, including the merge reply, where it was already
		// NONE from TabStatusChange.
		mCurrentOperation = Operation.NONE;
	}//OnInvitationCommunicationFinish

	/// <summary>
	/// 通信終了時　告知受取コントロール。
	/// </summary>
	private void OnInformationCommunicationFinish() {
	}//OnInformationCommunicationFinish



	/// <summary>
	/// 通信終了時　友達取得受取コントロール。
	/// 連結コントロールが行われているため注意
	/// </summary>
	private void OnGetFriendListsCommunicationFinish() {
		// スルーステートは制御はここへ来ない
		if (mFriendLoadingState == FriendLoadState.NONE) {
			// For example, notice-chain replies and popular-town replies arrive with NONE and pass
			// straight to the tab handlers.
			return;
		}

		// In chain mode (Facebook tab or an already linked account), the friend-list reply leads
		// to the native Facebook user lookup, whose answer arrives in Facebook_Callback. Otherwise
		// the lists are merged immediately.
		if (mFriendLoadingState == FriendLoadState.LOAD_FRIEND) {
			if (mIsChainCommunication) {
				// 連結モードでない場合は、最終通信までスルー（アプリのみの更新時）
				mFriendLoadingState = FriendLoadState.LOAD_FACEBOOK_OWNID;
				// Facebookの連携を取るか
				Native.Facebook_GetUser(this.gameObject);
			} else {
				mFriendLoadingState = FriendLoadState.LIST_MERGE;
			}//if
		} else if (mFriendLoadingState == FriendLoadState.POST_FACEBOOK_OWNID) {
			// Reply to posting the user's Facebook ID, started from Facebook_Callback.
			int result = CommunicationManager.GetResult();
			if (result == (int)CommunicationResult.SUCCESS
			||	result == (int)CommunicationResult.SKIP) {		// IDの登録がされていないと認知さえないので、SKIPで処理継続
				// On a first link the state returns to LOAD_FRIEND and the friend list is fetched
				// again. That reply re-enters the first branch and repeats the user lookup and
				// post. The flag is false by then, so the second pass continues to the friend-ID
				// step.
				if (mIsFirstFacebookLInk) {
					mIsFirstFacebookLInk = false;
					// 初回起動時即座に自分の友人リストを更新しなければならないケース。
					mFriendLoadingState = FriendLoadState.LOAD_FRIEND;
					if ( CommunicationManager.GetFriendList() ) {
						AsyncSafetyStartCommunication();
						return;
					}
				}//if
				mFriendLoadingState = FriendLoadState.LOAD_FACEBOOK_FRIEND_IDS;
				// IDを登録できたので、Facebook内の友達を取得する
				Native.Facebook_GetFriends(this.gameObject);
			} else {
				// FacebookErrorFlow sets DONE, and LIST_MERGE then overrides it, so the block
				// below still merges whatever lists are stored.
				FacebookErrorFlow();
				mFriendLoadingState = FriendLoadState.LIST_MERGE;
			}//if			
		} else if (mFriendLoadingState == FriendLoadState.LOAD_FACEBOOK_FRIENDS)  {
			if (CommunicationManager.GetResult() == (int)CommunicationResult.SUCCESS) {
				mFriendLoadingState = FriendLoadState.LIST_MERGE;
			} else {
				FacebookErrorFlow();
				mFriendLoadingState = FriendLoadState.LIST_MERGE;
			}

		}


		// Every load path ends here. The app and Facebook lists are merged, the chain flag is
		// cleared and the in-progress dialog is re-enabled. If an operation left a success
		// message, it is shown with RefreshOperationFinishMessage reserved for OK. The tab handler
		// that runs next displays the list and sets DONE.
		if (mFriendLoadingState == FriendLoadState.LIST_MERGE) {
			//table Friendから得られるもの
			Friend[] friends = CommunicationManager.GetFriends();
			//facebookfriendsから得られるもの
			Friend[] facebookFriends = CommunicationManager.GetFacebookFriends();		// ローカル上の友達だが、FBのハッシュIDを持っているだけ

			FriendListSection.SaveAndSynthFriendList(friends, facebookFriends);
			mIsChainCommunication = false;

			Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
			dialog.enabled = true;	// プログレスバー消す

			if (mOperationFinishMessage != null) {
				ReserveAPIRequestOnDialogFinish(
					"RefreshOperationFinishMessage",
					GUIManager.DIALOG_BUTTON_OK
				);
				GUIManager.BootCommonDialog(this.gameObject, mOperationFinishMessage, GUIManager.DIALOG_BUTTON_OK);
			}
		}//if

	}//OnGetFriendListsCommunicationFinish


	/// <summary>
	/// 遷移処理。
	///	複数イベントと連鎖するので、再開が分かるように必ずイベント名を記載しておくこと
	/// </summary>
	/// <param name="iParameter"></param>
	private void Facebook_Callback(string iParameter) {
		if (mFriendLoadingState == FriendLoadState.LOAD_FACEBOOK_OWNID) {
			// The native parameter is the event name followed by JSON. For example, "GetUser{...}"
			// has the seven-character prefix dropped before parsing.
			if (iParameter.IndexOf("GetUser") == 0) {
				EL_JSONParameters parameters = new EL_JSONParameters();
				parameters.SetParameters(iParameter.Substring("GetUser".Length));
				if (CommunicationManager.SetFacebookID(parameters.GetString("id"))) {
					// Records whether this is the first link before FacebookLinked marks the
					// account. This drives the extra friend-list pass in
					// OnGetFriendListsCommunicationFinish.
					if ( ! SaveLoadManager.IsFacebookLinked ) {
						mIsFirstFacebookLInk = true;
					}
					SaveLoadManager.FacebookLinked();
					mFriendLoadingState = FriendLoadState.POST_FACEBOOK_OWNID;
					// The reply to this request is handled under POST_FACEBOOK_OWNID in
					// OnGetFriendListsCommunicationFinish.
					AsyncSafetyStartCommunication();
				} else {
					FacebookErrorFlow();
				}//if
			} else {
				FacebookErrorFlow();
			}//if
		} else if (mFriendLoadingState == FriendLoadState.LOAD_FACEBOOK_FRIEND_IDS) {
			if (iParameter.IndexOf("GetFriends") == 0) {
				EL_JSONParameters param = new EL_JSONParameters();
				param.SetParameters(iParameter.Substring("GetFriends".Length));
				// Each entry of "data" is read as a dictionary and its "id" is collected. For
				// example, two entries give a two-element ID array for GetFacebookFriends.
				System.Collections.Generic.List<object> response = (System.Collections.Generic.List<object>)param.Get("data");
				if (response.Count > 0) {
					string[] friendIDs = new string[response.Count];
					for (int i=0; i<friendIDs.Length; ++i) {
						friendIDs[i] = (string)((System.Collections.Generic.Dictionary<string, object>)response[i])["id"];
					}//for

					// The last request of the chain runs with the chain flag cleared.
					// IsFacebookStateLoading still blocks buttons until the merge reply sets DONE.
					mIsChainCommunication = false;
					if (CommunicationManager.GetFacebookFriends(friendIDs)) {
						mFriendLoadingState = FriendLoadState.LOAD_FACEBOOK_FRIENDS;
						AsyncSafetyStartCommunication();
					} else {
						FacebookErrorFlow();
					}
				} else {
					// With no Facebook friends there is no reply to wait for, so
					// FacebookFriendNothing runs the finish path directly.
					FacebookFriendNothing();
				}
			} else {
				FacebookErrorFlow();
			}
		}
	}//Facebook_Callback

	/// <summary>
	/// Shared failure exit for the Facebook steps. It reports through the tutorial if that is
	/// running, otherwise through a dialog. It ends the load in DONE so buttons unlock, and the
	/// lists are merged only if the caller then sets LIST_MERGE.
	/// </summary>
	private void FacebookErrorFlow() {
		if (FacebookTutorialManager.IsBoot()) {
			FacebookTutorialManager.GetInstance().Communication_FriendList_Facebook_FacebookError();
		} else {
			string message = GameStrings.GetString("Communication_FriendList_Facebook_FacebookError");
			GUIManager.BootCommonDialog(this.gameObject, message, GUIManager.DIALOG_BUTTON_OK);
		}

		mIsChainCommunication = false;
		Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
		dialog.enabled = true;
		mFriendLoadingState = FriendLoadState.DONE;
	}//FacebookErrorFlow

	/// <summary>
	/// Enters LIST_MERGE and calls OnCommunicationFinish itself, as if a reply had arrived. That
	/// merges the stored lists and lets the current tab's handler show them.
	/// </summary>
	private void FacebookFriendNothing() {
		mIsChainCommunication = false;
		Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
		dialog.enabled = true;
		mFriendLoadingState = FriendLoadState.LIST_MERGE;
		OnCommunicationFinish();
	}//FacebookFriendNothing
	

	/// <summary>
	/// 招待セクションを表示させるかをコントロールする
	/// </summary>
	private void SetActiveFriendInviteSection(bool iActive) {
		// Hidden by scaling to zero rather than deactivating the object. Showing it also refreshes
		// its content.
		InviteSection.transform.localScale = (iActive) ? UnityEngine.Vector3.one : UnityEngine.Vector3.zero;
		if (iActive) {
			InviteSection.UpdateInformation();
		}
	}//SetActiveFriendInviteSection

	/// <summary>
	/// フレンドリストを表示させるかをコントロールする
	/// </summary>
	private void SetActiveFriendListSection(bool iActive) {
		// Only hiding is done here. The list reappears when a tab handler passes the filtered
		// entries to UpdateListState.
		if (false == iActive) {
			FriendListSection.UpdateListState(null);
		}
	}//SetActiveFriendListSection

	/// <summary>
	/// 通知リストを表示させるかをコントロールする
	/// </summary>
	private void SetActiveNoticeListSection(bool iActive) {
		if (false == iActive) {
			// Hiding only. The notice list reappears when the friend-list preload reply or
			// ReceiveItem passes new entries.
			NoticeSection.UpdateListState(null);
		}
	}//SetActiveNoticeListSection


	/// <summary>
	/// 押されたボタン名に応じてタブを切り替える
	/// </summary>
	public void TabStatusChange( string iPressedButtonName) {
		// All three sections are cleared first, so only the new tab's content appears once its
		// data arrives.
		SetActiveFriendInviteSection(false);
		SetActiveFriendListSection(false);
		SetActiveNoticeListSection(false);

		if ( iPressedButtonName == TAB_FRIENDLIST ) {
			SetTabState(TabState.FRIEND);
			mCurrentOperation = Operation.NONE;
			FriendsListRequest();
			return;
		} else if (iPressedButtonName == TAB_POPULERTOWN && CommunicationManager.GetPopularCity()) {
			SetTabState(TabState.POPULARTOWN);
			// VISIT is preset because a successful popular-city reply loads the Friend scene in
			// OnPopulartownCommunicationFinish.
			mCurrentOperation = Operation.VISIT;
			AsyncSafetyStartCommunication();
			// Cleared after the start, so this single request does not set the chain lock. The
			// popular-town tab itself still blocks presses in OnButtonPressed.
			mIsChainCommunication = false;
			return;
		} else if ( iPressedButtonName == TAB_FACEBOOK ) {
			SetTabState(TabState.FACEBOOK);
			mCurrentOperation = Operation.NONE;
			FriendsListRequest();
		} else if ( iPressedButtonName == TAB_INVITE ) {
			SetTabState(TabState.INVITATION);
			mCurrentOperation = Operation.NONE;
			FriendsListRequest();
			return;
		} else if ( iPressedButtonName == TAB_INFORMATION ) {
			// The information tab sends no request; it only shows the invite section.
			SetTabState(TabState.INFORMATION);
			SetActiveFriendInviteSection(true);
			return;
		} else {
			return;
		}//if
	}//TabStatusChange

	/// <summary>
	/// タブ切り替え実施
	/// </summary>
	/// <param name="iNewTabState">切り替えたいタブ</param>
	private void SetTabState(TabState iNewTabState) {
		// For example, FRIEND (0) turns on Labels[0] and TabButtons[0] and turns the rest off.
		// NOTICE (-1) turns everything off, and the notice label is turned on below.
		int newTabState = (int) iNewTabState;
		for (int i=0; i<Labels.Length; ++i) {
			if (Labels[i] !=  null) {
				Labels[i].SetActiveRecursively(newTabState == i);
			}
		}//for
		for (int i=0; i<TabButtons.Length; ++i) {
			if (TabButtons[i] != null) {
				TabButtons[i].SetValue(newTabState==i);
			}
		}//for
		// 通知タブの場合は通知用ラベルを表示
		if ( iNewTabState == TabState.NOTICE) {
			Labels[NOTICE_LABEL_INDEX].SetActiveRecursively(true);
		}//if
		// OnCommunicationFinish switches on mTabState. TabStatusChange calls this before starting
		// the tab's request, so the reply reaches the matching handler.
		mTabState = iNewTabState;
	}//SetTabState

	/// <summary>
	/// 現在のフレンドカウント数を更新する
	/// </summary>
	private void UpdateFriendCounts() {
		if (CommunicationManager.IsInitialize()) {
			Friend[] friends = CommunicationManager.GetFriends();
			// Only FRIEND entries are counted, so pending and requesting friends are excluded. For
			// example, three friends and two pending show "3" against the fixed "80".
			CurrentFriendCount.Text = FilteringFriendList(friends, new FriendState[]{FriendState.FRIEND}).Length.ToString();
			MaxFriendCount.Text = 80.ToString();
		} else {
			CurrentFriendCount.Text = UNDEFINED_COUNTNUMBER;
			MaxFriendCount.Text = UNDEFINED_COUNTNUMBER;
		}
	}//UpdateFriendCounts



	/// <summary>
	/// フレンドリストから指定のフレンドを削除する
	/// </summary>
	private void RemoveFriendFromList(bool iIsRemoveSuccess, string iSuccessMessage, string iFailedMessage) {
		// The selected friend is read before the selection is released, so its name can fill the
		// message's format slot.
		Friend selectFriend = FriendListSection.GetSelectedFriend();
		FriendListSection.ReleaseFriendSelectState();
		if (iIsRemoveSuccess) {
			// On success the list is reloaded from LOAD_FRIEND. The success text waits in
			// mOperationFinishMessage and is shown when the merge finishes.
			mFriendLoadingState = FriendLoadState.NONE;
			mOperationFinishMessage = string.Format(iSuccessMessage, selectFriend.FriendName);
			FriendsListRequest();
		} else {
			// The chain ends here, as in UpdateFacebookFriendState, so the hub takes presses again.
			Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
			if (dialog != null) {
				mIsChainCommunication = false;
				dialog.enabled = true;
			}//if
			string messageString = string.Format(iFailedMessage, selectFriend.FriendName);
			GUIManager.BootCommonDialog(this.gameObject, messageString, GUIManager.DIALOG_BUTTON_OK);
		}
	}//RemoveFriendFromList



	/// <summary>
	/// Facebookフレンドの状態変更結果を反映する
	/// </summary>
	private void UpdateFacebookFriendState(bool iIsStateChangeSuccess, FriendState aNextState, string iSuccessMessage, string iFailedMessage) {
		// Same flow as RemoveFriendFromList, except the failure dialog is booted only when the
		// in-progress dialog is found.
		Friend selectFriend = FriendListSection.GetSelectedFriend();
		FriendListSection.ReleaseFriendSelectState();
		if (iIsStateChangeSuccess) {
			mFriendLoadingState = FriendLoadState.NONE;
			mOperationFinishMessage = string.Format(iSuccessMessage, selectFriend.FriendName);
			FriendsListRequest();
		} else {
			Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
			if (dialog != null) {
				mIsChainCommunication = false;
				dialog.enabled = true;
				string messageString = string.Format(iFailedMessage, selectFriend.FriendName);
				GUIManager.BootCommonDialog(this.gameObject, messageString, GUIManager.DIALOG_BUTTON_OK);
			}//if
		}//if
	}//UpdateFacebookFriendState


	/// <summary>
	/// フレンドリストから街訪問開始時のシーン遷移
	/// </summary>
	private void VisitOtherTown(bool iIsLoadingSuccess) {
		// On failure the selection is released so the list can be used again. The tab state and
		// chain flag are left as they were.
		if ( iIsLoadingSuccess ) {
			SceneManager.LoadScene("Friend");
		} else {	// エラーメッセージ設定
			GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_CommunicationFailed"), GUIManager.DIALOG_BUTTON_OK);
			FriendListSection.ReleaseFriendSelectState();
		}
	}//VisitOtherTown






	/// <summary>
	/// 通知リストの項目を生成する
	/// </summary>
	private ReceivedItem[] GenerateReceivedItems() {
		// Null lists become empty arrays so the combined length and the loops below work. For
		// example, two invites, null activities and one present give a three-slot array.
		Invite[] invites = CommunicationManager.GetInvites();
		if (invites == null) {
			invites = new Invite[0];
		}

		Activity[] activities = CommunicationManager.GetActivities();
		if (activities == null) {
			activities = new Activity[0];
		}
		Present[] presents = CommunicationManager.GetPresents();
		if (presents == null) {
			presents = new Present[0];
		}

		int length = 0;
		length = invites.Length + activities.Length + presents.Length;
		int index = 0;
		ReceivedItem[] notices = new ReceivedItem[length];

		// Each entry is converted together with the Facebook ID of the friend whose user code
		// matches, or an empty string when none matches.
		foreach(Invite i in invites) {
			notices[index] = ReceivedItem.Translate(i, SerachFacebookIDByUserCode(i.UserCode));
			++index;
		}
		foreach(Activity a in activities) {
			notices[index] = ReceivedItem.Translate(a, SerachFacebookIDByUserCode(a.UserCode));
			++index;
		}
		foreach(Present p in presents) {
			notices[index] = ReceivedItem.Translate(p, SerachFacebookIDByUserCode(p.UserCode));
			++index;
		}
		// Array.Sort without a comparer uses ReceivedItem's own IComparable ordering.
		System.Array.Sort(notices);


		// The stored notice count is the total across invites, activities and presents.
		CommunicationManager.SetNoticeCount(length);
		return notices;
	}


	/// <summary>
	/// 単発通信の連鎖処理として、報奨受け取り操作
	/// Receiveボタンを押して連結通信が始まる場合のフラッシュ
	/// </summary>
	private void ReceiveItem( bool iIsReceiveSucess ) {
		ReceivedItem receivedItem = NoticeSection.GetSelectedNotice();

		// 単発連鎖時　完了メッセージ再描画
		if ( iIsReceiveSucess ) {

			string rewardedMessage = string.Empty;
			// 各アイテムのリセット
			switch(receivedItem.Type) {
				case ReceivedItemType.ACTIVITY:
					CommunicationManager.PayAccessReward(receivedItem.Quantity);
					int reward = CommunicationManager.GetAccessReward(receivedItem.Quantity);
					rewardedMessage = string.Format(GameStrings.GetString("Menu_NoticeSectionActivityReward"), reward);
					break;
				case ReceivedItemType.INVITE:
					CommunicationManager.PayInviteReward();
					rewardedMessage = string.Format(GameStrings.GetString("RewardCoinFormat"), CommunicationManager.GetInviteReward());
					break;
				case ReceivedItemType.PRESENT:
					Buildings.GetBuilding(receivedItem.ItemID).AddDraftCount(1);
					rewardedMessage = string.Format(GameStrings.GetString("PresentType_BuildingDraft"), Buildings.GetBuilding(receivedItem.ItemID).Name);
					break;
				default:
					break;
			}
			string messageString = string.Format(GameStrings.GetString("Menu_NoticeSection_ReceiveDone"), receivedItem.FriendName, rewardedMessage);


			// ダイアログ終了処理で通信再スタート
			ReserveAPIRequestOnDialogFinish(
				"NoticeListRequest",
				GUIManager.DIALOG_BUTTON_OK
			);
			// こちらの結果に対するレビバックを要求しないことで連鎖制御を行わない
			GUIManager.BootCommonDialog(this.gameObject, messageString, GUIManager.DIALOG_BUTTON_OK);



			// Removes the received entry from the displayed list right away by copying every other
			// entry into an array one shorter. For example, four stored notices with the second
			// selected leave three.
			ReceivedItem currentSelect = NoticeSection.GetSelectedNotice();
			ReceivedItem[] receivedItems = NoticeSection.GetStoredNoticeList();
			ReceivedItem[] updateItems = new ReceivedItem[receivedItems.Length-1];
			{
				int index = 0;
				for(int i=0; i<receivedItems.Length; ++i) {
					if (false == receivedItems[i].Equals(currentSelect)) {
						updateItems[index] = receivedItems[i];
						++index;
					}
				}
			}
			NoticeSection.UpdateListState(updateItems);

		} else {	// エラーメッセージ設定
			GUIManager.BootCommonDialog(this.gameObject, GameStrings.GetString("Communication_CommunicationFailed"), GUIManager.DIALOG_BUTTON_OK);
			NoticeSection.ReleaseNoticeSelectState();
		} //if
		
		// ビューの解放
		NoticeSection.ReleaseNoticeSelectState();
	}//ReceiveItem



	/// <summary>
	/// 通信開始を呼び出す（エラー通知付き）
	/// </summary>
	private void AsyncSafetyStartCommunication() {
		// Wraps the base StartCommunication. If the start fails, it shows the generic error and
		// sets ERROR, which closes the menu when a child menu finishes closing.
		if (false == StartCommunication()) {
			string message = GameStrings.GetString("Communication_CommunicationFailed");
			GUIManager.BootCommonDialog(this.gameObject, message, GUIManager.DIALOG_BUTTON_OK);
			mCommunicationState = CommunicationState.ERROR;
		}
	}//AsyncSafetyStartCommunication


	/// <summary>
	/// フレンド情報更新を行う際に外側から呼び出す
	/// </summary>
	private bool FriendsListRequest() {
		//初期状態へ遷移させて永続処理を開始させる			
		mFriendLoadingState = FriendLoadState.LOAD_FRIEND;
		// The loading state is set before the request so that the reply is owned by the
		// friend-loading chain. The return value tells whether GetFriendList could prepare the
		// request; no communication starts otherwise.
		bool result = CommunicationManager.GetFriendList();
		if (result) {
			// タブがFacebookだった場合、もしくはFacebookが連携済みの場合、連結モードで強制最終通信
			mIsChainCommunication = (TabState.FACEBOOK == mTabState) || SaveLoadManager.IsFacebookLinked;
			AsyncSafetyStartCommunication();
		}
		return result;
	}//FriendsListRequest

	/// <summary>
	/// 通知リクエストを行う際に外側から呼び出す
	/// </summary>
	private bool NoticeListRequest() {
		// 誰かが登録処理を終えて戻ってきたとき、状態がNOTICE_RECEIVED状態のまま戻ってきているケースがある
		mCommunicationState = CommunicationState.NOTICE_RECEIVE_REWARD;
		// Starting at the reward step means the invite-list reply advances to activities, then
		// presents, then the friend list, all under the chain flag. ReceiveItem's dialog also
		// reaches this method by name through SendMessage.
		bool result = CommunicationManager.GetInviteList();
		if (result) {
			// 強制的に最終通信まで走る
			mIsChainCommunication = true;
			AsyncSafetyStartCommunication();

		}
		return result;
	}//NoticeListRequest

	/// <summary>
	/// 通信終了時にオペレーションメッセージを消す
	/// </summary>
	private void RefreshOperationFinishMessage() {
		// Invoked by name through SendMessage once the success dialog closes with OK.
		mOperationFinishMessage = null;
	}

	/// <summary>
	/// ダイアログボタンを押したあと、指定の機能を呼び出す
	/// 指定できるのは引数を取らないメソッドのみ。(SendMessage経由で呼び出すため）
	/// </summary>
	private void ReserveAPIRequestOnDialogFinish(string iRequestAPIName, params int[] iExpectDialogButtons) {
		// Only one reservation can exist at a time. A second call while one is pending is logged
		// and ignored, and the first reservation is kept.
		if (mReservedAPIRequest != null || mExpectDialogResults != null) {
			UnityEngine.Debug.LogError("ReserveAPIRequestOnDialogFinish is Double Booking" + "\nAlready Reserved : " + mReservedAPIRequest+ string.Empty);
			return;
		}//if

		mReservedAPIRequest = iRequestAPIName;
		// The params array holds the accepted buttons. For example, a single DIALOG_BUTTON_OK
		// gives a one-element array.
		mExpectDialogResults = iExpectDialogButtons;
	}//ReserveAPIRequestOnDialogFinish


	/// <summary>
	/// フレンド読み込み中であるかの確認用
	/// </summary>
	public bool IsFacebookStateLoading() {
		// Any state from LOAD_FRIEND through LIST_MERGE counts as loading, and OnButtonPressed
		// uses this to block input.
		return mFriendLoadingState != FriendLoadState.DONE && mFriendLoadingState != FriendLoadState.NONE;
	}//IsFacebookStateLoading

	/// <summary>
	/// Facebookのフレンド取得が終わったかの確認用
	/// </summary>
	public bool IsFacebookFriendLoaded() {
		return mFriendLoadingState == FriendLoadState.DONE;
	}//IsFacebookFriendLoaded



	/// <summary>
	/// フレンドリストオペレーションの設定
	/// </summary>
	public void SetOperation(Operation iOperation) {
		// Must be set before the request starts, so that the current tab's finish handler knows
		// what the reply means.
		mCurrentOperation = iOperation;
	}//SetOperation


	/// <summary>
	/// Facebookボタンを押して通信スタートをさせる場合
	/// </summary>
	public bool StartCommunicationRequest( bool iIsChainConnection ) {
		// Lets the caller decide whether the request holds the button lock. It returns
		// StartCommunication's result without the error dialog that AsyncSafetyStartCommunication
		// adds.
		mIsChainCommunication = iIsChainConnection;
		return StartCommunication();
	}//StartCommunicationRequest


	/// <summary>
	/// Searches the current friend list in order by user code, and the first match wins. A missing
	/// friend and a null Facebook ID both give an empty string.
	/// </summary>
	private string SerachFacebookIDByUserCode(string iUserCode) {
		Friend[] friends = CommunicationManager.GetFriends();

		foreach(Friend f in friends) {
			if (f.UserCode == iUserCode) {
				return f.FacebookID == null ? string.Empty : f.FacebookID;
			}
		}
		return string.Empty;
	}//SerachFacebookIDByUserCode

	/// <summary>
	/// Makes two passes over the input. The first counts matches to size the result exactly, and
	/// the second copies them in their original order. A friend matches if its state equals any
	/// wanted state, and the inner break counts it only once. For example, states FRIEND, PENDING,
	/// FRIEND filtered by FRIEND give two entries.
	/// </summary>
	public static Friend[] FilteringFriendList(Friend[] iFriends, params FriendState[] iExpectStates) {
		int length = 0;
		for (int i=0; i<iFriends.Length; ++i) {
			for (int j=0; j<iExpectStates.Length; ++j) {
				if (iFriends[i].State == iExpectStates[j]) {
					++length;
					break;
				}
			}
		}//for
		
		int index = 0;
		Friend[] expectedFriends = new Friend[length];
		for (int i=0; i<iFriends.Length; ++i) {
			for (int j=0; j<iExpectStates.Length; ++j) {
				if (iFriends[i].State == iExpectStates[j]) {
					expectedFriends[index] = iFriends[i];
					++index;
					break;
				}
			}
		}//for
		return expectedFriends;
	}//FilteringFriendList

	/// <summary>
	/// Writes one log entry with the state fields and the blocking conditions from OnButtonPressed,
	/// such as the chain flag and the loading state, for tracing why input is refused.
	/// </summary>
	public void DebugDumpMenuFriendRootStatus(string iCallerObject) {
		string buf = string.Empty;
		buf += "**************************************************\n";
		buf += "  Menu_FriendRoot # DebugDumpMenuFriendRootStatus \n";
		buf += "    CallerObject  : " + iCallerObject + "\n";
		buf += "\n";
		buf += "  @ Innner Status --------------------------------\n";
		buf += "   mFacebookState      : " + mFacebookState + "\n";
		buf += "   mIsCommunication    : " + mIsChainCommunication + "\n";
		buf += "   mTabState           : " + mTabState + "\n";
		buf += "   mCommunicationState : " + mCommunicationState + "\n";
		buf += "   mCurrentOperation   : " + mCurrentOperation + "\n";
		buf += "\n";
		buf += "  @ OnButtonPress Blocker ------------------------\n";
		buf += "   CommunicationManager.IsDuringCommunication     \n";
		buf += "                       : " + CommunicationManager.IsDuringCommunication() + "\n";
		buf += "   mTabState == TabState.POPULARTOWN              \n";
		buf += "                       : " + (mTabState == TabState.POPULARTOWN) + "\n";
		buf += "   IsFacebookStateLoading                         \n";
		buf += "                       : " + IsFacebookStateLoading() + "\n";
		buf += "   mIsChainCommunication                          \n";
		buf += "                       : " + mIsChainCommunication + "\n";
		buf += "   FacebookTutorialManager.IsBoot()               \n";
		buf += "                       : " + FacebookTutorialManager.IsBoot() + "\n";
		buf += "\n";
		buf += "  @ Other Status ---------------------------------\n";
		buf += "   Menu_FriendRoot.enable : " + enabled + "\n"; 
		Dialog_DuringCommunication dialog = GUIManager.GetMenu<Dialog_DuringCommunication>("Dialog_DuringCommunication");
		// Reads the in-progress dialog's enabled flag, which the chain-ending paths set back to
		// true.
		buf += "   Dialog_DuringCommunication.enable : " + dialog.enabled + "\n"; 
		buf += "   Dialog_DuringCommunication.mIsOpend : " + dialog.mIsOpened + "\n"; 
		buf += "\n";
		buf += "**************************************************\n";
		UnityEngine.Debug.Log(buf);

	}//DebugDumpMenuFriendRootStatus

}//class
