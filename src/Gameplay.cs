/*
 * Runs one play session of a level. StartUp rebuilds the level's objects from a text record, sets
 * the background, dims unavailable buttons and decides whether an ad or the upgrade prompt
 * interrupts play. The record comes from the Settings.levelBytes cache when it holds data, and
 * otherwise from one of three folders under the persistent data path; it is then cached for
 * restarts. Update runs the on-screen timer until the rider wins or rests, tints the touch
 * controls, and schedules the pause screen after the rider leaves the bounds. The pause, win and
 * prompt states freeze play by setting Time.timeScale to 0.0001 and pausing audio, and the rating,
 * login and register forms post to Settings.host and pick the next panel from the server's reply
 * text.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Globalization;
using System.Text;
using UnityEngine.UI;

/// <summary>
/// Its Inspector fields connect the HUD, pause, win, community and ad panels, and its two static
/// fields hold the running session and its rider.
/// </summary>
public class Gameplay : MonoBehaviour {
	/// <summary>
	/// Set to this instance at the start of StartUp.
	/// </summary>
	public static Gameplay gameplay;
	/// <summary>
	/// The rider. It is not assigned here, so it must be set before StartUp runs: LoadMap moves it
	/// to the level's start point, and Update reads its resting, outOfBounds and spiked flags.
	/// </summary>
	public static BikeGameplay current;
	public GameObject congratsContainer;
	public GameObject offlineVideoAd;
	public Text offlineVideoAdTimer;
	public Text gameTime;
	/// <summary>
	/// Seconds of play, built from Time.deltaTime in Update. It therefore follows scaled time and
	/// almost stops while timeScale is 0.0001.
	/// </summary>
	public float gameTimePassed = 0;

	public bool touchingLeftRotate, touchingRightRotate, touchingLeftArrow, touchingRightArrow;
	public Image leftRotateImage, rightRotateImage, leftArrowImage, rightArrowImage;
	public Color upColor, downColor;
	public GameObject[] objPrefabs;
	public Image backToEditor;
	public GameObject pauseBox, pauseButton;
	/// <summary>
	/// True while a pause, the upgrade prompt or the win panel freezes play. PressedPause returns
	/// early while it is set, and UIHandler stops retinting the controls.
	/// </summary>
	bool inPause;
	public GameObject textPrefab;
	/// <summary>
	/// The three background sprites that UpdateBackground reskins. All three entries must be
	/// assigned.
	/// </summary>
	public GameObject[] backgroundParts = new GameObject[3];

	//Community
	public Image rateImage, rateImageFeatured;
	public Image changeCharImage;
	public GameObject rateMenu, mustLoginMenu, loginMenu, registerMenu, submitMenu, submitDisplay;
	public InputField registerUsernameField, registerPasswordField, loginUsernameField, loginPasswordField; 
	public Text submitDisplayText, submitUsername;
	public InputField ratingField;

	public GameObject timerBox;
	public Text time;

	public GameObject upgrade;

	//Backgrounds
	public Sprite grassA, grassB, grassC;
	public Sprite duskGrassA, duskGrassB, duskGrassC;
	public Sprite whiteBack;

	/// <summary>
	/// Blood particle renderers, which StartUp disables when the blood setting is off.
	/// </summary>
	public ParticleSystemRenderer[] blood;

	/// <summary>
	/// Set as soon as WonMenu starts, so Update stops the timer during the 1.9 second delay before
	/// the win panel appears.
	/// </summary>
	bool hasWon = false;

	/// <summary>
	/// Copy of gameTimePassed taken on each counted frame. Its fractional part supplies the
	/// hundredths in both the HUD timer and the win text.
	/// </summary>
	public float milliTime = 0;

	/// <summary>
	/// Order matters. gameplay is assigned first and time and audio are unfrozen. LoadMap then
	/// builds the level, and on failure it may already send the player to a menu. Buttons and ads
	/// are configured only after that.
	/// </summary>
	public void StartUp() {
		// Time.timeScale and AudioListener.pause are global and survive scene loads, so both are
		// reset before anything else.
		AudioListener.pause = false;   
		gameplay = this;  
		Time.timeScale = 1;
		LoadMap();
		// Applies the backgroundId that LoadMap read from the level header a second time.
		UpdateBackground ();

		// For online levels the play-count coroutine is started with false here. The exits to
		// other scenes start it again with true. It runs on the object from Settings.GetSeamless
		// rather than on this component.
		if (LevelEditorUI.currentLevel.online) {
			Settings.GetSeamless().StartCoroutine(Settings.GetSeamless().OnlinePlayCount(false));
		}

		//Back to editor only when testing
		if (LevelEditorUI.playIsTest) {
			// The editor shortcut appears only in test plays. The pause button is switched on only
			// for normal plays; in a test it keeps its scene state.
			backToEditor.gameObject.SetActive (true);
		}
		if (!LevelEditorUI.playIsTest) {
			backToEditor.gameObject.SetActive (false);
            pauseButton.SetActive(true);
		}

		//Rate
		if (!LevelEditorUI.currentLevel.online) {
			// The alpha doubles as an enabled flag: 0.9 marks rating as available (online levels)
			// and 0.42 dims it. PressedRate compares against exactly 0.9f, so these values must
			// stay in step.
			rateImage.color = new Color (rateImage.color.r, rateImage.color.g, rateImage.color.b, 0.42f);
		} else {
			rateImage.color = new Color (rateImage.color.r, rateImage.color.g, rateImage.color.b, 0.9f);
		}
		//Rate Featured
		if (!LevelEditorUI.currentLevel.online) {
			rateImageFeatured.color = new Color (rateImageFeatured.color.r, rateImageFeatured.color.g, rateImageFeatured.color.b, 0.42f);
		} else {
			rateImageFeatured.color = new Color (rateImageFeatured.color.r, rateImageFeatured.color.g, rateImageFeatured.color.b, 0.9f);
		}
		// Change character is dimmed when playableCharacter is greater than 1.
		// PressedChangeCharacter acts only when this alpha is 0.9f.
		if (LevelEditorUI.currentLevel.playableCharacter > 1)  {
			changeCharImage.color = new Color (changeCharImage.color.r, changeCharImage.color.g, changeCharImage.color.b, 0.42f);
		}
		else {
			changeCharImage.color = new Color (changeCharImage.color.r, changeCharImage.color.g, changeCharImage.color.b, 0.9f);
		}

		//ADS
		if (!Settings.isUpgraded) {
			// Ads apply only to players without the upgrade. A rewarded video is loaded on every
			// such session so that PressedVideo can show it.
			AdManager.LoadAVideo ();

			//Select interval
			if (Settings.nextInter == 0) {
				// Zero means no interval has been chosen yet. Random.Range with int bounds
				// excludes the upper bound, so the interval is 6, 7 or 8 plays.
				Settings.nextInter = UnityEngine.Random.Range (6, 9);
			}
		
			//Upgrade frequency
			if (PlayerPrefs.GetInt ("playsSinceVideoAd") >= 20) {
				// After 20 or more plays since the last video, play is frozen and the upgrade
				// prompt is shown instead of an interstitial. PressedVideo, OfflineVideo or
				// PressedUpgrade clears it.
				inPause = true;
				AudioListener.pause = true;
				Time.timeScale = 0.0001f;
				upgrade.SetActive (true);
			} else if (PlayerPrefs.GetInt ("playsSinceInterAd") > Settings.nextInter) {
				// Example where the next pick is 7: the counter is reset to 0 here and raised to 1
				// below. Plays that read 1 through 7 show nothing, and the play that reads 8 shows
				// the interstitial. Clearing nextInter makes the next StartUp pick a fresh
				// interval.
				Settings.nextInter = 0;
				PlayerPrefs.SetInt ("playsSinceInterAd", 0);
				AdManager.DisplayInterstitialAd ();
			}

			//Increment play counters
			PlayerPrefs.SetInt ("playsSinceInterAd", PlayerPrefs.GetInt ("playsSinceInterAd") + 1);
			// Both counters grow on every play, including plays that showed the prompt or an ad.
			// They persist in PlayerPrefs between launches.
			PlayerPrefs.SetInt ("playsSinceVideoAd", PlayerPrefs.GetInt ("playsSinceVideoAd") + 1);
		}
		//BLOOD
		if (!Settings.blood) {
			// Only the renderers are switched off; the particle systems themselves are left as
			// they are.
			foreach (ParticleSystemRenderer p in blood) {
				p.enabled = false;
			}
		}
	}

	/// <summary>
	/// Reskins the three background parts from backgroundId. "0" and "1" pick the two grass sprite
	/// sets. An id containing 'v' is read as red, green and blue bytes for a flat color. Any other
	/// id leaves the parts unchanged.
	/// </summary>
	public void UpdateBackground() {
		if (LevelEditorUI.currentLevel.backgroundId == "0") {
			//Grass Theme
			backgroundParts [0].GetComponent<SpriteRenderer> ().sprite = grassA;
			backgroundParts [1].GetComponent<SpriteRenderer> ().sprite = grassB;
			backgroundParts [2].GetComponent<SpriteRenderer> ().sprite = grassC;

		} else if (LevelEditorUI.currentLevel.backgroundId == "1") {
			//Dusk Grass Theme
			backgroundParts [0].GetComponent<SpriteRenderer> ().sprite = duskGrassA;
			backgroundParts [1].GetComponent<SpriteRenderer> ().sprite = duskGrassB;
			backgroundParts [2].GetComponent<SpriteRenderer> ().sprite = duskGrassC;


		} else if (LevelEditorUI.currentLevel.backgroundId.Contains("v")) {
			//Custom Color
			string[] p = LevelEditorUI.currentLevel.backgroundId.Split('v');
			// Example: "40v120v200" splits into 40, 120 and 200 and gives an opaque Color32(40,
			// 120, 200, 255) tint over a white sprite. A part above 255 or a part that is not a
			// number makes byte.Parse throw; inside LoadMap that reaches the catch and a return to
			// the menu.
			Color32 t = new Color32(byte.Parse(p[0]), byte.Parse(p[1]), byte.Parse(p[2]), 255);
			backgroundParts [0].GetComponent<SpriteRenderer> ().sprite = whiteBack;
			backgroundParts [1].GetComponent<SpriteRenderer> ().sprite = whiteBack;
			backgroundParts [2].GetComponent<SpriteRenderer> ().sprite = whiteBack;

			backgroundParts [0].GetComponent<SpriteRenderer> ().color = t;
			backgroundParts [1].GetComponent<SpriteRenderer> ().color = t;
			backgroundParts [2].GetComponent<SpriteRenderer> ().color = t;
		}
	}

	/// <summary>
	/// Leaves for the upgrade page of the main menu. It restores time and audio and clears the
	/// cached level so the next level is read fresh. playsSinceVideoAd is not reset, so a player
	/// who still has no upgrade sees the prompt again on the next play.
	/// </summary>
	public void PressedUpgrade() {
		upgrade.SetActive (false);
		Time.timeScale = 1;
		inPause = false;
		AudioListener.pause = false;
		Settings.levelBytes = null;
		Settings.GetSeamless().StartCoroutine(Settings.GetSeamless().OnlinePlayCount(true));
		Settings.MenuCurrent = "Upgrade";
		Application.LoadLevel("Main Menu");
	}

	public void PressedVideo() {
		// DisplayVideoAd reports whether a video was shown. Only then are the counter reset and
		// play resumed here; otherwise the offline countdown runs instead.
		bool displayed = AdManager.DisplayVideoAd ();
		if (displayed) {
			PlayerPrefs.SetInt ("playsSinceVideoAd", 0);
			upgrade.SetActive (false);
			Time.timeScale = 1;
			inPause = false;
			AudioListener.pause = false;
		} else {
			//Start Offline Timer
			StartCoroutine(OfflineVideo());
		}

	}

	/// <summary>
	/// Shows a 15-step countdown and then does what a watched video does. WaitForSeconds uses
	/// scaled time. While the upgrade prompt holds timeScale at 0.0001, each 0.0001 second wait
	/// lasts about one real second, so the count takes about 15 seconds. At a timeScale of 1 it
	/// would pass in a few frames.
	/// </summary>
	public IEnumerator OfflineVideo() {
		offlineVideoAd.SetActive (true);
		int countdown = 15;
		while (countdown > 0) {
			offlineVideoAdTimer.text = "" + countdown;
			yield return new WaitForSeconds (0.0001f);
			countdown--;
		}
		//After countdown
		PlayerPrefs.SetInt ("playsSinceVideoAd", 0);
		// The same resume steps as a shown video, plus hiding the countdown panel.
		upgrade.SetActive (false);
		Time.timeScale = 1;
		inPause = false;
		AudioListener.pause = false;
		offlineVideoAd.SetActive (false);
	}

	/// <summary>
	/// Dispatches UI button commands by name; unknown names do nothing. The register and login
	/// submits need both fields non-empty, and a rating needs any text. Otherwise the press is
	/// ignored and the form stays open.
	/// </summary>
	public void PressedButton(string input) {
		if (input == "Register") {
			mustLoginMenu.SetActive(false);
			registerMenu.SetActive(true);
		} else if (input == "Login") {
			mustLoginMenu.SetActive(false);
			loginMenu.SetActive(true);
		} else if (input == "Exit") {
			mustLoginMenu.SetActive(false);
			registerMenu.SetActive(false);
			loginMenu.SetActive(false);
			rateMenu.SetActive(false);
		} else if (input == "RegisterSubmit") {
			if (registerUsernameField.text.Length > 0 && registerPasswordField.text.Length > 0) {
				registerMenu.SetActive (false);
				submitDisplay.SetActive (true);
				StartCoroutine (RegisterSubmitter());
			}
		} else if (input == "LoginSubmit") {
			if (loginUsernameField.text.Length > 0 && loginPasswordField.text.Length > 0) {
				loginMenu.SetActive (false);
				submitDisplay.SetActive (true);
				StartCoroutine (LoginSubmitter());
			}
		} else if (input == "SubmitRating") {
			//Only send if it has some sort of text inside
			if (ratingField.text != string.Empty) {
			submitMenu.SetActive (false);
			submitDisplay.SetActive (true);
			StartCoroutine (RatingSubmitter());
			}
		}
	}

	/// <summary>
	/// Posts the stored credentials, the level's local name and a rating from 1 to 5 to
	/// account/rate.pl, then shows the server's reply. The success and failure branches both close
	/// every community panel and call PressedRate, which reopens the rating view for an online
	/// level.
	/// </summary>
	public IEnumerator RatingSubmitter() {
		submitDisplayText.text = "Attempting to Rate...";

		WWWForm form = new WWWForm ();
		form.AddField ("user", Settings.username);
		form.AddField ("pass", Settings.password);
		form.AddField ("unique", LevelEditorUI.localLevelName);

		// UIHandler already clamps the field each frame. Clamping here again means "7" is still
		// posted as 5 if no Update has run since it was typed. int.Parse throws on text that is
		// not a number.
		int rating = int.Parse (ratingField.text);
		rating = Mathf.Clamp (rating, 1, 5);
		form.AddField ("rate", rating);
		WWW download = new WWW (Settings.host + "account/rate.pl", form);
		yield return download;
		if (!string.IsNullOrEmpty (download.error)) {
			submitDisplayText.text = "Error reaching rating server";
		} else {
			submitDisplayText.text = download.text;
		}
		// This wait uses scaled time. It lasts one frame at normal speed but about a real second
		// while timeScale is 0.0001.
		yield return new WaitForSeconds(0.0001f);
		// Success is recognized only by this exact reply text.
		if (submitDisplayText.text == "Successfully rated level.") {
			submitDisplay.SetActive (false);
			registerMenu.SetActive (false);
			mustLoginMenu.SetActive (false);
			loginMenu.SetActive (false);
			rateMenu.SetActive (false);
			PressedRate ();
		} else {
			submitDisplay.SetActive (false);
			registerMenu.SetActive (false);
			mustLoginMenu.SetActive (false);
			loginMenu.SetActive (false);
			rateMenu.SetActive (false);
			PressedRate ();
		}
	}

	/// <summary>
	/// Posts the register fields to account/register.pl. The exact reply "Successfully created
	/// account." moves on to the must-login panel. Any other reply, or a network error, returns to
	/// the register form.
	/// </summary>
	public IEnumerator RegisterSubmitter() {
		submitDisplayText.text = "Attempting to Register...";

		WWWForm form = new WWWForm ();
		form.AddField ("user", registerUsernameField.text);
		form.AddField ("pass", registerPasswordField.text);
		WWW download = new WWW (Settings.host + "account/register.pl", form);
		yield return download;
		if (!string.IsNullOrEmpty (download.error)) {
			submitDisplayText.text = "Error reaching register server";
		} else {
			submitDisplayText.text = download.text;
		}
		yield return new WaitForSeconds(0.0001f);
		if (submitDisplayText.text == "Successfully created account.") {
			submitDisplay.SetActive (false);
			registerMenu.SetActive (false);
			mustLoginMenu.SetActive (true);
		} else {
			submitDisplay.SetActive (false);
			mustLoginMenu.SetActive (false);
			registerMenu.SetActive (true);
		}
	}

	/// <summary>
	/// Posts the login fields to account/login.pl. Only the exact reply "Logged in successfully."
	/// stores the username and password in Settings and marks the player as logged in. Any other
	/// reply or error clears them, so a failed attempt also ends an earlier login.
	/// </summary>
	public IEnumerator LoginSubmitter() {
		submitDisplayText.text = "Attempting to Login...";

		WWWForm form = new WWWForm ();
		form.AddField ("user", loginUsernameField.text);
		form.AddField ("pass", loginPasswordField.text);
		WWW download = new WWW (Settings.host + "account/login.pl", form);
		yield return download;
		if (!string.IsNullOrEmpty (download.error)) {
			submitDisplayText.text = "Error reaching login server";
		} else {
			submitDisplayText.text = download.text;
		}
		yield return new WaitForSeconds(0.0001f);
		if (submitDisplayText.text == "Logged in successfully.") {
			Settings.loggedIn = true;
			Settings.username = loginUsernameField.text;
			Settings.password = loginPasswordField.text;
			submitDisplay.SetActive (false);
			mustLoginMenu.SetActive (false);
			loginMenu.SetActive (false);
			rateMenu.SetActive (false);
			PressedRate ();
		} else {
			Settings.loggedIn = false;
			Settings.username = string.Empty;
			Settings.password = string.Empty;
			submitDisplay.SetActive (false);
			mustLoginMenu.SetActive (false);
			loginMenu.SetActive (true);
		}
	}

	/// <summary>
	/// Returns to the level editor. Clearing levelBytes makes the next test play read the
	/// LocalLevels file again, so edits are picked up.
	/// </summary>
	public void PressedBackToEditor() {
		LevelEditorUI.cameBackFromGame = true;
		Settings.levelBytes = null;
		Application.LoadLevel ("Level Editor");
	}

	/// <summary>
	/// Opens the rating panel only when rateImage has the 0.9 alpha that StartUp gives online
	/// levels. A logged-in player sees the submit form, with their name filled in; anyone else sees
	/// the must-login panel. The win panel is hidden so the rating panel can open over a finished
	/// run.
	/// </summary>
	public void PressedRate() {
		if (rateImage.color.a == 0.9f) {
			pauseBox.SetActive (true);
			congratsContainer.SetActive (false);
			rateMenu.SetActive (true);
			if (Settings.loggedIn) {
				submitMenu.SetActive (true);
				submitUsername.text = Settings.username;
			} else {
				mustLoginMenu.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Freezes play with a timeScale of 0.0001 rather than 0, so scaled waits such as
	/// OfflineVideo's and the submitters' still advance, slowly. While already paused, any further
	/// call returns at once.
	/// </summary>
	public void PressedPause() {
		if (inPause) {
			return;
		}
		timerBox.SetActive (false);
		inPause = true;
		AudioListener.pause = true;
		pauseBox.SetActive (true);
		Time.timeScale = 0.0001f;
	}
	/// <summary>
	/// Reloads the Game scene. levelBytes is kept, so LoadMap rebuilds the same level from the
	/// cache.
	/// </summary>
	public void PressedRestart() {
		inPause = false;
		AudioListener.pause = false;
		pauseBox.SetActive (false);
		Time.timeScale = 1;
		Application.LoadLevel ("Game");
	}
	/// <summary>
	/// Resuming is refused once the rider is out of bounds, so that pause cannot be undone.
	/// </summary>
	public void PressedResume() {
		if (current.outOfBounds) {
			return;
		}
        inPause = false;
		AudioListener.pause = false;
		timerBox.SetActive (true);
        pauseBox.SetActive(false);
		congratsContainer.SetActive (false);
		Time.timeScale = 1;
    }

	/// <summary>
	/// Acts only when changeCharImage has the enabled 0.9 alpha. Unlike the other exits to menus,
	/// it leaves levelBytes and the audio pause as they are.
	/// </summary>
	public void PressedChangeCharacter() {
		if (changeCharImage.color.a == 0.9f) {
			Time.timeScale = 1;
			Settings.GetSeamless().StartCoroutine(Settings.GetSeamless().OnlinePlayCount(true));
			Application.LoadLevel ("ChangeCharacter");
		}
	}

    /// <summary>
    /// Unfreezes play, clears the cached level and picks a destination: the online browser for
    /// online plays, the editor for test plays, and the featured menu otherwise. playIsOnline is
    /// checked first, so it wins if both flags are set. LoadMap also calls this on any load
    /// failure.
    /// </summary>
    public void ExitToMenu()
    {
        inPause = false;
		AudioListener.pause = false;
        pauseBox.SetActive(false);
        Time.timeScale = 1;
        Settings.levelBytes = null;
		Settings.GetSeamless().StartCoroutine(Settings.GetSeamless().OnlinePlayCount(true));
		if (LevelEditorUI.playIsOnline) {
			Settings.MenuCurrent = "Browser";
			Application.LoadLevel ("Main Menu");
		} else if (LevelEditorUI.playIsTest) {
			Application.LoadLevel ("Level Editor");
		} else {
			Settings.MenuCurrent = "Featured";
			Application.LoadLevel ("Main Menu");
		}

    }

    /// <summary>
    /// Builds the level from its saved text. The bytes come from the cache when it holds data and
    /// from disk otherwise, and are then stored in the cache. Any exception while reading or
    /// parsing is logged, clears the cache and exits to the menu; objects already placed before the
    /// failure stay where they are.
    /// </summary>
    void LoadMap()
    {


        try {

			byte[] readBytes = null;
			// An empty array counts as no cache, the same as null.
			if (Settings.levelBytes == null || Settings.levelBytes.Length == 0) {
				//Locate Local Level
				string levelLocation = string.Empty;
				// Test plays always read the raw editor file from LocalLevels.
				if (LevelEditorUI.playIsTest) {
					levelLocation = Application.persistentDataPath + "/LocalLevels/" + LevelEditorUI.localLevelName;
					readBytes = File.ReadAllBytes (levelLocation);
				} else {
					// Lookup order for other plays: LocalLevels holds raw bytes, while SavedLevels
					// and TempLevels hold Base64 text that is decoded. Featured levels skip the
					// LocalLevels check and start at SavedLevels. If no file is found, the last
					// branch reads LocalLevels anyway; File.ReadAllBytes then throws and control
					// lands in the catch.
					if (!LevelEditorUI.currentLevel.featured) {
						if (File.Exists (Application.persistentDataPath + "/LocalLevels/" + LevelEditorUI.localLevelName)) {
							levelLocation = Application.persistentDataPath + "/LocalLevels/" + LevelEditorUI.localLevelName;
							readBytes = File.ReadAllBytes (levelLocation);
						} else if (File.Exists (Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName)) {
							levelLocation = Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName;
							readBytes = Convert.FromBase64String (File.ReadAllText (levelLocation));
						} else if (File.Exists (Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName)) {
							levelLocation = Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName;
							readBytes = Convert.FromBase64String (File.ReadAllText (levelLocation));
						} else {
							levelLocation = Application.persistentDataPath + "/LocalLevels/" + LevelEditorUI.localLevelName;
							readBytes = File.ReadAllBytes (levelLocation);
						}
					} else {
						if (File.Exists (Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName)) {
							levelLocation = Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName;
							readBytes = Convert.FromBase64String (File.ReadAllText (levelLocation));
						} else if (File.Exists (Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName)) {
							levelLocation = Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName;
							readBytes = Convert.FromBase64String (File.ReadAllText (levelLocation));
						} else {
							levelLocation = Application.persistentDataPath + "/LocalLevels/" + LevelEditorUI.localLevelName;
							readBytes = File.ReadAllBytes (levelLocation);
						}
					}
				}
				// A file that exists but is empty is treated as a missing level.
				if (readBytes.Length == 0) {
					Debug.Log ("Missing Level");
					Settings.levelBytes = null;
					ExitToMenu ();
					return;
				}
				Settings.levelBytes = readBytes;
			} else {
				readBytes = Settings.levelBytes;
			}

			string levelText = Encoding.ASCII.GetString (readBytes);
			// Segments are separated by ';', and fields within an object by ':'. Segment 0 is the
			// header: its sixth comma-separated entry holds the background id after a colon.
			// Segments 1 through Length-3 are objects, and the last two hold the start X and Y.
			// Example: with 5 segments, the objects are 1 and 2, X is segment 3 and Y is segment
			// 4.
			string[] lines = levelText.Split (';');

			//Background ID
			LevelEditorUI.currentLevel.backgroundId = lines [0].Split (',') [5].Split (':') [1];
			UpdateBackground ();
			for (int a = 1; a < lines.Length - 2; a++) {
				string[] anObject = lines [a].Split (':');

				// Field 11 is the object type and selects the prefab. An unknown type gives null
				// from CreateGObject, and the GetComponent call on it then throws into the catch.
				GameObject placeObj = CreateGObject (int.Parse (anObject [11]));
				TouchObject obj = placeObj.GetComponent<TouchObject> ();

				//Load Position
				obj.SetPosition (float.Parse (anObject [0], CultureInfo.InvariantCulture), float.Parse (anObject [1], CultureInfo.InvariantCulture));
				//Load Rotation
				obj.SetRotation (int.Parse (anObject [3]));
				//Load Static
				obj.SetFixed (bool.Parse (anObject [4]));
				//Load Interactive
				obj.SetInteractive (bool.Parse (anObject [5]));
				//Load Shape Color
				anObject [6] = anObject [6].Replace ("RGBA(", string.Empty);
				// Colors are read as "RGBA(r, g, b, a)" text, e.g. "RGBA(1.000, 0.500, 0.000,
				// 1.000)". Stripping the wrapper leaves four comma-separated floats. These are
				// parsed with the invariant culture, so a locale that uses a comma as the decimal
				// mark cannot misread them.
				anObject [6] = anObject [6].Replace (")", string.Empty);
				string[] shapeColorParts = anObject [6].Split (',');
				obj.UpdateShapeColor (new Color (float.Parse (shapeColorParts [0], CultureInfo.InvariantCulture), float.Parse (shapeColorParts [1], CultureInfo.InvariantCulture), float.Parse (shapeColorParts [2], CultureInfo.InvariantCulture), float.Parse (shapeColorParts [3], CultureInfo.InvariantCulture)));

				//Load Height
				obj.SetHeight (int.Parse (anObject [7]));
				//Load Opacity
				obj.UpdateOpacity (float.Parse (anObject [8], CultureInfo.InvariantCulture));
				//Load Outline Color
				anObject [9] = anObject [9].Replace ("RGBA(", string.Empty);
				anObject [9] = anObject [9].Replace (")", string.Empty);
				string[] outlineColorParts = anObject [9].Split (',');
				obj.UpdateOutlineColor (new Color (float.Parse (outlineColorParts [0], CultureInfo.InvariantCulture), float.Parse (outlineColorParts [1], CultureInfo.InvariantCulture), float.Parse (outlineColorParts [2], CultureInfo.InvariantCulture), float.Parse (outlineColorParts [3], CultureInfo.InvariantCulture)));

				//Load Width
				obj.SetWidth (int.Parse (anObject [10]));
				//Load ObjectType
				obj.objectType = int.Parse (anObject [11]);
				//Load Scale Multiplier
				obj.scaleMultiplier = int.Parse (anObject [13]);
				//Load UniqueID
				obj.uniqueId = anObject [15];

				string idStr = obj.uniqueId;
				// A uniqueId starting with "-1" carries a sleep flag. The two leading characters
				// are removed, the rest is split on '0', and the first piece decides. Example:
				// "-1105" becomes "105" and splits into "1" and "5", so the object starts sleeping
				// and gets a Sleeping component on its root. A first piece of "2" wakes the
				// object; anything else leaves its state untouched.
				if (idStr.StartsWith ("-1")) {
					//Sleep
					idStr = idStr.Remove (0, 2);	//remove negs
					string[] sleepParts = idStr.Split ('0');
					if (sleepParts.Length >= 1) {
						if (sleepParts [0] == "2") {
							obj.SetSleeping (false);
						} else if (sleepParts [0] == "1") {
							obj.SetSleeping (true);
							Sleeping s = obj.gameObject.transform.root.gameObject.AddComponent<Sleeping> ();
							s.myObj = obj;
						}
					}
				}

				//Set Layer to ground
				placeObj.layer = LayerMask.NameToLayer ("Ground");
				// Text objects hold their TouchObject on the instantiated root, so their collider
				// and body go on that object. Other shapes put the Rigidbody2D on the parent of
				// the child that holds TouchObject. Only objects that are not fixed get a body,
				// and sleeping ones start kinematic. Only interactive text gets a BoxCollider2D.
				if (obj.objectType == (int)Shapes.Text) {
					//TEXT
					//Load Text
					obj.GetComponent<TextMesh> ().text = anObject [16];
					//Load Text Color
					anObject [17] = anObject [17].Replace ("RGBA(", string.Empty);
					anObject [17] = anObject [17].Replace (")", string.Empty);
					string[] textColor = anObject [17].Split (',');
					obj.GetComponent<TextMesh> ().color = new Color (float.Parse (textColor [0], CultureInfo.InvariantCulture), float.Parse (textColor [1], CultureInfo.InvariantCulture), float.Parse (textColor [2], CultureInfo.InvariantCulture), float.Parse (textColor [3], CultureInfo.InvariantCulture));

					//Load BoxCollider for interactive text
					if (obj.amIInteractive) {
						obj.gameObject.AddComponent<BoxCollider2D> ();
					}
					//Load RigidBody
					if (!obj.amIFixed) {
						obj.gameObject.AddComponent<Rigidbody2D> ();
						if (obj.amISleeping) {
							obj.gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
						}
					}
				} else {
					if (obj.objectType == (int)Shapes.SoccerBall) {
						//Not static and NOT text
						if (!obj.amIFixed) {
							obj.transform.parent.gameObject.AddComponent<Rigidbody2D> ();
							// Soccer balls get a mass of 0.2 and a gravity scale of 0.3 instead of
							// the Rigidbody2D defaults, so they are lighter and fall more slowly
							// than other loose objects.
							obj.transform.parent.gameObject.GetComponent<Rigidbody2D> ().mass = 0.2f;
							obj.transform.parent.gameObject.GetComponent<Rigidbody2D> ().gravityScale = 0.3f;
							if (obj.amISleeping) {
								obj.transform.parent.gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
							}
						}
					} else {
						//Not static and NOT text
						if (!obj.amIFixed) {
							obj.transform.parent.gameObject.AddComponent<Rigidbody2D> ();
							if (obj.amISleeping) {
								obj.transform.parent.gameObject.GetComponent<Rigidbody2D> ().isKinematic = true;
							}
						}
					}
				}
			}

			//Character Place Position
			string[] getX = lines [lines.Length - 2].Split (':');
			// Only the first ':' field of each of the last two segments is used. The rider keeps
			// its current z.
			string[] getY = lines [lines.Length - 1].Split (':');
			current.gameObject.transform.localPosition = new Vector3 (float.Parse (getX [0], CultureInfo.InvariantCulture), float.Parse (getY [0], CultureInfo.InvariantCulture), current.gameObject.transform.localPosition.z);
		} catch (Exception e) {
			Debug.Log (e.Message);
			Settings.levelBytes = null;
			ExitToMenu ();
		}
    }

    /// <summary>
    /// Instantiates the prefab for a type value, names it, activates it and places it at (-2.35,
    /// 0.3), keeping the prefab's z. Text comes from textPrefab and returns the root. Every other
    /// listed type indexes objPrefabs by its Shapes value, so the array order must match the enum,
    /// and returns child 1, which holds the TouchObject. StartUp(false) runs before objectType is
    /// set. Unlisted values return null.
    /// </summary>
    public GameObject CreateGObject(int objType){
		//TEXT OBJECT
		if (objType == (int)Shapes.Text) {
			GameObject n = (GameObject)Instantiate (textPrefab);
			n.name = "Text";
			n.SetActive (true);
			n.transform.position = new Vector3 (-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetComponent<TouchObject> ();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.gameObject;
		}
		//RECTANGLE
		else if (objType == (int)Shapes.Rectangle)
        {
            GameObject n = (GameObject) Instantiate(objPrefabs[objType]);
			n.name = "Rectangle";
            n.SetActive(true);
            n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
            // Each of these prefabs must have the TouchObject on child index 1; GetChild(1) throws
            // on a prefab with fewer children.
            TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
            touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
        }
		//CIRCLE
		else if (objType == (int)Shapes.Circle)
		{
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Circle";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//TRIANGLE
		else if (objType == (int)Shapes.Triangle)
		{
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Triangle";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//BEAM
		else if (objType == (int)Shapes.Beam)
		{
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Beam";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//LOG
		else if (objType == (int)Shapes.Log) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Log";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//RAIL
		else if (objType == (int)Shapes.Rail) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Rail";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//ARROW GUN
		else if (objType == (int)Shapes.ArrowGun) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Arrow Gun";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//HARPOON GUN
		else if (objType == (int)Shapes.HarpoonGun) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Harpoon Gun";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//LANDMINE
		else if (objType == (int)Shapes.Landmine) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Landmine";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//SPIKES
		else if (objType == (int)Shapes.Spikes) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Spikes";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//WRECKING BALL
		else if (objType == (int)Shapes.WreckingBall) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Wrecking Ball";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//BOOST PAD
		else if (objType == (int)Shapes.Boost) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Boost";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//FAN
		else if (objType == (int)Shapes.Fan) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Fan";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//BOOST RAILS
		else if (objType == (int)Shapes.BoostPlatform) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Boost Platform";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//BUILDING A
		else if (objType == (int)Shapes.BuildingA) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Building A";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//BUILDING B
		else if (objType == (int)Shapes.BuildingB) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Building B";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//GLASS
		else if (objType == (int)Shapes.Glass) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Glass";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//SOCCER BALL
		else if (objType == (int)Shapes.SoccerBall) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Soccer Ball";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//TRASH CAN
		else if (objType == (int)Shapes.TrashCan) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Trash Can";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		//FINISHING PAD
		else if (objType == (int)Shapes.FinishingPad) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Finishing Pad";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		else if (objType == (int)Shapes.WaterBottle) {
			GameObject n = (GameObject)Instantiate(objPrefabs[objType]);
			n.name = "Bottle";
			n.SetActive(true);
			n.transform.position = new Vector3(-2.35f, 0.3f, n.transform.position.z);
			TouchObject touchObject = n.transform.GetChild(1).GetComponent<TouchObject>();
			touchObject.StartUp(false);
			touchObject.objectType = objType;
			return n.transform.GetChild (1).gameObject;
		}
		


		return null;
    }
		
	public void Won() {
		StartCoroutine (WonMenu());
	}
	/// <summary>
	/// Marks the win at once and waits 1.9 scaled seconds. It then freezes play and audio, hides
	/// the pause and timer panels, and shows the win panel with the final time.
	/// </summary>
	IEnumerator WonMenu() {
		hasWon = true;
		yield return new WaitForSeconds (1.9f);
		inPause = true;
		AudioListener.pause = true;
		pauseBox.SetActive (false);
		timerBox.SetActive (false);
		// Whole seconds come from gameTimePassed, and hundredths from the fraction of milliTime,
		// which holds the play time of the last counted frame. For example, 75.37 shows "75.37".
		// Minutes are folded into seconds, so hours are not shown.
		TimeSpan t = new TimeSpan (0, 0, (int)gameTimePassed);
		float milliseconds = milliTime - Mathf.Floor (milliTime);
		milliseconds = Mathf.Floor (milliseconds * 1000);
		gameTime.text = "Your time was: " + string.Format ("{0:00}.{1:00}", (t.Seconds + t.Minutes * 60), (int)(milliseconds / 10));
		congratsContainer.SetActive (true);
		Time.timeScale = 0.0001f;
	}

	void Update() {
		// The timer runs only while the rider is not resting and no win is recorded. Example: a
		// gameTimePassed of 3.059 gives 3 whole seconds and 59 thousandths, floored to 5
		// hundredths, so the HUD shows "03.05". Minutes are folded into seconds but hours are
		// dropped, so 3,700 seconds shows as "100".
		if (!current.resting && !hasWon) {
			gameTimePassed += Time.deltaTime;
			milliTime = gameTimePassed;
			TimeSpan t = new TimeSpan (0, 0, (int)gameTimePassed);
			float milliseconds = milliTime - Mathf.Floor (milliTime);
			milliseconds = Mathf.Floor (milliseconds * 1000);
			time.text = string.Format ("{0:00}.{1:00}", (t.Seconds + t.Minutes*60), (int)(milliseconds/10));
		}

		UIHandler ();
		// While the rider is out of bounds, not spiked and not resting, a new EndScreen starts on
		// every frame. Each one calls PressedPause 4.5 scaled seconds later; once the first has
		// paused, the inPause check makes the later calls return without effect.
		if (current.outOfBounds && !current.spiked && !current.resting) {
			StartCoroutine (EndScreen ());
		}
	}

	public IEnumerator EndScreen() {
		yield return new WaitForSeconds (4.5f);
		PressedPause ();
	}

	/// <summary>
	/// Keeps the rating box between 1 and 5 on every frame, even while paused: "0" becomes "1" and
	/// "12" becomes "5". Text that is not a whole number is left alone. The control tints are
	/// skipped while paused, so they keep their last colors.
	/// </summary>
	void UIHandler() {
		//Ratefield clamp between 1 and 5
		int rating;
		if (ratingField.text != string.Empty && int.TryParse (ratingField.text, out rating)) {
			rating = Mathf.Clamp (rating, 1, 5);
			ratingField.text = "" + rating;
		}
		if (inPause) {
			return;
		}
		if (touchingLeftRotate) {
			leftRotateImage.color = downColor;
		}
		else {
			leftRotateImage.color = upColor;
		}
		if (touchingRightRotate) {
			rightRotateImage.color = downColor;
		}
		else {
			rightRotateImage.color = upColor;
		}
		if (touchingLeftArrow) {
			leftArrowImage.color = downColor;
		}
		else {
			leftArrowImage.color = upColor;
		}
		if (touchingRightArrow) {
			rightArrowImage.color = downColor;
		}
		else {
			rightArrowImage.color = upColor;
		}
	}

	/// <summary>
	/// Hooks for the four on-screen controls. UIHandler tints each control downColor while its flag
	/// is true and upColor otherwise.
	/// </summary>
	public void TouchLeftRotate(bool down) {
		touchingLeftRotate = down;
	}
	public void TouchRightRotate(bool down) {
		touchingRightRotate = down;
	}
	public void TouchLeftArrow(bool down) {
		touchingLeftArrow = down;
	}
	public void TouchRightArrow(bool down) {
		touchingRightArrow = down;
	}
}
