/*
 * Loads PanelIncidence rows through the XML import singleton and serves them by day. Initialize
 * fills the statics and ID map, and must run before either static getter.
 */
using UnityEngine;

public class PanelIncidenceTable : EL_XMLImportSingleton< PanelIncidenceTable > {
    public PanelIncidence[]                         PanelIncidenceList;
    private	static EL_IDMap< int, PanelIncidence >	sPanelIncidenceMap;
    
    //========================================================//
    //      public static method                              //
    //========================================================//
	private	static	PanelIncidence[]	sPanelIncidenceList	= null;
	public static PanelIncidence GetPanelIncidence( int iDay ) {
        if( iDay <= 0 ) { return null; }

        // Days beyond the list reuse the entry with ID equal to the row count: with 30 rows, day
        // 40 gives ID 30.
        if( sPanelIncidenceList.Length < iDay ) {
            return sPanelIncidenceMap[ sPanelIncidenceList.Length ];
        }
        return sPanelIncidenceMap[ iDay ];
    }

    public static int GetPanelIncidenceCount() {
        return sPanelIncidenceList.Length;
    }
    
    //========================================================//
    //      protected method                                  //
    //========================================================//
    protected override void Initialize() {
        sPanelIncidenceList = PanelIncidenceList;
        sPanelIncidenceMap  = new EL_IDMap< int, PanelIncidence >( sPanelIncidenceList, 0 );
    }
}
