/*
 * Builds a vertically scrolling list of message rows from MessageInner entries. Generate removes
 * any earlier rows through Trash, then clones the row prefab once per message under this object
 * and stacks the rows downward by PositionYInterval. Each row shows its title, and the Receive
 * button shows only for active messages. OnScroll moves this transform, so all rows move together
 * within clamped bounds.
 */
using UnityEngine;

public class MessageInner
{
	public int No;		// @MEMO 0以上の整数。0がデータ無効。
	public string Title;
	public bool IsActive; // @MEMO trueはまだ取得していないアイテムが残ってる。falseはもう取得しちゃった。
	public bool IsNew; // @memo 未読
}

/// <summary>
/// メッセージ一覧を生成するクラス.
/// スクロールで移動するように配置している。
/// </summary>
public class MessageListMaker : MonoBehaviour
{
	/// <summary>
	/// Message list item resource.
	/// </summary>
	public Transform MessageListItemResource;
	
	/// <summary>
	/// This trasform.
	/// </summary>
	Transform mTransform;
	
	/// <summary>
	/// All message list items.
	/// </summary>
	Transform[] mListItems;
	
	/// <summary>
	/// The list item count.
	/// </summary>
	int mListItemCount = 0;
	
	/// <summary>
	/// Position y interval.
	/// </summary>
	public int PositionYInterval = 100;

	/// <summary>
	/// Slide magnification.
	/// </summary>
	public float SlideMagnification = 0.5f;
	
	void Awake()
	{
		mTransform = transform;
	}
	
	/// <summary>
	/// Generate item with argument.
	/// </summary>
	/// <param name="iMessageList">List of messages.</param>
	public void Generate(MessageInner[] iMessageList)
	{
		// Trashing first makes a repeat Generate replace the rows rather than add to them; a null
		// list leaves the list empty.
		Trash();
		
		if(iMessageList == null) return;
		mListItemCount = iMessageList.Length;
		mListItems = new Transform[mListItemCount];
		
		for(int i = 0; i < mListItemCount; ++i)
		{
			Transform aListItem = (Transform)Instantiate(MessageListItemResource);
			aListItem.parent = mTransform;
			aListItem.localScale = MessageListItemResource.localScale;
			aListItem.localRotation = Quaternion.identity;
			// Row i sits at y = -i × PositionYInterval; with 100, the third row (i = 2) is at
			// -200. Its name is ListItem_02.
			aListItem.localPosition = new Vector3(0, -i * PositionYInterval, -10f);
			aListItem.name = string.Format("ListItem_{0:00}", i);
			
			Transform aTitle = aListItem.FindChild("Title");
			aTitle.GetComponent<SpriteText>().Text = iMessageList[i].Title;
			
			if( iMessageList[i].IsActive )
			{
				// The button label key is Communication_MessageBox_ plus the button's name, and a
				// null lookup shows as empty text.
				Transform aButtonReceive = aListItem.FindChild("Button_Receive");
				aButtonReceive.localScale = Vector3.one;
				GARRILIX_Button aButton = aButtonReceive.GetComponent<GARRILIX_Button>();
				aButton.Setup();
				
				string aLabel = GameStrings.GetString(string.Format("Communication_MessageBox_{0}",aButton.name));
				if( aLabel == null )
				{
					aLabel = string.Empty;
				}
				
				SpriteText aSpriteText = aButton.GetComponentInChildren<SpriteText>();
				if( aSpriteText != null )
				{
					aSpriteText.Text = aLabel;
				}
			}
			else
			{
				Transform aButtonReceive = aListItem.FindChild("Button_Receive");
				// Inactive rows keep the button but scale it to zero, which hides it. Active rows
				// restore scale one.
				aButtonReceive.localScale = Vector3.zero;
			}
			
			mListItems[i] = aListItem;
		}
	}
	
	public void Trash()
	{
		if(mListItems == null) return;
		// Uses the count saved by Generate, so it destroys every row that Generate created.
		for(int i = 0; i < mListItemCount; ++i)
		{
			Destroy(mListItems[i].gameObject);
		}
		mListItems = null;
		mListItemCount = 0;
	}
	
	void OnScroll(Vector2 iVelocity)
	{
		if (GUIManager.IsDialogOpen()) return;
		// Drag velocity is scaled by SlideMagnification and added to this transform's y.
		float aSlideDistance = iVelocity.y * SlideMagnification;
		Vector3 aPosition = mTransform.localPosition;
		aPosition += new Vector3(0, aSlideDistance, 0);

		// The range runs from 500 up to 500 + max(PositionYInterval × (count − 5) + 72, 0). With
		// interval 100, 8 rows give 872 and 5 rows give 572. With 4 rows the term is -28, which
		// clamps to 0, so the list cannot move.
		float aPositionMax = 500f + Mathf.Max((PositionYInterval * (mListItemCount - 5) + 72), 0);
		float aPositionMin = 500f;
		aPosition.y = Mathf.Clamp(aPosition.y, aPositionMin, aPositionMax);

		mTransform.localPosition = aPosition;
	}
}
