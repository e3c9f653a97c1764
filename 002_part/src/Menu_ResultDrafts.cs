/*
 * Lists the drafts gained in a quest, one group per building type, and stacks the groups
 * vertically inside ScrollLocator. It places the exit button after them and lets the list scroll
 * when it is long enough. Button_Next advances the day and loads the Quest scene once.
 */
using System;

using UnityEngine;

/// <summary>
///  クエスト終了後の処理を司るクラス
/// </summary>
public class Menu_ResultDrafts : GARRILIX_Menu
{
    // 表示設定用定数
    private const int DRAFT_GROUP_X     =     0;
    private const int DRAFT_GROUP_Z     =   -30;
    private const int EXIT_BUTTON_PADDING = -20;

    // スクロール移動を起こすサイズ調整定数
    private const int SCROLL_ENABLE_LENGTH = 440;

    // 外部から指定を行うメンバ
    public float            SlideMagnification;
    public Transform        ExitButton;
    public Transform        ScrollLocator;
    public Transform        BuildingDraftGroupResource;
    public SpriteText       TitleLable;

    // 内部保持用定数
    private int             mListLength;
    private bool            mIsChangeScene;

    protected override void BringIn(GameObject iResumeObject)
    {
        base.BringIn(iResumeObject);

        // テキストの生成
        TitleLable.Text = GameStrings.GetString("MenuResultDraft_Title");
    }
    public void Setup(DraftInformation[] iDrafts)
    {
        mListLength = 0;
        // Types 0 to 3 are cast to BuildingType; a type with no drafts gives null and gets no
        // group.
        for (int i = 0; i <= 3; i++)
        {
            DraftInformation[] info = (DraftInformation.SubArray(iDrafts, (BuildingType)i));
            if (info != null)
            {
                // Instantiateが必要
                Transform instance = (Transform)UnityEngine.Object.Instantiate(BuildingDraftGroupResource);
                MenuParts_DraftGroup draftGroup = instance.gameObject.GetComponent<MenuParts_DraftGroup>();
                // The localized title key is the prefix plus the enum name of the type.
                string key = "Name_Building" + (BuildingType)i;
                draftGroup.Setup(GameStrings.GetString(key), info);
                draftGroup.Create();
                Vector3 offset = new Vector3(DRAFT_GROUP_X, mListLength, DRAFT_GROUP_Z);
                instance.parent = ScrollLocator;
                instance.localPosition = offset;
                // Each group sits at the running total of earlier heights, and the final total is
                // kept in mListLength.
                mListLength += draftGroup.GetHeight();
            }
        }

        // 退出ボタンの位置が、取得リスト後に記述されなければならない修正
        Vector3 exitButtonPosition = ExitButton.localPosition;
        // The exit button sits 20 units past the end of the list.
        exitButtonPosition.y = mListLength + EXIT_BUTTON_PADDING;
        ExitButton.localPosition = exitButtonPosition;
        mIsChangeScene = false;
    }
    public override void OnButtonPressed(GARRILIX_ButtonAction iButton)
    {
        // Presses are ignored once the scene load has started.
        if (mIsChangeScene == true) { return; }
        string name = iButton.name;
        if (name == "Button_Next")
        {
            Quests.UpdateDayCountByQuestStatus();
            mIsChangeScene = true;
            SceneManager.LoadScene("Quest");
        }
    }
    private void OnScroll(Vector2 iVelocity)
    {
        // Scrolling needs -mListLength of at least 440, e.g. a list length of -600 scrolls and
        // -300 does not.
        if (-mListLength < SCROLL_ENABLE_LENGTH)
        {
            return;
        }
        float deltaY = iVelocity.y * SlideMagnification;
        Vector3 thePosition = ScrollLocator.localPosition;
        // With mListLength at -600 the upper bound is -230 - (-600 + 440 - 80) = 10, so the
        // locator's y stays within -230 to 10.
        thePosition.y = Mathf.Clamp(thePosition.y + deltaY, -230, -230 - (mListLength + SCROLL_ENABLE_LENGTH - 80));
        ScrollLocator.localPosition = thePosition;
    }
}
