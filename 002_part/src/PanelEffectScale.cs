/*
 * Holds one row of combo-based multipliers for attack, hero, heal and bonus effects, keyed by ID
 * for lookup by combo count.
 */
using UnityEngine;

[System.Serializable]
public class PanelEffectScale : EL_IDMapValue< int > {
    public int      ID;
    public int      Combo;
    public float    Attack;
    public float    Hero;
    public float    Heal;
    public float    BonusCoin;
    public float    BonusDesign;

    //========================================================//
    //      public method                                     //
    //========================================================//
    public int GetID() { return ID; }
}
