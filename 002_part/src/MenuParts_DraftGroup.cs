/*
 * Collapses a flat list of building draft IDs into one entry per distinct ID, each with its count
 * and building type. It can filter those entries by type. A group component lays the entries out
 * as a vertical column of list-item instances. Setup stores the entries, and both Create and
 * GetHeight read that stored array, so Setup must come first.
 */
using UnityEngine;

/// <summary>
/// 建築物ドラフトの情報。
/// </summary>
public struct DraftInformation
{
    public int		ID;
    public int		Quantity;
    public BuildingType	Type;

    private const int INDEX_ID		= 0;

    private const int INDEX_QUANTITY	= 1;

    /// <summary>
    /// Returns null for null input and an empty array for empty input. Distinct IDs keep the order
    /// in which they first appear, so {3, 5, 3} gives ID 3 with quantity 2, then ID 5 with quantity
    /// 1.
    /// </summary>
    public static DraftInformation[] DraftIDsToDrafts(int[] iDraftIDs)
    {
        if (iDraftIDs == null)
        {
            return null;
        }

        int dataCount = 0;

        int sourceCount = iDraftIDs.Length;

        // Row 0 holds IDs and row 1 holds counts, with room for the input length because every ID
        // could be distinct.
        int[,] temporaryDrafts = new int[2, sourceCount];

        for (int i = 0; i < sourceCount; i++)
        {
            bool isDraftIDExist = false;

            // This is a linear search over the entries found so far, so grouping takes quadratic
            // time in the input length.
            for (int j = 0; j < dataCount; j++)
            {
                if (iDraftIDs[i] == temporaryDrafts[INDEX_ID, j])
                {
                    temporaryDrafts[INDEX_QUANTITY, j]++;
                    isDraftIDExist = true;
                    break;
                }
            }

            if (isDraftIDExist)
            {
                continue;
            }

            temporaryDrafts[INDEX_ID, dataCount] = iDraftIDs[i];

            temporaryDrafts[INDEX_QUANTITY, dataCount] = 1;

            ++dataCount;
        }

        DraftInformation[] drafts = new DraftInformation[dataCount];

        for (int i = 0; i < dataCount; i++)
        {
            drafts[i].ID = temporaryDrafts[INDEX_ID, i];

            drafts[i].Quantity = temporaryDrafts[INDEX_QUANTITY, i];

            drafts[i].Type = Buildings.GetBuilding(drafts[i].ID).Type;
        }

        return drafts;
    }

    /// <summary>
    /// The first pass counts matches to size the result, and the second copies them in their
    /// original order. Returns null, not an empty array, when nothing matches.
    /// </summary>
    public static DraftInformation[] SubArray(
            DraftInformation[] iArray, BuildingType iType)
    {
        int count = 0;

        for (int i = 0; i < iArray.Length; i++)
        {
            if (iArray[i].Type != iType)
            {
                continue;
            }

            count++;
        }

        if (count == 0)
        {
            return null;
        }

        DraftInformation[] subArray = new DraftInformation[count];

        int subIdx = 0;

        for (int i = 0; i < iArray.Length; i++)
        {
            if (iArray[i].Type != iType)
            {
                continue;
            }

            subArray[subIdx] = iArray[i];

            subIdx++;
        }

        return subArray;
    }
}

/// <summary>
/// 特定タイプの建築物ドラフトをまとめて表示する、
/// 「防衛」「生活」「その他」いずれかのグループ。
/// </summary>
public class MenuParts_DraftGroup : MonoBehaviour
{
    private const int DRAFTLISTITEM_START		= -20;

    private const int DRAFTLISTITEM_INTERVAL		= -100;

    private const int DRAFTLISTGROUP_INTERVAL	= -100;

    //
    // Status
    //
    public Transform DraftItemResource;

    private DraftInformation[] mDrafts;

    // Cache
    private Transform mTransform;

    void Awake()
    {
        mDrafts = null;

        mTransform = transform;
    }

    public void Setup(string iGroupName, DraftInformation[] iDrafts)
    {
        mDrafts = iDrafts;
    }

    public void Create()
    {
        for (int i = 0, arraySize = mDrafts.Length; i < arraySize; i++)
        {
            Transform instance
                = Instantiate(DraftItemResource) as Transform;
            instance.name = "ListItem_" + i.ToString("D3");
            instance.parent = mTransform;
            // Items step downward from the start offset: index 0 sits at y -20, index 1 at -120
            // and index 2 at -220.
            instance.localPosition = new Vector3(0f,
                    DRAFTLISTITEM_START
                    + DRAFTLISTITEM_INTERVAL
                    * i, 0f);
            var item = instance
                .GetComponent<MenuPart_BuildingDraftListItem>();
            item.Setup(mDrafts[i].ID, mDrafts[i].Quantity);
        }
    }

    public int GetHeight()
    {
        // Three entries give -300, the same downward step that Create uses per item.
        return mDrafts.Length * DRAFTLISTITEM_INTERVAL;
    }
}
