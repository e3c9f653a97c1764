/// <summary>
/// Callbacks for a sent TapjoyEvent: success comes with a content-available flag, and failure comes
/// with an error string.
/// </summary>
public interface ITapjoyEvent {
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
}
