/// <summary>
/// Result codes of the game server that callers name. SUCCESS is 0, as other callers compare the
/// same results with a literal 0; SKIP (40) answers SetFacebookID when the ID was already bound to
/// this user, and callers carry on as on success. Other codes are plain numbers: see
/// CommunicationManager.
/// </summary>
public enum CommunicationResult
{
	SUCCESS	= 0,
	SKIP	= 40,
}
