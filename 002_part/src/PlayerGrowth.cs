/*
 * Holds one level's growth row: stats, bonus skill points and experience, keyed by ID for
 * PlayerGrowthTable lookups.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGrowth : EL_IDMapValue< int > {
    public int  ID;
    public int  Lv;
    public int  Hp;
    public int  Sp;
    public int  Attack;
    public int  Stamina;
    public int  BonusPoint;
    public int  Exp;

    //========================================================//
    //      public method                                     //
    //========================================================//
    public int GetID() { return ID; }
}
