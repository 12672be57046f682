/*
 * Drives the menu scenes through the base class's Load, Press, Do and Run helpers, then checks the
 * game's static Settings, its UI objects and its data folder. Each test starts from a fresh folder
 * and reset statics, and no server is started, so every fetch goes to the base's unanswered
 * loopback host. Restart mimics a second launch on the same folder, which is how the tests check
 * what persists between runs. Level writes level files in the game's plain-text form,
 * Base64-encoded when asked, and Logged captures what the game writes to the console.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest {
	public MenuTests() {
		// Registers an empty "Game" scene, so tests that press Play can assert that
		// Engine.SceneName switched without building any gameplay.
		Engine.RegisterScene("Game", () => { });
	}

	/// <summary>
	/// Casts whatever Engine.FindActive returns for T, so tests can read a component's public UI
	/// fields after a press.
	/// </summary>
	static T Get<T>() where T : Component => (T)Engine.FindActive(typeof(T));

	void Menu() {
		Load("Main Menu");
		// 0.3 s covers a whole screen transition: ScreensSlideOutAndInOverTweenTime finds one
		// finished after 0.08 + 0.2 s.
		Run(0.3f);
	}

	// A new run on the same data folder: engine and game statics as at start.
	void Restart() {
		// Building a second instance reruns the base constructor, which resets the engine and the
		// writable statics, reruns static initializers and registers the scenes again, but also
		// creates a new temp folder.
		MenuTests fresh = new MenuTests();
		// That new folder is never used, so it is deleted at once; pointing persistentDataPath
		// back at this test's folder makes the second run read what the first one wrote.
		Directory.Delete(fresh.Data, true);
		Application.persistentDataPath = Data;
		Menu();
	}

	void Open(string press, string screen) {
		// Open fails at the assertion below when a press does not lead to the expected screen
		// within 0.3 s.
		Press(press);
		Run(0.3f);
		Assert.Equal(screen, Settings.MenuCurrent);
	}

	void Level(string folder, string name, string title, bool base64 = false) {
		Directory.CreateDirectory(Path.Combine(Data, folder));
		// Description is "about " plus the title and Playable is 1;
		// FeaturedScreenListsPagesAndPlaysLocalLevels checks exactly these values on screen.
		string text = "Title:" + title + ",Description:about " + title + ",Playcount:1,Playable:1,Creator:You,Background:0;0:;0:";
		// With base64 the ASCII bytes of the text are encoded, which is the form the saved-level
		// tests use.
		File.WriteAllText(Path.Combine(Data, folder, name), base64 ? Convert.ToBase64String(Encoding.ASCII.GetBytes(text)) : text);
	}

	static string Logged(Action action) {
		TextWriter old = Console.Out;
		var w = new StringWriter();
		Console.SetOut(w);
		// The finally restores the real console even when the action throws, so output from later
		// tests is not swallowed.
		try { action(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	[Fact]
	public void StartUpMakesFoldersKeepsTheIdAndClearsTempLevels() {
		Level("TempLevels", "OLD", "old");
		// A dot-prefixed file checks that the start-up clean-up of TempLevels skips hidden names:
		// OLD must go, .hidden must stay.
		Level("TempLevels", ".hidden", "hidden");
		string log = Logged(Menu);
		foreach (string folder in new[] { "LocalLevels", "TempLevels", "SavedLevels" }) Assert.True(Directory.Exists(Path.Combine(Data, folder)));
		Assert.False(File.Exists(Path.Combine(Data, "TempLevels", "OLD")));
		Assert.True(File.Exists(Path.Combine(Data, "TempLevels", ".hidden")));
		// The player id is 20 upper-case letters or digits.
		Assert.Matches("^[A-Z0-9]{20}$", Settings.unique);
		Assert.Contains("flurry: session started", log);
		Assert.True(AdManager.initialized);
		MenuUI ui = Get<MenuUI>();
		// With nothing answering at the host, neither the update prompt nor the notice panel
		// appears.
		Assert.False(ui.update.activeSelf);
		Assert.False(ui.notices.activeSelf);
		string id = Settings.unique;
		Restart();
		// The id after Restart must equal the first one, so it is kept between runs rather than
		// made again at each start.
		Assert.Equal(id, Settings.unique);
	}

	[Fact]
	public void ScreensSlideOutAndInOverTweenTime() {
		Menu();
		MenuHandler h = Get<MenuHandler>();
		Assert.True(h.menuContainer.activeSelf);
		Assert.False(h.optionsContainer.activeSelf);
		Assert.Equal(0f, h.menuContainer.transform.localPosition.x);
		Press("MenuUI.PressedOptions");
		Run(0.08f);
		float outX = h.menuContainer.transform.localPosition.x, inX = h.optionsContainer.transform.localPosition.x;
		// After 0.08 s both containers are mid-tween: the bounds exclude 0, so the main one has
		// moved left and the options one has not yet arrived.
		Assert.InRange(outX, -2203f, -1f);
		Assert.InRange(inX, 1f, 1919f);
		Assert.True(h.menuContainer.activeSelf);
		// During the slide only the incoming screen takes input: the menu's UI is disabled and the
		// options UI is enabled.
		Assert.False(h.menuUI.enabled);
		Assert.True(h.optionsUI.enabled);
		Run(0.2f);
		// After 0.2 s more the outgoing container is deactivated and the incoming one rests at x
		// 0.
		Assert.False(h.menuContainer.activeSelf);
		Assert.Equal(0f, h.optionsContainer.transform.localPosition.x);
		Assert.Equal("Options", Settings.MenuCurrent);
		Open("Options.PressedBackToMenu", "Main");
		Assert.True(h.menuContainer.activeSelf);
		Assert.False(h.optionsContainer.activeSelf);
		// Each remaining screen is opened and then closed with its own back button, which must
		// lead to Main again.
		foreach (var (press, screen) in new[] { ("MenuUI.PressedBrowse", "Browser"), ("LevelBrowser.PressedBackToMenu", "Main"), ("MenuUI.PressedPlay", "Featured"), ("FeaturedLevelManager.PressedBackToMenu", "Main") })
			Open(press, screen);
	}

	[Fact]
	public void BackgroundScrollsLeftAndWrapsItsParts() {
		Menu();
		BackgroundScroller bg = Get<BackgroundScroller>();
		GameObject first = bg.backgroundParts[0], second = bg.backgroundParts[1];
		float x = second.transform.localPosition.x;
		Run(0.5f);
		// The second part must move 3 units left in 0.5 s, give or take 0.01.
		Assert.Equal(x - 3f, second.transform.localPosition.x, 0.01f);
		Run(2.5f);
		// After 3 s in total the parts have rotated: the old second part is first and the old
		// first part is now at index 2.
		Assert.Same(second, bg.backgroundParts[0]);
		Assert.Same(first, bg.backgroundParts[2]);
	}

	[Fact]
	public void OptionsAreSavedAndRestoredInANewRun() {
		Menu();
		Open("MenuUI.PressedOptions", "Options");
		Options o = Get<Options>();
		// One press flips each option from its default, so blood ends unticked and offline ends
		// ticked.
		Press("Options.PressedBlood");
		Press("Options.PressedOffline");
		Assert.Same(o.unticked, o.bloodTick.sprite);
		Assert.Same(o.ticked, o.offlineTick.sprite);
		// Do is used here so the frames after typing into the slider run as well.
		Do("type Options.slider 0.25");
		Open("Options.PressedBackToMenu", "Main");
		Restart();
		Assert.False(Settings.blood);
		Assert.True(Settings.offlineMode);
		// All three values must survive Restart, and the saved volume is also applied to
		// AudioListener at start.
		Assert.Equal(0.25f, Settings.volume);
		Assert.Equal(0.25f, AudioListener.volume);
		Open("MenuUI.PressedOptions", "Options");
		Assert.Equal(0.25f, Get<Options>().slider.value);
		Assert.Same(Get<Options>().unticked, Get<Options>().bloodTick.sprite);
	}

	[Theory]
	[InlineData(3, 3)]
	[InlineData(4, 2)]
	public void RateSubmitPicksThePanelByStars(int stars, int panel) {
		Menu();
		MenuUI ui = Get<MenuUI>();
		Press("MenuUI.PressedRate");
		Assert.True(ui.rateBox.activeSelf && ui.firstRating.activeSelf);
		Press("MenuUI.PressedStar", stars.ToString());
		// Star n shows the sprite ratings[n - 1]; for example, four stars show ratings[3].
		Assert.Same(ui.ratings[stars - 1], ui.rateTop.sprite);
		// Argument "0" submits the first panel, the star choice.
		Press("MenuUI.PressedRateSubmit", "0");
		Assert.False(ui.firstRating.activeSelf);
		Assert.Equal(panel == 2, ui.secondRating.activeSelf);
		Assert.Equal(panel == 3, ui.thirdRating.activeSelf);
		Press("MenuUI.ExitRate");
		Assert.False(ui.rateBox.activeSelf);
		// Closing from a follow-up panel without submitting it does not count as having rated.
		Assert.False(Settings.hasRated);
	}

	[Theory]
	[InlineData("1", true)]
	[InlineData("2", false)]
	public void RatingIsKeptAndClosesTheBoxForGood(string submit, bool opensStore) {
		Menu();
		MenuUI ui = Get<MenuUI>();
		Press("MenuUI.PressedRate");
		Press("MenuUI.PressedStar", "4");
		Press("MenuUI.PressedRateSubmit", "0");
		ui.suggestInput.text = "more levels";
		// On the second panel, "1" opens a store link, which shows up in the console log, and "2"
		// does not; both count as rated.
		string log = Logged(() => { Press("MenuUI.PressedRateSubmit", submit); Run(0.3f); });
		Assert.Equal(opensStore, log.Contains("open url market://"));
		Assert.True(Settings.hasRated);
		Assert.False(ui.rateBox.activeSelf);
		// The rate button is faded to alpha 0.4 once the player has rated.
		Assert.Equal(0.4f, ui.rateButton.GetComponent<Image>().color.a);
		Restart();
		Assert.True(Settings.hasRated);
		Press("MenuUI.PressedRate");
		// After a new run the rating is still stored and the rate button no longer opens the box.
		Assert.False(Get<MenuUI>().rateBox.activeSelf);
	}

	[Fact]
	public void UpgradeBuyAndRestoreLeaveTheGameUnupgraded() {
		Menu();
		Open("MenuUI.PressedUpgrade", "Upgrade");
		Press("Upgrade.UpgradeButton");
		Press("Upgrade.RestoreButton");
		Run(0.3f);
		// Neither buying nor restoring makes the game upgraded in this environment, and the screen
		// stays on Upgrade.
		Assert.False(Settings.isUpgraded);
		Assert.Equal("Upgrade", Settings.MenuCurrent);
		Open("Upgrade.BackToMenu", "Main");
	}

	[Fact]
	public void UpgradedPlayerGetsAFadedUpgradeButtonAndNoAds() {
		// The item is given before the menu loads, so start-up sees it; the finally takes it back
		// even if an assertion fails.
		StoreInventory.GiveItem("upgrade1", 1);
		try {
			Menu();
			Assert.True(Settings.isUpgraded);
			Assert.Equal(0.4f, Get<MenuUI>().upgradeButton.GetComponent<Image>().color.a);
			Press("MenuUI.PressedUpgrade");
			Run(0.3f);
			// For an upgraded player the Upgrade button is faded and does not leave Main.
			Assert.Equal("Main", Settings.MenuCurrent);
		} finally {
			StoreInventory.GiveItem("upgrade1", -1);
		}
	}

	[Fact]
	public void FeaturedScreenListsPagesAndPlaysLocalLevels() {
		// Offline mode makes the screen list only local files, with no fetch.
		Settings.offlineMode = true;
		for (int i = 0; i < 8; i++) Level("LocalLevels", "LOCAL" + i, "Local " + i);
		Menu();
		Open("MenuUI.PressedPlay", "Featured");
		FeaturedLevelManager f = Get<FeaturedLevelManager>();
		// Eight levels with six panels per page give six on page 0 and two on page 1.
		Assert.Equal(6, f.panelText.Count(t => t.text.StartsWith("Local ")));
		Assert.Equal(1f, f.nextButton.color.a);
		// On the first page Previous is dimmed to 0.3 and pressing it keeps page 0, just as Next
		// on the last page keeps page 1.
		Assert.Equal(0.3f, f.prevButton.color.a);
		Press("FeaturedLevelManager.PressedPrev");
		Assert.Equal(0, f.featuredLevelManagerPage);
		Press("FeaturedLevelManager.PressedNext");
		Assert.Equal(2, f.panelText.Count(t => t.text != ""));
		Press("FeaturedLevelManager.PressedNext");
		Assert.Equal(1, f.featuredLevelManagerPage);
		Press("FeaturedLevelManager.PressedLevelPanel", "3");
		// Panel 3 on page 1 is empty, so choosing it shows no name, dims Play, and Play stays on
		// Main Menu.
		Assert.Equal("", f.levelName.text);
		Assert.Equal(0.3f, f.playButton.color.a);
		Press("FeaturedLevelManager.PressedPlay");
		Assert.Equal("Main Menu", Engine.SceneName);
		Press("FeaturedLevelManager.PressedLevelPanel", "1");
		string title = f.panelText[1].text;
		Assert.Equal(title, f.levelName.text);
		Assert.Equal("about " + title, f.description.text);
		Assert.Equal("Playable Character: Any", f.playableCharacter.text);
		Assert.Equal(1f, f.panelText[1].transform.parent.GetComponent<Image>().color.a);
		Assert.Equal(0.4f, f.panelText[0].transform.parent.GetComponent<Image>().color.a);
		Press("FeaturedLevelManager.PressedPlay");
		Assert.Equal("Game", Engine.SceneName);
		// "Local " is six characters, so Substring(6) leaves the number; for example, "Local 7"
		// maps to the file LOCAL7.
		Assert.Equal("LOCAL" + title.Substring(6), LevelEditorUI.localLevelName);
		Assert.False(LevelEditorUI.currentLevel.online);
	}

	[Fact]
	public void SavedLevelsComeFirstAndPlayWithoutDownload() {
		Settings.offlineMode = true;
		Level("LocalLevels", "LOCAL", "Mine");
		Level("SavedLevels", "SAVED", "Kept", true);
		Menu();
		Open("MenuUI.PressedPlay", "Featured");
		FeaturedLevelManager f = Get<FeaturedLevelManager>();
		// The saved level is listed before the local one and uses the online panel sprite.
		Assert.Equal(new[] { "Kept", "Mine", "" }, f.panelText.Take(3).Select(t => t.text));
		Assert.Same(f.onlineLevelPanel, f.levelPanels[0].sprite);
		Assert.Same(f.offlineLevelPanel, f.levelPanels[1].sprite);
		// Play without choosing a panel plays the first listed level, which is the saved copy,
		// read from disk.
		Press("FeaturedLevelManager.PressedPlay");
		Run(0.1f);
		Assert.Equal("Game", Engine.SceneName);
		Assert.Equal("SAVED", LevelEditorUI.localLevelName);
	}

	[Fact]
	public void FeaturedFetchWithoutServerShowsTheNoticeAndStillListsLocalLevels() {
		Level("LocalLevels", "LOCAL", "Mine");
		Menu();
		Open("MenuUI.PressedPlay", "Featured");
		// After 1 s with no answer the no-internet notice shows, the fetching indicator is gone,
		// and the local level is still listed.
		Run(1f);
		FeaturedLevelManager f = Get<FeaturedLevelManager>();
		Assert.True(f.noInternet.activeSelf);
		Assert.False(f.fetchingLevels.activeSelf);
		Assert.Equal("Mine", f.panelText[0].text);
		Press("FeaturedLevelManager.PressedExitInternet");
		Assert.False(f.noInternet.activeSelf);
	}

	[Theory]
	[InlineData("3.74", 6)]
	[InlineData("4.8", 9)]
	[InlineData("0", 0)]
	[InlineData("abc", 0)]
	public void GetStarPicksTheHalfStarSprite(string rating, int index) {
		Menu();
		LevelBrowser b = Get<LevelBrowser>();
		Assert.Same(b.ratingStars[index], b.GetStar(rating));
	}

	[Fact]
	public void ChangeCharacterCyclesRidersAndStartsTheGame() {
		Load("ChangeCharacter");
		ChangeCharacter c = Get<ChangeCharacter>();
		// Joins the names of all active rider objects, so a single name means exactly one rider is
		// shown.
		string Shown() => string.Join(",", c.characters.Where(g => g.activeSelf).Select(g => g.name));
		Assert.Equal("Bike", Shown());
		Press("ChangeCharacter.PressedNext");
		Assert.Equal("Scooter", Shown());
		Press("ChangeCharacter.PressedNext");
		Press("ChangeCharacter.PressedNext");
		// Three riders cycle in the order Bike, Scooter, Wheelchair: three Next presses wrap back
		// to Bike, and Previous wraps to Wheelchair.
		Assert.Equal("Bike", Shown());
		Press("ChangeCharacter.PressedPrevious");
		Assert.Equal("Wheelchair", Shown());
		Assert.Equal(2, Settings.characterId);
		Press("ChangeCharacter.PressedCheck");
		Assert.Equal("Game", Engine.SceneName);
		// characterId 2 is the wheelchair, and it is kept when Check loads the Game scene.
		Assert.Equal(2, Settings.characterId);
	}

	[Fact]
	public void AdNetworkKeysReachTheAndroidBridge() {
		// The recorded bridge calls are cleared first, so only these three setters are compared.
		AndroidJavaObject.calls.Clear();
		AppLovinConfig.Instance.setSdkKey("key1");
		ChartboostConfig.Instance.setAppId("app2");
		ChartboostConfig.Instance.setAppSignature("sig3");
		// Each config fetches its bridge instance before its first setter; the two Chartboost
		// setters share one fetch.
		Assert.Equal(new[] { "getInstance()", "setAppLovinSDKKey(key1)", "getInstance()", "setChartboostAppId(app2)", "setChartboostAppSignature(sig3)" }, AndroidJavaObject.calls);
	}

	[Fact]
	public void RewardedVideoEventsAreHandledOnlyWhileEnabled() {
		// Every public static event field is nulled, so only handlers added in this test are
		// counted.
		foreach (var f in typeof(SupersonicEvents).GetFields()) f.SetValue(null, null);
		Menu();
		SupersonicEventsManager m = Get<SupersonicEventsManager>();
		// The manager's handler logs the error's message.
		Assert.Contains("Init rewarded video error no fill", Logged(() => SupersonicEvents.onRewardedVideoInitFailEvent(new SupersonicError("no fill"))));
		m.enabled = false;
		// Disabling the manager removes its handlers, which leaves these events with no handler at
		// all.
		Assert.Null(SupersonicEvents.onRewardedVideoInitFailEvent);
		Assert.Null(SupersonicEvents.onVideoEndEvent);
		m.enabled = true;
		// Enabling it again adds exactly one rewarded handler, not a second copy.
		Assert.Single(SupersonicEvents.onRewardedVideoAdRewardedEvent.GetInvocationList());
		Load("ChangeCharacter");
		// Leaving the scene removes the handlers too.
		Assert.Null(SupersonicEvents.onVideoStartEvent);
	}
}
