/*
 * Holds global state in static fields that every scene shares: login details, the server host
 * prefix, play counts, the chosen character and UI state. GetSeamless creates the single Seamless
 * sender on first use. StartFlurry starts the analytics session only once.
 */
using System.Collections.Generic;
using UnityEngine;
using Analytics;
using Soomla.Store;

public static class Settings {
// VARS =============================================
	public static string username, password;
	public static bool loggedIn;
	private static Seamless seamless;
	public static AudioClip clickClip;

	public static bool displayedInternetWarning = false;

	public static bool fetchedFeatured = false;
	public static List<Level> featuredLevels = new List<Level>();
	public static bool clearedTemp = false;
	public static int currentPage = 0;

	public static int sortId = 8;
	public static int characterId = 0;
	public static int nextInter = 0;
	public static bool isUpgraded = false;
	public static bool hasRated = false;

	public static List<Level> levelArray = new List<Level>();
	/// <summary>
	/// Play counts per local level name. Seamless.OnlinePlayCount(false) raises them, and
	/// OnlinePlayCount(true) moves them into its send queue.
	/// </summary>
	public static Dictionary<string, int> playCountDic = new Dictionary<string, int>();
	public static bool checkedNotices = false;

    //Flurry
    public static string _iosApiKey = "YOUR_FLURRY_IOS_API_KEY";
    public static string _androidApiKey = "YOUR_FLURRY_ANDROID_API_KEY";
    public static bool initializedFlurry = false;

    public static bool isAmazon = false;
	public static bool isIOS = false;
	/// <summary>
	/// Request paths are appended straight after this value, so it must end with a slash.
	/// </summary>
	public static string host = "http://203.0.113.10/~admin/";
	public static bool gotSettings = false;
	public static int myVersion = 14;
	public static byte[] levelBytes = null;
	public static string currentlyOpenLevel = string.Empty;
	public static string MenuCurrent = "Main";

	public static bool offlineMode = false;

	public static float volume = 1f;
	public static bool blood = true;

	public static string searchKeyword = string.Empty;
	public static string searchBy = "Title";

	public static string unique = string.Empty;

	public static Seamless GetSeamless() {
		// Creates the sender on first use. DontDestroyOnLoad keeps it, and its queued counts,
		// alive across scene loads.
		if (seamless == null) {
			GameObject seamlessObject = new GameObject("Seamless");
			seamless = seamlessObject.AddComponent<Seamless>();
			GameObject.DontDestroyOnLoad(seamlessObject);
		}

		return seamless;
	}

	public static void StartFlurry() {
		if (!initializedFlurry) {
			// The flag is set before the session starts, so repeated calls never start a second
			// session.
			initializedFlurry = true;
			var flurry = MonoSingleton<Flurry>.Instance;
        	flurry.SetLogLevel(LogLevel.None);
        	flurry.StartSession(_iosApiKey, _androidApiKey);
        }
	}
}
