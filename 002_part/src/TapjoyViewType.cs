/// <summary>
/// Tapjoy view kinds, from OFFERWALL at 0 to VIDEO_AD at 3; OFFERWALL is the default.
/// </summary>
public enum TapjoyViewType {
	OFFERWALL,		
	FULL_SCREEN_AD,
	DAILY_REWARD_AD,
	VIDEO_AD,
};
