/*
 * Runs a finite state machine over states keyed by ID, each created by AddState and bound to this
 * machine. ChangeState only records a request. The switch happens in the next Update, which calls
 * Exit on the old state, Enter on the new one, and then Update on whichever state is current.
 * Initialize must run before AddState, and Terminate terminates every state and clears all
 * references.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * 有限オートマトン
 */
public class EL_FSM<T_ID, T_TYPE> where T_ID : IComparable
{
    //インスタンス
    private T_TYPE mThis;

    //有限オートマトン
    private Dictionary<T_ID, EL_FSMState<T_ID, T_TYPE> > mStateMap;
    private EL_FSMState<T_ID, T_TYPE> mCurrentState;
    private EL_FSMState<T_ID, T_TYPE> mPreviousState;
    private EL_FSMState<T_ID, T_TYPE> mRequestState;


    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    public EL_FSM<T_ID, T_TYPE>
    Initialize(T_TYPE iThis)
    {
        //インスタンス
        mThis = iThis;

        //有限オートマトン
        mStateMap = new Dictionary<T_ID, EL_FSMState<T_ID, T_TYPE> >();
        mCurrentState = null;
        mPreviousState = null;
        mRequestState = null;

        return this;
    }

    /**
     * 終了
     */
    public void
    Terminate()
    {
        foreach (EL_FSMState<T_ID, T_TYPE> aState in mStateMap.Values)
        {
            aState.Terminate();
        }
        mStateMap.Clear();

        //インスタンス
        mThis = default(T_TYPE);

        //有限オートマトン
        mStateMap = null;
        mCurrentState = null;
        mPreviousState = null;
        mRequestState = null;
    }

    /**
     * 状態遷移の設定
     * @note
     * メモリアロケーションあり
     */
    public void
    AddState<T_STATE>(T_ID iStateID) where T_STATE : EL_FSMState<T_ID, T_TYPE>, new()
    {
        // Dictionary.Add throws ArgumentException if iStateID was already added.
        mStateMap.Add(iStateID, (new T_STATE()).Initialize(iStateID, this));
    }

    /**
     * 有限オートマトンの状態遷移
     */
    public void
    ChangeState(T_ID iStateID)
    {
        //同じステートには戻さない
        if ((mCurrentState != null) && (iStateID.CompareTo(mCurrentState.GetID()) == 0)) { mRequestState = mCurrentState; return; }

        // Requesting the current ID resets the request to the current state, cancelling any
        // pending change without an Exit or Enter. An ID never added by AddState makes this
        // indexer throw KeyNotFoundException.
        mRequestState = mStateMap[iStateID];
    }

    /**
     * 現在の状態取得
     */
    public T_ID
    GetCurrentState()
    {
        // With no current state, the default of T_ID is returned, which can look the same as a
        // real ID such as 0.
        return (mCurrentState != null) ? mCurrentState.GetID() : default(T_ID);
    }

    /**
     * 前回の状態取得
     */
    public T_ID
    GetPreviousState()
    {
        return (mPreviousState != null) ? mPreviousState.GetID() : default(T_ID);
    }

    /**
     * リクエスト状態取得
     */
    public T_ID
    GetRequestState()
    {
        return (mRequestState != null) ? mRequestState.GetID() : default(T_ID);
    }

    /**
     * 有限オートマトンの更新
     */
    public void
    Update()
    {
        // This is a reference comparison. Example: with A current, ChangeState(B) followed by
        // Update calls A.Exit, B.Enter and B.Update, and the previous state becomes A.
        if (mRequestState != mCurrentState)
        {
            if (mCurrentState != null)
            {
                mCurrentState.Exit();
            }

            mPreviousState = mCurrentState;
            mCurrentState = mRequestState;

            if (mCurrentState != null)
            {
                mCurrentState.Enter();
            }
        }

        if (mCurrentState != null)
        {
            mCurrentState.Update();
        }
    }

    /**
     * 割り込み
     */
    public int
    Interrupt(int iParameter)
    {
        // Without a current state the interrupt returns 0, the same value the base state returns.
        if (mCurrentState == null) return 0;

        return mCurrentState.Interrupt(iParameter);
    }

    /**
     * インスタンス取得
     */
    public T_TYPE GetThis() { return mThis; }
}
