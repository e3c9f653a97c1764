/*
 * Base class for the states of the finite state machine. AddState calls Initialize once to bind
 * the ID and owner machine, and the machine then calls Enter, Update and Exit around transitions
 * and Interrupt on demand. Subclasses override the hooks they need, and GetThis reaches the
 * machine's owner object.
 */
using System;

/**
 * 有限オートマトンの状態
 */
public class EL_FSMState<T_ID, T_TYPE> where T_ID : IComparable
{
    //ステートID
    private T_ID mID;

    //有限オートマトン
    private EL_FSM<T_ID, T_TYPE> mFSM;
    

    //--------------------------------------------------
    // 公開メソッド
    //--------------------------------------------------

    /**
     * 初期化
     */
    public virtual EL_FSMState<T_ID, T_TYPE>
    Initialize(T_ID iID, EL_FSM<T_ID, T_TYPE> iFSM)
    {
        mID = iID;
        mFSM = iFSM;

        return this;
    }

    public virtual void
    Terminate()
    {
        mID = default(T_ID);
        // After Terminate the state has no machine, so GetThis must not be called.
        mFSM = null;
    }

    /**
     * Enter{}
     */
    public virtual void Enter() { }

    /**
     * Update{}
     */
    public virtual void Update() { }

    /**
     * Exit{}
     */
    public virtual void Exit() { }

    /**
     * 割り込み{}
     * @note
     * 再定義は任意
     */
    public virtual int Interrupt(int iParameter) { return 0; }

    /**
     * ステートID取得
     */
    public T_ID GetID() { return mID; }

    /**
     * 有限オートマトン取得
     */
    public EL_FSM<T_ID, T_TYPE> GetFSM() { return mFSM; }

    /**
     * インスタンス取得
     */
    public T_TYPE GetThis() { return mFSM.GetThis(); }
}
