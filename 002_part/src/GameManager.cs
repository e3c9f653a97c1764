/*
 * Keeps the game phase and a pause flag in static fields and exposes the instance set in Awake so
 * static code can reach its components.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
	private static bool mPause = false;
	private static GameManager mGameManager = null;

	private static GamePhase mGamePhase = GamePhase.NONE;
	
	void Awake() {
		mGameManager = this;
	}
	
	// Methods
	public static bool IsPause() {
		return mPause;
	}
	public static GameManager Get() {
		return mGameManager;
	}
	
	// @return GamePhase
	public static GamePhase GetPhase(){
		return mGamePhase;
	}
	public static void SetPhase(GamePhase iPhase) {
		mGamePhase = iPhase;
		// Needs Awake to have run and a UserController on the same object; the phase is stored
		// before it is forwarded.
		GameManager.Get().GetComponent< UserController >().SetGamePhase(mGamePhase);
	}
}
