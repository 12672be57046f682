// Stand-in for the Presage interstitial ads SDK, which cannot reach its ad service here: AdToServe
// throws, so the game's own catch paths run (the Supersonic fallback, the offline video countdown).
public static class WPresage {
	public interface IADHandler { }

	public static void Initialize() { }

	public static void AdToServe(string zone, IADHandler handler) {
		throw new System.InvalidOperationException("the ad service cannot be reached");
	}
}
