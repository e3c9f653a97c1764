/*
 * A dictionary built from an array of values, keyed by each value's own ID. The constructor logs
 * and skips entries whose ID equals the invalid ID or repeats an earlier one, so the first entry
 * for an ID wins. Get returns the default value instead of throwing for a missing key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * IDマップ
 * @brief
 * キーがIDの辞書
 */
public class EL_IDMap<T_ID, T_VALUE> : Dictionary<T_ID, T_VALUE> where T_ID : IComparable where T_VALUE : EL_IDMapValue<T_ID>
{
    private readonly T_ID mInvalidID;

	public EL_IDMap(T_VALUE[] iArray, T_ID iInvalidID = default(T_ID))
    {
        mInvalidID = iInvalidID;

        for (int i = 0; i < iArray.Length; i++)
        {
            T_ID aID = iArray[i].GetID();

            //無効なID
            if (aID.CompareTo(mInvalidID) == 0)
            {
                Debug.LogError(string.Format("EL_IDMap<{0}> : invalid id [{1}] = {2}", typeof(T_VALUE), i, aID));
                continue;
            }

            //キーの重複
            if (ContainsKey(aID))
            {
                Debug.LogError(string.Format("EL_IDMap<{0}> : overlap id [{1}] = {2}", typeof(T_VALUE), i, aID));
                continue;
            }

            Add(aID, iArray[i]);
        }
	}

    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------
	
	/**
	 * 取得
	 */
    public T_VALUE Get(T_ID iID)
    {
        T_VALUE aValue;
        if (!TryGetValue(iID, out aValue))
        {
            // A missing ID returns default(T_VALUE) instead of throwing as the indexer would.
            aValue = default(T_VALUE);
        }

        return aValue;
    }
}
