/*
 * Maps string IDs to text. Initialize copies the imported GameStringList into a static dictionary,
 * and GetString reads from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameStrings : EL_XMLImportSingleton<GameStrings> {
	[Serializable]
	public class GameString {
		public string ID;
		public string Value;
	}

	public GameStrings.GameString[] GameStringList;
	private static Dictionary< string, GameStrings.GameString > sGameStringMap = null;
	
	public static string GetString(string iID) {
		// Returns null for unknown IDs. The map is null until Initialize runs, so this must not be
		// called earlier.
		if(sGameStringMap.ContainsKey(iID) == true) { 
			return sGameStringMap[iID].Value;
		}
		return null;
	}

	protected override void Initialize() {
		sGameStringMap = new Dictionary< string, GameStrings.GameString >();
		foreach(GameStrings.GameString lGameString in GameStringList) {
			// Dictionary.Add throws on a duplicate ID, which stops the rest of the list from being
			// added.
			sGameStringMap.Add(lGameString.ID, lGameString );
		}
	}
}
