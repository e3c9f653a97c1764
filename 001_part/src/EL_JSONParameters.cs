/*
 * Wraps a string-keyed dictionary parsed from a JSON object with MiniJSON and reads values from it
 * by name with typed casts.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * JSONパラメータ
 */
public class EL_JSONParameters
{
    private Dictionary<string, object> mParameters;


    public EL_JSONParameters()
    {
        //パラメータを作成
        mParameters = new Dictionary<string, object>();
    }

    /**
     * JSONパラメータを設定
     */
    public void SetParameters(string iJSONParameters)
    {
        // Replaces the previous parameters. JSON whose top level is not an object makes this cast
        // throw.
        mParameters = (Dictionary<string, object>)MiniJSON.Json.Deserialize(iJSONParameters);
    }

    /**
     * 要素が存在するかチェック
     */
    public bool Is(string iName)
    {
        return mParameters.ContainsKey(iName);
    }

    /**
     * オブジェクト取得
     */
    public object Get(string iName)
    {
        // A missing name throws KeyNotFoundException, so check with Is first.
        return mParameters[iName];
    }
    
    /**
     * 整数取得
     * @note
     * インスペクタ設定では 0xABCD ... 10進数で入力
     */
    public int GetInt(string iName)
    {
        // Unboxing needs the stored object to be exactly a long, so the value goes through long
        // before narrowing to int.
        return (int)((long)Get(iName));
    }

    /**
     * 長整数取得
     */
    public long GetLong(string iName)
    {
        return (long)Get(iName);
    }

    /**
     * Bool取得
     */
    public bool GetBool(string iName)
    {
        return (bool)Get(iName);
    }

    /**
     * 文字列取得
     */
    public string GetString(string iName)
    {
        return (string)Get(iName);
    }
}
