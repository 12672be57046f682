/*
 * Runs an online level browser screen. It fetches pages of level listings from a server into the
 * shared list Settings.levelArray and shows nine of them at a time in fixed UI boxes. It also
 * opens a play menu for a chosen level, downloads or saves that level's data to disk, and runs the
 * login, register and search dialogs. Box slot i on page p maps to list index i + p*9.
 * GrabLevelData appends parsed rows to the list, and UpdateLevelFields then redraws the boxes and
 * arrows. The updatingLevelData flag blocks overlapping fetches, paging and sorting, while search,
 * clear and refresh replace the list and reset the flag before fetching again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;
using System.IO;

public class LevelBrowser : MonoBehaviour
{
	public GameObject saveButton;
	/// <summary>
	/// UpdateLevelFields and isBlank index slots 0 to 8. Each box needs Text children at positions
	/// 1 to 4 and a rating Image at position 6.
	/// </summary>
	public GameObject[] levelBoxes;
	public GameObject nextArrow;
	public GameObject prevArrow;
	/// <summary>
	/// Five header images, one per sort column. UpdateSorters highlights one of them and flips it
	/// for descending order.
	/// </summary>
	public Image[] sorters;
	/// <summary>
	/// Set when a fetch starts and cleared only by a successful response, PressedInternetExit,
	/// refresh or a new search. While it is true, fetches, paging and sorting are refused.
	/// </summary>
	public bool updatingLevelData = false;
	public GameObject topBar;
	public GameObject playMenu;
	public bool inPlayMenu = false;
	public Level selectedLevel;
	/// <summary>
	/// Ten sprites in half-star steps, where index k stands for (k+1)/2 stars, so index 6 is 3.5
	/// stars.
	/// </summary>
	public Sprite[] ratingStars;
	public GameObject noInternet;
	public Text page;
	public GameObject fetchingLevels;
	public GameObject downloadingLevelData;
	public Text downloadingText;
	public GameObject savingLevel;

	/// <summary>
	/// Set by PressedFilter so the next GrabLevelData starts a new list instead of appending rows
	/// sorted the old way.
	/// </summary>
	public bool needsRefresh = false;

	public MenuHandler menuHandler;

	//Offline Mode
	public GameObject offlineMode;

	//Login System

	public Image loginButton;
	/// <summary>
	/// While true, OpenLevel, PressedPlay, PressedFilter and paging do nothing.
	/// </summary>
	public bool inLoginMenu = false;
	public GameObject loginMenu;
	public GameObject loginMenuLogin;
	public GameObject loginMenuRegister;
	public GameObject loginMenuLoginForm;
	public GameObject loginMenuLoggingIn;
	public InputField registerUsernameField;
	public InputField registerPasswordField;
	public InputField loginUsernameField;
	public InputField loginPasswordField;
	public Text loggingInText;

	//Search
	public GameObject searchMenu;
	public bool inSearchMenu = false;
	public InputField searchInput;
	public Text searchByText;

	//Saving Level
	private IEnumerator SaveThisLevel ()
	{
		// Downloads the selected level again by localName, rewrites its header record from the
		// listing's fields (keeping only the background from the server copy), and stores the
		// result as Base64 text in SavedLevels.
		if (Settings.offlineMode)
			yield break;
		
		savingLevel.SetActive(true);
		WWWForm form = new WWWForm();
		form.AddField("unique", selectedLevel.localName);

		WWW download = new WWW(Settings.host + "account/getlevel.pl", form);
		
		yield return download;

		try{
			// On a network error only the download panel is reset. The saving panel is hidden
			// after the try block.
			if (!string.IsNullOrEmpty(download.error)) {
				downloadingLevelData.SetActive(false);
				downloadingText.text = "Downloading Level Data...";
			} else {
				downloadingLevelData.SetActive(false);
				downloadingText.text = "Downloading Level Data...";
				string byteString = download.text;

				// The reply is Base64 of ASCII text. Records are split by ';', and the first
				// record holds comma-separated name:value pairs.
				byte[] levelBytes = Convert.FromBase64String(byteString);
				string levelText = System.Text.Encoding.ASCII.GetString(levelBytes);

				string[] lines = levelText.Split(';');

				string[] infoSplit = lines[0].Split(',');
				// Reads the sixth header pair and keeps the text after its first ':', so
				// "Background:3" yields "3". A header with fewer than six pairs throws and is
				// handled by the catch below.
				selectedLevel.backgroundId = infoSplit[5].Split(':')[1];

				// Rebuilds the header in the same seven-pair order, filling in name, description,
				// play count, playable character, creator and version from the listing's Level
				// object.
				lines[0] = "Title:"+ selectedLevel.name + ",Description:"+ selectedLevel.description +",Playcount:"+ selectedLevel.playCount +",Playable:"+ selectedLevel.playableCharacter +",Creator:"+ selectedLevel.creator +",Background:"+ selectedLevel.backgroundId +",Version:"+ selectedLevel.version;

				// Rejoins the records with ';' but no trailing separator, so the record count is
				// unchanged.
				string allLines = string.Empty;
	            for (int i = 0; i < lines.Length; i++) {
					allLines += lines[i];
	                if(i != lines.Length - 1){
						allLines += ";";
					}
	            }

				byte[] DataBytes = System.Text.Encoding.ASCII.GetBytes(allLines);
				byteString = Convert.ToBase64String(DataBytes);
				// A name that would leave SavedLevels gives null. The exception thrown for it goes
				// to the same catch as any parse failure.
				string path = LevelFilePath("SavedLevels", selectedLevel.localName);
				if (path == null)
					throw new IOException("Invalid level name: " + selectedLevel.localName);
				File.WriteAllText(path, byteString);
				// The level now has a local copy, so the save button is hidden, matching the file
				// check in OpenLevel.
				saveButton.SetActive(false);
			}
		}catch(Exception ex){
			// Any Base64, parsing or file failure is only logged, and the screen returns to the
			// Main menu.
			Debug.Log(ex.Message);
			menuHandler.StartCoroutine(menuHandler.UpdateMenu("Main"));
		}
		// Runs after success and after a caught failure alike, because the catch does not rethrow.
		savingLevel.SetActive(false);
	}
	//Builds the path of a level file inside the given data folder, or null if the name leaves that folder
	private static string LevelFilePath(string folder, string name) {
		// GetFullPath resolves ".." segments, so a name such as "../x" resolves outside the folder
		// and fails the prefix test below.
		string baseDir = Path.GetFullPath(Path.Combine(Application.persistentDataPath, folder));
		string full = Path.GetFullPath(Path.Combine(baseDir, name));
		// A trailing separator is added before the test so a sibling folder whose name only starts
		// with the same text, like "SavedLevelsX", does not pass. The comparison is
		// case-sensitive.
		string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
		if (!full.StartsWith(prefix, StringComparison.Ordinal))
			return null;
		return full;
	}
	//Updating the page text
	public void UpdatePageText(){
		// currentPage is zero-based, so page 0 is shown as "Page 1".
		page.text = "Page " + (Settings.currentPage + 1);
	}
	//Opening the level to edit info about it + Play
	public void OpenLevel(string id){
		// id is the clicked box's one-based slot number as text. int.Parse throws if it is not
		// numeric.
		if (Settings.offlineMode) 
			return;
		
		if (inLoginMenu)
			return;
			
		// Stored so Start can reopen this play menu when the scene loads again after playing.
		Settings.currentlyOpenLevel = id;
		Settings.GetSeamless().ClickSound();
		int newId = (int.Parse(id) - 1);
		if(Settings.levelArray.Count <= newId) {
			return;
		}
		page.gameObject.SetActive(false);
		// The list index adds the page offset. For example, box "3" on page 1 gives 2 + 9 = index
		// 11.
		if(Settings.levelArray.Count > newId + (Settings.currentPage * 9)){
			selectedLevel = Settings.levelArray.ElementAt(newId + (Settings.currentPage * 9));
		}
		if(selectedLevel == null) {
			return;
		}
		inPlayMenu = true;
		nextArrow.SetActive(false);
		prevArrow.SetActive(false);
		topBar.SetActive(false);
		//Offline Level
		if(Settings.isUpgraded){
			// The save button appears only for upgraded users, and only when the level has no file
			// in SavedLevels or LocalLevels.
			if(!File.Exists(Application.persistentDataPath + "/SavedLevels/" + selectedLevel.localName) && /*if it isnt saved*/ !File.Exists(Application.persistentDataPath + "/LocalLevels/" + selectedLevel.localName) /*and if it isnt an offline level*/) {
				saveButton.SetActive(true);
			}else{
				saveButton.SetActive(false);
			}
		}else{
			saveButton.SetActive(false);
		}
		//For displaying what happens on the level browser scene when we open up a level
		foreach (GameObject obj in levelBoxes) {
			obj.SetActive(false);
		}
		// The playable-character text is written only for value 1; for other values the child
		// keeps its previous text.
		if(selectedLevel.playableCharacter == 1){
			// Children are addressed by position in the playMenu hierarchy, so reordering those
			// children changes which text each line writes.
			playMenu.transform.GetChild(4).GetComponent<Text>().text = "Playable Character: Any";
		}
		//Updating the selectedLevel settings with the selectedLevel settings
		playMenu.transform.GetChild(5).GetComponent<Text>().text = selectedLevel.name;
		// "#,##0" groups thousands, so 12345 shows as "12,345" in cultures that use a comma
		// separator.
		playMenu.transform.GetChild(6).GetComponent<Text>().text = "Play count: " + selectedLevel.playCount.ToString("#,##0");
		playMenu.transform.GetChild(8).GetComponent<Text>().text = selectedLevel.description;
		playMenu.transform.GetChild(9).GetComponent<Text>().text = "By: <color=#3487c9>" + selectedLevel.creator + "</color>";
		playMenu.transform.GetChild(10).GetComponent<Text>().text = "Rating: <color=#FF7E7AFF>" + selectedLevel.rating + "</color>";
		playMenu.SetActive(true);
	}
	//Updating the level information + play count is done in GrabLevelData()
	//Heads back to Menu
	public void PressedBackToMenu(){
		Settings.GetSeamless().ClickSound();
		menuHandler.StartCoroutine(menuHandler.UpdateMenu("Main"));
	}
	public void PressedPlay(){
		if (Settings.offlineMode)
			return;
		
		if (inLoginMenu)
			return;
		Settings.GetSeamless().ClickSound();
		// These static fields tell the Game scene this is an online play, not a test.
		// localLevelName is also the file name GetLevelData looks for.
		LevelEditorUI.playIsTest = false;
		LevelEditorUI.playIsOnline = true;
		LevelEditorUI.localLevelName = selectedLevel.localName;
		StartCoroutine(GetLevelData());
	}

	//Login System
	public void PressedLogin(){
		if (Settings.loggedIn)
			return;
		if (Settings.offlineMode)
			return;
		Settings.GetSeamless().ClickSound();
		inLoginMenu = true;
		loginMenu.SetActive(true);
		loginMenuLogin.SetActive(true);

	}
	/// <summary>
	/// id comes from the dialog's buttons. Any value other than the four handled here does nothing.
	/// </summary>
	public void PressedLoginButton(string id){
		if(id == "Register"){
			Settings.GetSeamless().ClickSound();
			loginMenuLogin.SetActive(false);
			loginMenuRegister.SetActive(true);
			return;
		}
		if(id == "Login"){
			Settings.GetSeamless().ClickSound();
			loginMenuLogin.SetActive(false);
			loginMenuLoginForm.SetActive(true);
			return;
		}
		if(id == "RegisterSubmit"){
			Settings.GetSeamless().ClickSound();
			// If either field is empty, the form stays open without any message.
			if(registerUsernameField.text.Length > 0 && registerPasswordField.text.Length > 0){
				loginMenuRegister.SetActive(false);
				loginMenuLoggingIn.SetActive(true);
				// Started by name, so this coroutine can also be stopped by name.
				StartCoroutine("RegisterSubmitter");
			}
			return;
		}
		if(id == "LoginSubmit"){
			Settings.GetSeamless().ClickSound();
			if(loginUsernameField.text.Length > 0 && loginPasswordField.text.Length > 0){
				loginMenuLoginForm.SetActive(false);
				loginMenuLoggingIn.SetActive(true);
				StartCoroutine("LoginSubmitter");
			}
			return;
		}
	}

	public IEnumerator RegisterSubmitter(){
		loggingInText.text = "Attempting to Register...";
		//Register
		WWWForm form = new WWWForm();
		form.AddField("user", registerUsernameField.text);
		form.AddField("pass", registerPasswordField.text);
		WWW download = new WWW(Settings.host + "account/register.pl", form);
		//Get the download
		yield return download;
		//what type of response did we get from the server
		if(!string.IsNullOrEmpty(download.error)) {
			loggingInText.text = "Error reaching register server";
		}else{
			// The server's reply text is shown as-is and is compared below to decide the outcome.
			loggingInText.text = download.text;
		}

		// The pause leaves the message readable before the panels switch.
		yield return new WaitForSeconds(1.5f);
		// Success is decided only by this exact reply text. An error message or any other reply
		// returns the user to the register form.
		if(loggingInText.text == "Successfully created account."){
			loginMenuLoggingIn.SetActive(false);
			loginMenuRegister.SetActive(false);
			loginMenuLogin.SetActive(true);
		}else{
			loginMenuLoggingIn.SetActive(false);
			loginMenuRegister.SetActive(true);
		}
	}

	public IEnumerator LoginSubmitter(){
		loggingInText.text = "Attempting to Login...";
		WWWForm form = new WWWForm();
		form.AddField("user", loginUsernameField.text);
		form.AddField("pass", loginPasswordField.text);
		WWW download = new WWW(Settings.host + "account/login.pl", form);
		//Get the download
		yield return download;
		//what type of response did we get from the server
		if(!string.IsNullOrEmpty(download.error)) {
			loggingInText.text = "Error reaching login server";
		}else{
			loggingInText.text = download.text;
		}
		//If Successful login
		yield return new WaitForSeconds(1.5f);
		// Only this exact reply counts as a login. The entered username and password are then kept
		// in Settings.
		if(loggingInText.text == "Logged in successfully."){
			Settings.loggedIn = true;
			Settings.username = loginUsernameField.text;
			Settings.password = loginPasswordField.text;
			loginMenuLoggingIn.SetActive(false);
			loginMenuLoginForm.SetActive(false);
			// Alpha 0.19 dims the login button, the same value Start uses when already logged in.
			loginButton.color = new Color(loginButton.color.r, loginButton.color.g, loginButton.color.b, 0.19f);
			ExitLogin();
		}else{
			// Any other reply clears the stored credentials and reopens the login form.
			Settings.loggedIn = false;
			Settings.username = string.Empty;
			Settings.password = string.Empty;
			loginMenuLoggingIn.SetActive(false);
			loginMenuLoginForm.SetActive(true);
		}
	}

	public void ExitLogin(){
		Settings.GetSeamless().ClickSound();
		inLoginMenu = false;
		loginMenu.SetActive(false);
		loginMenuLogin.SetActive(false);
		loginMenuLoggingIn.SetActive(false);
		loginMenuRegister.SetActive(false);
		loginMenuLoginForm.SetActive(false);
	}

	public IEnumerator GetLevelData(){
		if (Settings.offlineMode)
			yield break;
		// The chosen Level is handed to the Game scene through this static field.
		LevelEditorUI.currentLevel = selectedLevel;
		//Local check for level if found play it
		if ((LevelEditorUI.currentLevel.featured  && !File.Exists(Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName)) || (!LevelEditorUI.currentLevel.featured && !File.Exists(Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName))){
			downloadingLevelData.SetActive(true);
			downloadingText.text = "Downloading Level Data...";
			WWWForm form = new WWWForm();
			form.AddField("unique", LevelEditorUI.localLevelName);
			WWW download = new WWW(Settings.host + "account/getlevel.pl", form);
			
			yield return download;
			if (!string.IsNullOrEmpty(download.error)) {
				downloadingText.text = "Could not connect to server...";
				// A failed connection shows its message for 0.8 seconds and leaves the user on the
				// play menu.
				yield return new WaitForSeconds(0.8f);
				downloadingLevelData.SetActive(false);
				downloadingText.text = "Downloading Level Data...";
			} else {
				downloadingLevelData.SetActive(false);
				downloadingText.text = "Downloading Level Data...";
				// The reply is written as received, still Base64, without the header rewrite that
				// SaveThisLevel does.
				string byteString = download.text;
				//Save the downloaded data to our saved/temp folder
				string path = string.Empty;
				if (LevelEditorUI.currentLevel.featured) {
					path = LevelFilePath("SavedLevels", LevelEditorUI.localLevelName);
				} else if (!LevelEditorUI.currentLevel.featured) {
					path = LevelFilePath("TempLevels", LevelEditorUI.localLevelName);
				}
				// A name rejected by LevelFilePath ends the coroutine with the download panel
				// already hidden and no scene change.
				if (path == null)
					yield break;

				File.WriteAllText(path, byteString);
				Application.LoadLevel("Game");
			}
		}else{
			downloadingLevelData.SetActive(false);
			downloadingText.text = "Downloading Level Data...";
			// Waits one frame before the scene load.
			yield return 0;
			Application.LoadLevel("Game");
		}
	}

	//Exiting the play menu
	public void PressedExit() {
		// Offline, the play menu closes without a click sound.
		if (!Settings.offlineMode)
			Settings.GetSeamless().ClickSound();
		page.gameObject.SetActive(true);
		inPlayMenu = false;
		// Brings back the arrows that OpenLevel hid, based on the current list and page.
		UpdateArrows();
		topBar.SetActive(true);
		foreach (GameObject obj in levelBoxes) {
			obj.SetActive(true);
		}
		playMenu.SetActive(false);
		// Clearing selectedLevel means SaveThisLevel needs a level opened again before it is used.
		selectedLevel = null;
	}

	public void PressedInternetExit() {
		// A failed fetch leaves updatingLevelData true, so closing this notice is what unlocks
		// paging, sorting and later fetches.
		updatingLevelData = false;
		noInternet.SetActive(false);
	}

	public IEnumerator GrabLevelData() {
		if (Settings.offlineMode)
			yield break;
		
		// A call made while another fetch is in progress returns at once.
		if(updatingLevelData) 
			yield break;
		
		updatingLevelData = true;
		fetchingLevels.SetActive(true);
		noInternet.SetActive(false);
		// A new list is made on first use or after a sort change. Otherwise rows are appended
		// after the pages already held, so the list must hold exactly the earlier pages for
		// indices to match the boxes.
		if(Settings.levelArray == null || needsRefresh)
		{
			Settings.levelArray = new List<Level>();
			needsRefresh = false;
		}
		//Load the saved/uploaded levels
		//Prepare our request to grab the level data
		WWWForm form = new WWWForm();
		form.AddField("sort", Settings.sortId);
		// The server offset is the first row of the page, so page 2 asks from row 18.
		form.AddField("off", Settings.currentPage * 9);
		// Search terms are sent only when a keyword is set; an empty keyword lists all levels.
		if(Settings.searchKeyword != string.Empty){
			form.AddField("search", Settings.searchKeyword);
			form.AddField("type", Settings.searchBy);
		}

		// The list reference is kept so that, after the wait, a replaced list can be detected.
		List<Level> fetchList = Settings.levelArray;
		WWW download = new WWW(Settings.host + "account/grablevelsnewnew.pl", form);
		//Get the download
		yield return download;
		// A search or refresh made while this request waited replaced the list; the newer fetch
		// fills it.
		if(Settings.levelArray != fetchList)
			yield break;
		//what type of response did we get from the server

		if(!string.IsNullOrEmpty(download.error)) {
			// The flag stays true on error, so fetching and paging stay locked until the notice is
			// closed, a refresh is pressed or a new search is made.
			noInternet.SetActive(true);
		} else {
			string levels = download.text;
			//Spliting the levels into single objects
			//the \n separates level elements server side
			List<string> levelSplit = levels.Split("\n"[0]).ToList();
			// List.Remove drops only the first empty entry, such as the one left after a trailing
			// newline.
			levelSplit.Remove(string.Empty);
			foreach(string levelString in levelSplit){
				//This splits the level elements
				//,, will be an empty level element
				//, separates the level element values server side
				string[] levelStringSplit = levelString.Split(',');
				// Rows with fewer than nine comma fields are logged and skipped. A non-numeric
				// field 4 or 5 makes int.Parse throw, which ends the coroutine before the flag is
				// cleared or the panel hidden.
				if(levelStringSplit.Length > 8)
				{
					// Field 7 keeps only the text before its first space, so "a b" becomes "a".
					Settings.levelArray.Add(new Level(levelStringSplit[6], levelStringSplit[0], string.Empty, int.Parse(levelStringSplit[5]), levelStringSplit[2], int.Parse(levelStringSplit[4]), levelStringSplit[1], "0", true, levelStringSplit[3], levelStringSplit[7].Split(' ')[0], false, levelStringSplit[8]));
				}else{
					Debug.Log(levelString);
				}
			}
			updatingLevelData = false;
		}
		// Runs after both success and error, so the boxes and arrows always show the list as it is
		// now.
		UpdateLevelFields();
		fetchingLevels.SetActive(false);
	}

	public void UpdateLevelFields(){
		//Clear level stats
		for (int i = 0; i < 9; i++) {
			levelBoxes[i].transform.GetChild(1).gameObject.GetComponent<Text>().text = string.Empty;
			levelBoxes[i].transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Empty;
			levelBoxes[i].transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Empty;
			levelBoxes[i].transform.GetChild(4).gameObject.GetComponent<Text>().text = string.Empty;
			levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color = new Color(levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.r,
			                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.g,
			                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.b,
			                                                                                       0f);
			levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().sprite = null;
		}
		for (int i = 0; i < 9; i++) {
			Level getLevel = null;
			// Slot i reads list index i + page*9. A short last page leaves the remaining slots
			// blank.
			if(Settings.levelArray.Count > i + (Settings.currentPage * 9)){
				getLevel = Settings.levelArray[i + (Settings.currentPage * 9)];
			}
			if(getLevel != null){
				levelBoxes[i].transform.GetChild(1).gameObject.GetComponent<Text>().text = getLevel.name;
				levelBoxes[i].transform.GetChild(2).gameObject.GetComponent<Text>().text = getLevel.creator;
				levelBoxes[i].transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Empty + getLevel.playCount.ToString("#,##0");
				levelBoxes[i].transform.GetChild(4).gameObject.GetComponent<Text>().text = getLevel.date;
				// An empty or "0" rating hides the star image with alpha 0. Other values make it
				// fully visible.
				if(getLevel.rating == string.Empty || getLevel.rating == "0"){
					levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color = new Color(levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.r,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.g,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.b,
					                                                                                       0f);
				}else{
					levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color = new Color(levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.r,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.g,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.b,
					                                                                                       1f);
				}
				// The sprite is assigned even when hidden; GetStar returns the first sprite for
				// ratings it cannot parse or place.
				levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().sprite = GetStar(getLevel.rating);
			}
		}
		UpdateArrows();

	}

	/// <summary>
	/// Fills the boxes the same way as UpdateLevelFields' second pass, but does not blank the
	/// others. It returns true when the current page has no entries, that is when the list holds no
	/// more than page*9 rows.
	/// </summary>
	public bool isBlank(){
		bool isBlank = true;
		for (int i = 0; i < 9; i++) {
			Level getLevel = null;
			if(Settings.levelArray.Count > i + (Settings.currentPage * 9)){
				// For example, with 9 rows held and page 1 shown, indices 9 to 17 are all missing,
				// so the result is true and callers fetch.
				getLevel = Settings.levelArray[i + (Settings.currentPage * 9)];
			}
			if(getLevel != null){
				isBlank = false;
				levelBoxes[i].transform.GetChild(1).gameObject.GetComponent<Text>().text = getLevel.name;
				levelBoxes[i].transform.GetChild(2).gameObject.GetComponent<Text>().text = getLevel.creator;
				levelBoxes[i].transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Empty + getLevel.playCount.ToString("#,##0");
				levelBoxes[i].transform.GetChild(4).gameObject.GetComponent<Text>().text = getLevel.date;
				if(getLevel.rating == string.Empty || getLevel.rating == "0"){
					levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color = new Color(levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.r,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.g,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.b,
					                                                                                       0f);
				}else{
					levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color = new Color(levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.r,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.g,
					                                                                                       levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().color.b,
					                                                                                       1f);
				}
				levelBoxes[i].transform.GetChild(6).gameObject.GetComponent<Image>().sprite = GetStar(getLevel.rating);
			}
		}
		return isBlank;
	}

	public void UpdateArrows(){
		// Next is shown when the list holds at least a full current page. With exactly 9 rows on
		// page 0 it appears even if the server has no more, and pressing it fetches.
		if(Settings.levelArray.Count >= 9 + (Settings.currentPage * 9)){
			nextArrow.SetActive(true);
		}else{
			nextArrow.SetActive(false);
		}
		// Previous is shown on any page after the first.
		if(Settings.currentPage > 0){
			prevArrow.SetActive(true);
		}else{
			prevArrow.SetActive(false);
		}
		UpdatePageText();
	}

	public Sprite GetStar(string ratingString) {
		float rating;
		// Parsed with the invariant culture, so "3.5" is read the same on any device locale.
		// Unparseable text gives the first sprite.
		if(!float.TryParse(ratingString, NumberStyles.Float, CultureInfo.InvariantCulture, out rating)) {
			return ratingStars[0];
		}
		// Rounds to the nearest half star. For example, 3.7 becomes 7.4, then 7, then 3.5, giving
		// index 6. Mathf.Round sends halves to even, so 3.25 becomes 6.5, then 6, then 3.0.
		rating *= 2.0f;
		rating = Mathf.Round(rating);
		rating /= 2.0f;

		// Each half step from 0.5 to 5 maps to index rating*2 - 1.
		if(rating == 0.5f) {
			return ratingStars[0];
		}
		if(rating == 1f) {
			return ratingStars[1];
		}
		if(rating == 1.5f) {
			return ratingStars[2];
		}
		if(rating == 2f) {
			return ratingStars[3];
		}
		if(rating == 2.5f) {
			return ratingStars[4];
		}
		if(rating == 3f) {
			return ratingStars[5];
		}
		if(rating == 3.5f) {
			return ratingStars[6];
		}
		if(rating == 4f) {
			return ratingStars[7];
		}
		if(rating == 4.5f) {
			return ratingStars[8];
		}
		if(rating == 5f) {
			return ratingStars[9];
		}
		// Values outside 0.5 to 5, including 0, negatives and anything above 5, fall back to the
		// first sprite.
		return ratingStars[0];
	}
	//Search

	public void PressedSearch(){
		if (Settings.offlineMode)
			return;
		
		Settings.GetSeamless().ClickSound();
		inSearchMenu = true;
		// The dialog opens showing the current keyword and search field.
		searchInput.text = Settings.searchKeyword;
		searchByText.text = "Search by: " + Settings.searchBy;
		searchMenu.SetActive(true);
	}

	public void ExitSearch(){
		Settings.GetSeamless().ClickSound();
		inSearchMenu = false;
		searchMenu.SetActive(false);
	}

	public void SearchKeyword(){
		if (Settings.offlineMode)
			return;
		
		// Empty input is ignored here; ClearKeyword is the way to drop a search.
		if(searchInput.text != string.Empty){
			Settings.GetSeamless().ClickSound();
			Settings.searchKeyword = searchInput.text;
			inSearchMenu = false;
			Settings.currentPage = 0;
			searchMenu.SetActive(false);
			// The cached list is emptied and the boxes are blanked before the new search runs. A
			// fetch still waiting for the old query then drops its rows, so results are not mixed.
			Settings.levelArray = new List<Level>();
			UpdateLevelFields();
			// The flag is reset so the new fetch is not refused by an older one still waiting.
			// That older fetch stops once it finds the list replaced.
			updatingLevelData = false;
			StartCoroutine(GrabLevelData());
		}
	}

	public void ClearKeyword(){
		if (Settings.offlineMode)
			return;
		
		Settings.GetSeamless().ClickSound();
		// With the keyword empty, GrabLevelData sends no search fields, so the full listing
		// returns from page 0.
		Settings.searchKeyword = string.Empty;
		inSearchMenu = false;
		Settings.currentPage = 0;
		searchMenu.SetActive(false);
		Settings.levelArray = new List<Level>();
		UpdateLevelFields();
		updatingLevelData = false;
		StartCoroutine(GrabLevelData());
	}

	public void NextSearchBy(){
		Settings.GetSeamless().ClickSound();
		// Only two search fields exist, so this toggles between them. Any other stored value is
		// left unchanged.
		if(Settings.searchBy == "Title"){
			Settings.searchBy = "Author";
		}else if(Settings.searchBy == "Author"){
			Settings.searchBy = "Title";
		}
		searchByText.text = "Search by: " + Settings.searchBy;
	}

	public void PrevSearchBy(){
		Settings.GetSeamless().ClickSound();
		// Behaves the same as NextSearchBy, since stepping back through two values is the same as
		// stepping forward.
		if(Settings.searchBy == "Title"){
			Settings.searchBy = "Author";
		}else if(Settings.searchBy == "Author"){
			Settings.searchBy = "Title";
		}
		searchByText.text = "Search by: " + Settings.searchBy;
	}

	public void PressedRefresh(){
		if (Settings.offlineMode)
			return;
		
		Settings.GetSeamless().ClickSound();
		updatingLevelData = false;
		noInternet.SetActive(false);
		// The current page is fetched again in place of the rows already held for it.
		Settings.levelArray = Settings.levelArray.Take(Settings.currentPage * 9).ToList();
		StartCoroutine(GrabLevelData());
	}

	public void SaveLevel(){
		Settings.GetSeamless().ClickSound();
		// The click sound plays even in offline mode, though SaveThisLevel itself does nothing
		// offline.
		StartCoroutine(SaveThisLevel());
	}

	public void Start() {
		// In offline mode the list is emptied back to its first page and an open play menu is
		// closed, so no online data is shown.
		if(Settings.offlineMode) {
			Settings.levelArray = new List<Level>();
			Settings.currentPage = 0;
			offlineMode.SetActive(true);
			if(inPlayMenu) {
				PressedExit();
			}
			UpdateLevelFields();
		} else {
			offlineMode.SetActive(false);
			UpdateSorters();
			UpdateLevelFields();
			// A non-empty id reopens the play menu the user had open before leaving for the Game
			// scene.
			if(Settings.currentlyOpenLevel != string.Empty){
				OpenLevel(Settings.currentlyOpenLevel);
			}
		}
		if(Settings.loggedIn || Settings.offlineMode){
			// The login button is dimmed when logging in is not possible; 0.54 is its normal look.
			loginButton.color = new Color(loginButton.color.r, loginButton.color.g, loginButton.color.b, 0.19f);
		}else{
			loginButton.color = new Color(loginButton.color.r, loginButton.color.g, loginButton.color.b, 0.54f);
		}

		// isBlank also fills the boxes. A fetch starts only when the current page has no cached
		// rows, so coming back to the scene reuses the list.
		if(isBlank()){
			StartCoroutine(GrabLevelData());
		}
	}
	
	//Filters
	public void PressedFilter (string id) {
		if (Settings.offlineMode)
			return;
		
		if (inLoginMenu)
			return;
		//Exit if we're updating level data to prevent bugs
		if(updatingLevelData == true)
			return;
		
		Settings.GetSeamless().ClickSound();
		//Reset to page 1 when we change the sorting type
		Settings.currentPage = 0;
		// Each column owns a pair of sortIds. The first press picks the even id, and pressing
		// again toggles to the odd one: for Title, any value except 2 becomes 2, and 2 becomes 1.
		if (id == "Title") {
			if (Settings.sortId == 2) {
				Settings.sortId = 1;
			} else {
				Settings.sortId = 2;
			}
		} else if (id == "Author") {
			if (Settings.sortId == 4) {
				Settings.sortId = 3;
			} else {
				Settings.sortId = 4;
			}
		} else if (id == "Rating") {
			if (Settings.sortId == 6) {
				Settings.sortId = 5;
			} else {
				Settings.sortId = 6;
			}
		} else if (id == "PlayCount") {
			if (Settings.sortId == 8) {
				Settings.sortId = 7;
			} else {
				Settings.sortId = 8;
			}
		} else if (id == "Date") {
			if (Settings.sortId == 10) {
				Settings.sortId = 9;
			} else {
				Settings.sortId = 10;
			}
		}
		UpdateSorters();
		// Makes GrabLevelData discard the cached rows. An unknown id still refetches with the
		// unchanged sort.
		needsRefresh = true;
		StartCoroutine(GrabLevelData());
	}
	
	//Updating filters
	public void UpdateSorters() {
		// All headers are dimmed to 0.1 and set upright first, so only the active one stands out.
		foreach (Image sort in sorters) {
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.1f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		}
		// sortId n highlights column (n-1)/2 at alpha 0.7. Odd ids stay upright and even ids are
		// turned 180 degrees. Values outside 1 to 10 leave every header dimmed.
		if (Settings.sortId == 1) {
			Image sort = sorters[0];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		} else if (Settings.sortId == 2) {
			Image sort = sorters[0];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 180f);
		} else if (Settings.sortId == 3) {
			Image sort = sorters[1];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		} else if (Settings.sortId == 4) {
			Image sort = sorters[1];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 180f);
		} else if (Settings.sortId == 5) {
			Image sort = sorters[2];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		} else if (Settings.sortId == 6) {
			Image sort = sorters[2];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 180f);
		} else if (Settings.sortId == 7) {
			Image sort = sorters[3];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		} else if (Settings.sortId == 8) {
			Image sort = sorters[3];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 180f);
		} else if (Settings.sortId == 9) {
			Image sort = sorters[4];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 0f);
		} else if (Settings.sortId == 10) {
			Image sort = sorters[4];
			sort.color = new Color(sort.color.r, sort.color.g, sort.color.b, 0.7f);
			sort.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(0f, 0f, 180f);
		}
	}
	public void PressedNext () {
		//Dont allow turning pages while updating
		if(updatingLevelData == true)
			return;

		if (inLoginMenu)
			return;
		
		Settings.GetSeamless().ClickSound();
		// There is no upper bound here; the next arrow's visibility from UpdateArrows is what
		// limits it.
		Settings.currentPage++;
		UpdateArrows();
		UpdateLevelFields();
		UpdateSorters();
		// A fetch is started only when the new page has no cached rows.
		if(isBlank()){
			StartCoroutine(GrabLevelData());
		}
	}
	//Can't go to zero or lower
	public void PressedPrev () {
		//Dont allow turning pages while updating
		if(updatingLevelData == true)
			return;

		if (inLoginMenu)
			return;

		Settings.GetSeamless().ClickSound();
		Settings.currentPage--;
		// Keeps the page from going below zero, so pressing previous on the first page just
		// redraws it.
		if (Settings.currentPage < 0) {
			Settings.currentPage = 0;
		}
		UpdateArrows();
		UpdateLevelFields();
		UpdateSorters();
		if(isBlank()){
			StartCoroutine(GrabLevelData());
		}
	}
}
