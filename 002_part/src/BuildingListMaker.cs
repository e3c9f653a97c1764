/*
 * The realtor's list of buildings: Menu_Realtor asks for the number of items with Initialize and
 * then, one frame at a time while IsGenerating, takes the next item from CreateListItem and fills
 * it. Items are clones of ListItemResource laid out along x under this object. The list scrolls
 * sideways with OnScroll(Vector2) from the ScreenScroll on the same object.
 */
using UnityEngine;

// 建築物一覧を生成するクラス
public class BuildingListMaker : MonoBehaviour
{
	// 一覧の要素のリソース
	public Transform ListItemResource;

	// 要素の間隔（x）
	public int PositionXInterval = 150;

	// 一度に見える要素の数
	public int DisplayCount = 3;

	// スクロールの倍率
	public float SlideMagnification = 1.0f;

	private Transform mTransform;
	private float mStartX;
	private Transform[] mListItems;
	private int mListItemCount;
	private int mGenerateCount;

	void Awake()
	{
		mTransform = transform;
		mStartX = mTransform.localPosition.x;
		mListItems = new Transform[0];
	}

	// 要素数を決めて、生成を始める（前の要素は消す）
	public void Initialize(int iCount)
	{
		Terminate(true);
		mListItemCount = Mathf.Max(iCount, 0);
		mListItems = new Transform[mListItemCount];
		mGenerateCount = 0;

		Vector3 position = mTransform.localPosition;
		position.x = mStartX;
		mTransform.localPosition = position;
	}

	public bool IsGenerating()
	{
		return mGenerateCount < mListItemCount;
	}

	// 次に生成する要素の番号
	public int GetCurrentGenerateCount()
	{
		return mGenerateCount;
	}

	// Makes the next item and advances the count; null when all are made.
	public Transform CreateListItem()
	{
		if (!IsGenerating())
		{
			return null;
		}
		Transform item = (Transform)Instantiate(ListItemResource);
		item.parent = mTransform;
		item.localScale = ListItemResource.localScale;
		item.localRotation = Quaternion.identity;
		item.localPosition = new Vector3(mGenerateCount * PositionXInterval, 0, 0);
		item.name = string.Format("ListItem_{0:000}", mGenerateCount);

		mListItems[mGenerateCount] = item;
		mGenerateCount++;
		return item;
	}

	// 生成をやめる。iIsClear なら作った要素も消す
	public void Terminate(bool iIsClear)
	{
		if (iIsClear && mListItems != null)
		{
			for (int i = 0; i < mGenerateCount && i < mListItems.Length; i++)
			{
				if (mListItems[i] != null)
				{
					Destroy(mListItems[i].gameObject);
				}
			}
			mListItems = new Transform[0];
			mGenerateCount = 0;
		}
		mListItemCount = mGenerateCount;
	}

	void OnScroll(Vector2 iVelocity)
	{
		// The list moves between its start and the point where the last item is in view.
		float slide = iVelocity.x * SlideMagnification;
		float positionMin = mStartX - Mathf.Max(PositionXInterval * (mListItemCount - DisplayCount), 0);
		Vector3 position = mTransform.localPosition;
		position.x = Mathf.Clamp(position.x + slide, positionMin, mStartX);
		mTransform.localPosition = position;
	}
}
