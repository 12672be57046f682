// Stand-in for the Flurry analytics SDK: a behaviour that only logs.
using UnityEngine;

public enum LogLevel { None }

public class Flurry : MonoBehaviour {
	public void SetLogLevel(LogLevel level) {
		Debug.Log("flurry: log level " + level);
	}

	public void StartSession(string iosApiKey, string androidApiKey) {
		Debug.Log("flurry: session started");
	}
}
