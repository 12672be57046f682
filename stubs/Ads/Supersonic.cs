// Stand-in for the Supersonic ads SDK: an agent that never has a rewarded video, and its events.
using System;

public class Supersonic {
	public static Supersonic Agent { get; } = new Supersonic();

	public void start() { }
	public void initRewardedVideo(string appKey, string userId) { }
	/// <summary>
	/// Never reports a rewarded video as ready, unlike the SDK, which does once one has loaded.
	/// </summary>
	public bool isRewardedVideoAvailable() { return false; }
	public void showRewardedVideo() { }
	public void onPause() { }
	public void onResume() { }
}

public static class SupersonicEvents {
	public static Action onRewardedVideoInitSuccessEvent;
	public static Action<SupersonicError> onRewardedVideoInitFailEvent;
	public static Action onRewardedVideoAdOpenedEvent;
	public static Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
	public static Action onRewardedVideoAdClosedEvent;
	public static Action<bool> onVideoAvailabilityChangedEvent;
	public static Action onVideoStartEvent;
	public static Action onVideoEndEvent;
}

public class SupersonicError {
	readonly string description;
	public SupersonicError(string description) { this.description = description; }
	public string getDescription() { return description; }
}

public class SupersonicPlacement { }
