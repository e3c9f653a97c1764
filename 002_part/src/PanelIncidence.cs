/*
 * Holds one row of per-day weights for attack, hero, heal and bonus panels, keyed by ID for lookup
 * by day.
 */
using UnityEngine;

[System.Serializable]
public class PanelIncidence : EL_IDMapValue< int > {
    public int      ID;
    public int      Day;
    public int      Attack;
    public int      Hero;
    public int      Heal;
    public int      BonusCoin;
    public int      BonusDesign;

    //========================================================//
    //      public method                                     //
    //========================================================//
    public int GetID() { return ID; }
}
