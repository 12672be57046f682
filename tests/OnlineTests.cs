/*
 * Runs the online features end to end against the in-process LevelServer: most tests start it,
 * seed accounts and levels directly through its account scripts with Ask, then drive scenes with
 * Do command lines. Results are read both from UI objects and from the server's own featured
 * listing, which Listed splits into fields. Box reads the text children of the browser's level
 * boxes. Tests without a server either leave the host unanswered or run their own HttpListener
 * that returns fixed rows. Waits of 1.2 or 1.6 s after submit steps give each request and the
 * panel it opens time to finish.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The online jobs through the host's scenes and buttons against the in-process server.</summary>
public class OnlineTests : GameTest {
	/// <summary>
	/// One client is shared by all direct server calls; each call blocks on its result.
	/// </summary>
	static readonly HttpClient http = new HttpClient();

	void Enter(string scene) {
		Load(scene);
		// The extra 0.1 s lets start-up requests, such as the version and notice checks, answer
		// before the test asserts.
		Run(0.1f);
	}

	static T Find<T>() where T : Component => (T)Engine.FindActive(typeof(T));

	string Ask(string script, params string[] fields) {
		// Fields are read as name, value pairs; because Length / 2 truncates, an odd trailing
		// field is dropped.
		var form = new FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2).Select(i => new System.Collections.Generic.KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1])));
		return http.PostAsync(Server.BaseUrl + "account/" + script, form).Result.Content.ReadAsStringAsync().Result;
	}

	// A level another player published straight to the server, uid "UID" + title; objects are its object records.
	void Seed(string user, string title, string objects = "") {
		// Registering again for a user who already has levels is harmless here, since the response
		// is not checked.
		Ask("register.pl", "user", user, "pass", "pw");
		// Objects go between "Background:0;" and "-10:;0:"; passing "broken;" produces the
		// unreadable level used by OnePlayAddsOneWhileAnotherCountWaits.
		string data = "Title:" + title + ",Description:Seeded,Playcount:0,Playable:1,Creator:Null,Background:0;" + objects + "-10:;0:";
		Ask("submitlevel.pl", "user", user, "pass", "pw", "title", title, "description", "Seeded", "playable", "1", "uid", "UID" + title, "level", Convert.ToBase64String(Encoding.ASCII.GetBytes(data)));
	}

	// The featured listing: title -> its fields (title,creator,description,rating,playable,playcount,uid,date,version,id).
	string[] Listed(string title) => Ask("grabfeaturednew.pl").Split('\n').Select(l => l.Split(',')).First(f => f[0] == title);

	/// <summary>
	/// Child 1 of a box is the title, 2 the creator, 3 the play count and 4 the date, as the
	/// assertions below read them.
	/// </summary>
	static string Box(int box, int part) => Find<LevelBrowser>().levelBoxes[box].transform.GetChild(part).GetComponent<Text>().text;

	// From the browser's list: open the level in that box and play it.
	static void PlayFromBrowser(int box) {
		// Box numbers passed to OpenLevel start at 1, so 1 opens the first box; the leading Exit
		// closes a play menu left open by an earlier play.
		Do("LevelBrowser.PressedExit", "LevelBrowser.OpenLevel " + box, "LevelBrowser.PressedPlay", "wait 0.1");
		Assert.Equal("Game", Engine.SceneName);
	}

	static void ExitByPause() {
		// Leaving through the pause menu returns to Main Menu, where the browser's play menu is
		// open again.
		Do("Gameplay.PressedPause", "Gameplay.ExitToMenu", "wait 0.1");
	}

	[Fact]
	public void MenuStartShowsUpdatePromptAndNotice() {
		// A latest version of 15, above the default 14 used elsewhere, makes the update prompt
		// show together with the notice.
		StartServer(15, "Down at noon");
		Enter("Main Menu");
		MenuUI menu = Find<MenuUI>();
		Assert.True(menu.update.activeSelf);
		Assert.True(menu.notices.activeSelf);
		Assert.Equal("Down at noon", menu.noticesText.text);
		Do("MenuUI.PressedExitUpdate", "MenuUI.ExitNotices");
		Assert.False(menu.update.activeSelf);
		Assert.False(menu.notices.activeSelf);
	}

	[Fact]
	public void PublishedLevelIsListedAndReplacedFromTheEditor() {
		StartServer();
		Enter("Main Menu");
		// Publishing needs a login, so the flow saves the level as Hills, registers, then logs in;
		// each submit waits 1.6 s for its response.
		Do("MenuUI.PressedEditor", "wait 0.1", "LevelEditorUI.CreateObject 0",
			"LevelEditorUI.PressedDialogue Save", "type LevelEditorUI.editInputField Hills", "LevelEditorUI.ClickedEditInputYes",
			"LevelEditorUI.PressedDialogue Publish", "LevelEditorUI.PressedDialogue Register",
			"type LevelEditorUI.registerUsernameField ann", "type LevelEditorUI.registerPasswordField pw",
			"LevelEditorUI.PressedDialogue RegisterSubmit", "wait 1.6",
			"LevelEditorUI.PressedDialogue Login",
			"type LevelEditorUI.loginUsernameField ann", "type LevelEditorUI.loginPasswordField pw",
			"LevelEditorUI.PressedDialogue LoginSubmit", "wait 1.6");
		LevelEditorUI ui = Find<LevelEditorUI>();
		Assert.True(ui.submitLevelMenu.activeSelf);
		// A successful login opens the submit menu with the logged-in name filled in.
		Assert.Equal("ann", ui.submitLevelUsername.text);
		Do("LevelEditorUI.PressedDialogue SubmitLevel", "wait 1.6");
		string[] level = Listed("Hills");
		// Listing fields 1, 6 and 8 are the creator, the uid and the version; the uid is the
		// editor's local file name, and a first publish has version 0.
		Assert.Equal(new[] { "ann", LevelEditorUI.localLevelName, "0" }, new[] { level[1], level[6], level[8] });

		Do("LevelEditorUI.PressedDialogue SubmitLevel", "wait 1.6");
		// Submitting the same uid again asks to replace; replacing raises the version to 1 and
		// closes the box.
		Assert.True(ui.replaceBox.activeSelf);
		Do("LevelEditorUI.PressedReplaceSubmit", "wait 1.6");
		Assert.Equal("1", Listed("Hills")[8]);
		Assert.False(ui.replaceBox.activeSelf);

		Do("LevelEditorUI.PressedBackToMenu", "MenuUI.PressedBrowse", "wait 0.3");
		// The browser's date box shows only the part of the listed date before the space.
		Assert.Equal(new[] { "Hills", "ann", level[7].Split(' ')[0] }, new[] { Box(0, 1), Box(0, 2), Box(0, 4) });
		Do("LevelBrowser.PressedBackToMenu", "wait 0.3", "MenuUI.PressedPlay", "wait 0.3");
		Assert.Equal("Hills", Find<FeaturedLevelManager>().panelText[0].text);
	}

	[Fact]
	public void BrowserDownloadsAndPlaysALevel() {
		StartServer();
		// Seeded levels get uid "UID" plus their title, so this download is saved as
		// TempLevels/UIDDunes.
		Seed("bob", "Dunes");
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		Assert.Equal("Dunes", Box(0, 1));
		PlayFromBrowser(1);
		Assert.True(File.Exists(Path.Combine(Data, "TempLevels", "UIDDunes")));
		Assert.Equal("Dunes", LevelEditorUI.currentLevel.name);
		// An online level shows the rate image at alpha 0.9.
		Assert.True(Gameplay.gameplay.rateImage.color.a == 0.9f);
		ExitByPause();
		Assert.Equal("Main Menu", Engine.SceneName);
		Assert.True(Find<LevelBrowser>().playMenu.activeSelf);
	}

	[Fact]
	public void FeaturedScreenDownloadsAndPlaysALevel() {
		StartServer();
		Seed("bob", "Dunes");
		Enter("Main Menu");
		Do("MenuUI.PressedPlay", "wait 0.3");
		FeaturedLevelManager featured = Find<FeaturedLevelManager>();
		Assert.Equal(new[] { "Dunes", "" }, featured.panelText.Take(2).Select(t => t.text));
		Do("FeaturedLevelManager.PressedLevelPanel 0");
		// The creator line wraps the name in colour markup.
		Assert.Equal("By: <color=#3487c9>bob</color>", featured.creator.text);
		Do("FeaturedLevelManager.PressedPlay", "wait 0.1");
		Assert.Equal("Game", Engine.SceneName);
		// Playing from the featured screen keeps a Base64 copy in SavedLevels stamped Version:0.
		Assert.Contains("Version:0", Encoding.ASCII.GetString(Convert.FromBase64String(File.ReadAllText(Path.Combine(Data, "SavedLevels", "UIDDunes")))));
	}

	[Fact]
	public void FeaturedKeepsALevelWhoseSavedCopyIsOutdated() {
		StartServer();
		Seed("bob", "Dunes");
		// The update raises the server's version of the level above the Version:0 written into the
		// saved copy below.
		Ask("updatelevel.pl", "user", "bob", "pass", "pw", "uid", "UIDDunes", "title", "Dunes");
		string saved = Path.Combine(Data, "SavedLevels", "UIDDunes");
		Directory.CreateDirectory(Path.GetDirectoryName(saved));
		File.WriteAllText(saved, Convert.ToBase64String(Encoding.ASCII.GetBytes("Title:Dunes,Description:Seeded,Playcount:0,Playable:1,Creator:bob,Background:0,Version:0;-10:;0:")));
		Enter("Main Menu");
		Do("MenuUI.PressedPlay", "wait 0.3", "FeaturedLevelManager.PressedBackToMenu", "wait 0.3", "MenuUI.PressedPlay", "wait 0.3");
		// After the second visit to the featured screen the outdated copy is deleted, yet the
		// level is still listed from the server.
		Assert.False(File.Exists(saved));
		Assert.Equal("Dunes", Find<FeaturedLevelManager>().panelText[0].text);
	}

	[Fact]
	public void BrowserSkipsARowWithoutItsId() {
		using var old = new HttpListener();
		// A free port is taken for a listener of the test's own, and the game's host is pointed at
		// it.
		Settings.host = "http://127.0.0.1:" + LevelServer.Server.FreePort() + "/";
		old.Prefixes.Add(Settings.host);
		old.Start();
		new System.Threading.Thread(() => {
			// The first row has eight fields and no trailing id, while the second has nine; every
			// request gets both rows.
			byte[] rows = Encoding.ASCII.GetBytes("Old,ann,D,0,1,5,UIDOld,2026-01-01 10:00:00\nNew,bob,D,0,1,2,UIDNew,2026-01-02 10:00:00,7\n");
			// GetContext throws once the listener is disposed at the end of the test, which ends
			// the loop.
			try { while (true) { HttpListenerContext c = old.GetContext(); c.Response.OutputStream.Write(rows); c.Response.Close(); } } catch (Exception) { }
		}) { IsBackground = true }.Start();
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		// Only the row with an id is shown, and the browser still finishes updating.
		Assert.Equal(new[] { "New", "" }, new[] { Box(0, 1), Box(1, 1) });
		Assert.False(Find<LevelBrowser>().updatingLevelData);
	}

	[Fact]
	public void BrowserSortsPagesSearchesByAuthorAndGoesOffline() {
		StartServer();
		for (int i = 0; i < 10; i++) Seed("ann", "A" + i);
		Seed("bob", "Bob ride");
		Enter("Main Menu");
		// Eleven levels: Title pressed twice sorts by title, so the first page shows A0 to A8 in
		// nine boxes.
		Do("MenuUI.PressedBrowse", "wait 0.3", "LevelBrowser.PressedFilter Title", "wait 0.3", "LevelBrowser.PressedFilter Title", "wait 0.3");
		Assert.Equal(new[] { "A0", "A8" }, new[] { Box(0, 1), Box(8, 1) });
		Do("LevelBrowser.PressedNext", "wait 0.3", "LevelBrowser.PressedRefresh", "wait 0.3");
		// The second page holds the last two levels and an empty box, and the next arrow is hidden
		// there.
		Assert.Equal(new[] { "A9", "Bob ride", "" }, new[] { Box(0, 1), Box(1, 1), Box(2, 1) });
		Assert.False(Find<LevelBrowser>().nextArrow.activeSelf);
		// NextSearchBy switches the search field before "BO" is typed; the result below matches
		// the creator's lower-case name.
		Do("LevelBrowser.PressedSearch", "LevelBrowser.NextSearchBy", "type LevelBrowser.searchInput BO");
		Commands.Press("LevelBrowser.PressedRefresh"); // still waiting when the search is made
		Do("LevelBrowser.SearchKeyword", "wait 0.3");
		// The refresh still pending when the search was made must not replace the search result.
		Assert.Equal(new[] { "Bob ride", "bob", "" }, new[] { Box(0, 1), Box(0, 2), Box(1, 1) });
		string[] offline = { "LevelBrowser.PressedBackToMenu", "wait 0.3", "MenuUI.PressedOptions", "Options.PressedOffline", "Options.PressedBackToMenu", "wait 0.3", "MenuUI.PressedBrowse", "wait 0.3" };
		// After clearing the keyword and paging on, offline mode is switched on through Options
		// and the browser reopened.
		Do(new[] { "LevelBrowser.PressedSearch", "LevelBrowser.ClearKeyword", "wait 0.3", "LevelBrowser.PressedNext", "wait 0.3" }.Concat(offline).ToArray());
		Assert.True(Find<LevelBrowser>().offlineMode.activeSelf);
		// Offline, the browser shows its notice and no levels.
		Assert.Equal("", Box(0, 1));
		Do(offline);
		// Running the same steps again switches offline mode back off, and the list returns with
		// A0 first.
		Assert.Equal("A0", Box(0, 1));
	}

	[Fact]
	public void BrowserShowsNoInternetNoticeWhenNothingAnswers() {
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		LevelBrowser browser = Find<LevelBrowser>();
		// With nothing answering, the notice shows and updatingLevelData stays true, unlike the
		// case where rows arrive.
		Assert.True(browser.noInternet.activeSelf);
		Assert.True(browser.updatingLevelData);
	}

	[Fact]
	public void BrowserRegistersAndLogsIn() {
		StartServer();
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3", "LevelBrowser.PressedLogin", "LevelBrowser.PressedLoginButton Register",
			"type LevelBrowser.registerUsernameField cat", "type LevelBrowser.registerPasswordField pw",
			"LevelBrowser.PressedLoginButton RegisterSubmit", "wait 1.6");
		LevelBrowser browser = Find<LevelBrowser>();
		// A successful registration moves the browser to its login panel.
		Assert.True(browser.loginMenuLogin.activeSelf);
		Do("LevelBrowser.PressedLoginButton Login", "type LevelBrowser.loginUsernameField cat", "type LevelBrowser.loginPasswordField pw",
			"LevelBrowser.PressedLoginButton LoginSubmit", "wait 1.6");
		Assert.True(Settings.loggedIn);
		Assert.Equal("cat", Settings.username);
		Assert.False(browser.loginMenu.activeSelf);
		// Once logged in, the login button is faded to alpha 0.19, compared to three decimal
		// places.
		Assert.Equal(0.19f, browser.loginButton.color.a, 3);
	}

	// A refused login, in each of the three places that log in, clears the stored name and reopens the form.
	[Theory]
	[InlineData("Main Menu")]
	[InlineData("Level Editor")]
	[InlineData("Game")]
	public void FailedLoginClearsStoredName(string scene) {
		StartServer();
		Seed("bob", "Dunes");
		Settings.username = "bob";
		// Valid stored credentials are set first, so the assertions show that the bad-password
		// attempt cleared them.
		Settings.password = "pw";
		GameObject form;
		if (scene == "Main Menu") {
			Enter(scene);
			Do("MenuUI.PressedBrowse", "wait 0.3", "LevelBrowser.PressedLogin", "LevelBrowser.PressedLoginButton Login",
				"type LevelBrowser.loginUsernameField bob", "type LevelBrowser.loginPasswordField bad", "LevelBrowser.PressedLoginButton LoginSubmit", "wait 1.6");
			form = Find<LevelBrowser>().loginMenuLoginForm;
		} else if (scene == "Level Editor") {
			Enter("Main Menu");
			Do("MenuUI.PressedEditor", "wait 0.1", "LevelEditorUI.PressedDialogue Publish", "LevelEditorUI.PressedDialogue Login",
				"type LevelEditorUI.loginUsernameField bob", "type LevelEditorUI.loginPasswordField bad", "LevelEditorUI.PressedDialogue LoginSubmit", "wait 1.6");
			form = Find<LevelEditorUI>().loginSubmitMenu;
		} else {
			Enter("Main Menu");
			Do("MenuUI.PressedBrowse", "wait 0.3");
			PlayFromBrowser(1);
			// In the game, login is reached from the pause menu's Rate button, and the wait there
			// is 1.2 s.
			Do("Gameplay.PressedPause", "Gameplay.PressedRate", "Gameplay.PressedButton Login",
				"type Gameplay.loginUsernameField bob", "type Gameplay.loginPasswordField bad", "Gameplay.PressedButton LoginSubmit", "wait 1.2");
			form = Gameplay.gameplay.loginMenu;
		}
		Assert.False(Settings.loggedIn);
		Assert.Equal("", Settings.username);
		Assert.True(form.activeInHierarchy);
	}

	[Fact]
	public void RatingSentFromTheGameComesBackInTheBrowser() {
		StartServer();
		Seed("bob", "Dunes");
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		PlayFromBrowser(1);
		Do("Gameplay.PressedPause", "Gameplay.PressedRate");
		Gameplay game = Gameplay.gameplay;
		// Rating needs a login, so the must-login menu opens first and stays open after
		// registering.
		Assert.True(game.mustLoginMenu.activeSelf);
		Do("Gameplay.PressedButton Register", "type Gameplay.registerUsernameField dan", "type Gameplay.registerPasswordField pw",
			"Gameplay.PressedButton RegisterSubmit", "wait 1.2");
		Assert.True(game.mustLoginMenu.activeSelf);
		Do("Gameplay.PressedButton Login", "type Gameplay.loginUsernameField dan", "type Gameplay.loginPasswordField pw",
			"Gameplay.PressedButton LoginSubmit", "wait 1.2");
		// Only after logging in does the submit menu appear.
		Assert.True(game.submitMenu.activeSelf);
		Do("type Gameplay.ratingField 4", "Gameplay.PressedButton SubmitRating", "wait 1.2");
		Assert.Equal("Successfully rated level.", game.submitDisplayText.text);
		ExitByPause();
		Do("LevelBrowser.PressedExit", "LevelBrowser.PressedFilter Rating", "wait 0.3", "LevelBrowser.OpenLevel 1");
		// Sorted by rating, the first level's play menu shows the rating sent from the game in its
		// child 10.
		Assert.Equal("Rating: <color=#FF7E7AFF>4</color>", Find<LevelBrowser>().playMenu.transform.GetChild(10).GetComponent<Text>().text);
	}

	[Fact]
	public void EachPlayLeftByThePauseMenuCountsOnce() {
		StartServer();
		Seed("bob", "Alps");
		Seed("bob", "Bays");
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		Assert.Equal(new[] { "Alps", "Bays" }, new[] { Box(0, 1), Box(1, 1) });
		// Plays the first box, then the second, then the first again, each left through the pause
		// menu.
		foreach (int box in new[] { 1, 2, 1 }) {
			PlayFromBrowser(box);
			ExitByPause();
		}
		// Play counts reach the server only after this 61 s of game time, which gives 2 for the
		// first level and 1 for the second.
		Run(61);
		Assert.Equal(new[] { "2", "1" }, new[] { Listed("Alps")[5], Listed("Bays")[5] });
		Do("LevelBrowser.PressedExit", "LevelBrowser.PressedFilter Title", "LevelBrowser.PressedFilter Title", "wait 0.3");
		// The browser's count box, child 3, shows the same numbers once sorted by title.
		Assert.Equal(new[] { "Alps", "2", "Bays", "1" }, new[] { Box(0, 1), Box(0, 3), Box(1, 1), Box(1, 3) });
	}

	// A level that cannot be read sends the player back with its play still waiting; the next play still adds one.
	[Fact]
	public void OnePlayAddsOneWhileAnotherCountWaits() {
		StartServer();
		Seed("bob", "Alps");
		Seed("bob", "Bad", "broken;");
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3");
		// The unreadable level fails to load and sends the player back to Main Menu.
		Do("LevelBrowser.OpenLevel 2", "LevelBrowser.PressedPlay", "wait 0.2");
		Assert.Equal("Main Menu", Engine.SceneName);
		// Its play is kept in playCountDic with a count of 1, still unsent.
		Assert.Equal(1, Settings.playCountDic["UIDBad"]);
		PlayFromBrowser(1);
		ExitByPause();
		Run(0.2f);
		// The next good play still adds exactly one to its own level after 0.2 s.
		Assert.Equal("1", Listed("Alps")[5]);
	}

	[Fact]
	public void OnlyAnUpgradedPlayerCanSaveALevel() {
		StartServer();
		Seed("bob", "Dunes");
		Enter("Main Menu");
		Do("MenuUI.PressedBrowse", "wait 0.3", "LevelBrowser.OpenLevel 1");
		// Without the upgrade the save button is hidden, running its command fails with a message
		// naming Save, and nothing is written.
		Assert.False(Find<LevelBrowser>().saveButton.activeSelf);
		Assert.Contains("Save", Assert.Throws<InvalidOperationException>(() => Do("LevelBrowser.SaveLevel")).Message);
		Assert.Empty(Directory.GetFiles(Path.Combine(Data, "SavedLevels")));

		StoreInventory.GiveItem("upgrade1", 1);
		try {
			// Going back to the menu after giving the item lets start-up mark the player as
			// upgraded before the browser opens again.
			Do("LevelBrowser.PressedBackToMenu", "wait 0.3");
			Assert.True(Settings.isUpgraded);
			Do("MenuUI.PressedBrowse", "wait 0.3", "LevelBrowser.PressedExit", "LevelBrowser.OpenLevel 1");
			LevelBrowser browser = Find<LevelBrowser>();
			Assert.True(browser.saveButton.activeSelf);
			Do("LevelBrowser.SaveLevel", "wait 0.1");
			// Saving hides the button and writes the level Base64-encoded, with Creator and
			// Version:0 filled in.
			Assert.False(browser.saveButton.activeSelf);
			Assert.StartsWith("Title:Dunes,Description:Seeded,Playcount:0,Playable:1,Creator:bob,Background:0,Version:0;",
				Encoding.ASCII.GetString(Convert.FromBase64String(File.ReadAllText(Path.Combine(Data, "SavedLevels", "UIDDunes")))));
		} finally {
			// The finally takes the item back even when an assertion fails.
			StoreInventory.GiveItem("upgrade1", -1);
		}
	}
}
