// Stand-in for the Presage interstitial ads SDK: it never has an ad to serve.
public static class WPresage {
	public interface IADHandler {
		void OnAdNotFound();
		void OnAdFound();
		void OnAdClosed();
	}

	public static void Initialize() { }

	public static void AdToServe(string zone, IADHandler handler) {
		handler.OnAdNotFound();
	}
}
