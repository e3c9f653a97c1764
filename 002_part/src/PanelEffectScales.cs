/*
 * Loads PanelEffectScale rows through the XML import singleton and serves them by combo count.
 * Initialize copies the list into statics and builds an ID map, so it must run before either
 * static getter is used.
 */
using UnityEngine;

public class PanelEffectScales : EL_XMLImportSingleton< PanelEffectScales > {
    public PanelEffectScale[]                           PanelEffectScaleList;
    private	static EL_IDMap< int, PanelEffectScale >	sPanelEffectScaleMap;
    
    //========================================================//
    //      public static method                              //
    //========================================================//
    private	static	PanelEffectScale[]	sPanelEffectScaleList	= null;
    public static PanelEffectScale GetPanelEffectScale( int iCombo ) {
        // Zero or negative combos have no entry.
        if( iCombo <= 0 ) { return null; }

        // Combos past the list length fall back to the entry whose ID equals the length: with 10
        // rows, combo 15 gives ID 10, so IDs are expected to run from 1 to the row count.
        if( sPanelEffectScaleList.Length < iCombo ) {
            return sPanelEffectScaleMap[ sPanelEffectScaleList.Length ];
        }
        return sPanelEffectScaleMap[ iCombo ];
    }

    public static int GetPanelEffectScaleCount() {
        return sPanelEffectScaleList.Length;
    }
    
    //========================================================//
    //      protected method                                  //
    //========================================================//
    protected override void Initialize() {
        sPanelEffectScaleList = PanelEffectScaleList;
        sPanelEffectScaleMap  = new EL_IDMap< int, PanelEffectScale >( sPanelEffectScaleList, 0 );
    }
}
