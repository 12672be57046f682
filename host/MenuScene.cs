// Builds the "Main Menu" scene: the camera, the scrolling background, the ad events object, and one
// object holding the five screens' scripts, each screen's UI in its own container.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build puts MenuHandler and all five screen scripts on one Menu object and each screen's UI in
/// its own container. Fill then supplies placeholders for whatever is still null.
/// </summary>
public static class MenuScene {
	public static void Build() {
		GameObject cam = Make.Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		BackgroundScroller bg = Make.Add<BackgroundScroller>("Background");
		bg.backgroundParts = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			bg.backgroundParts[i] = Make.Obj("Part" + i, bg.gameObject, typeof(SpriteRenderer));
			// Three panels 19.19 apart along x, at 0, 19.19 and 38.38.
			bg.backgroundParts[i].transform.localPosition = new Vector3(19.19f * i, 0f, 0f);
		}
		// Only made here; nothing in this builder refers to it again.
		Make.Add<SupersonicEventsManager>("SupersonicEvents");

		GameObject canvas = Make.Obj("Canvas");
		// Because every script sits on this one object, the handler's fields come from
		// GetComponent on it.
		GameObject go = Make.Obj("Menu", canvas, typeof(MenuHandler), typeof(MenuUI), typeof(Options), typeof(Upgrade), typeof(LevelBrowser), typeof(FeaturedLevelManager));
		MenuHandler h = go.GetComponent<MenuHandler>();
		h.menuUI = go.GetComponent<MenuUI>();
		h.optionsUI = go.GetComponent<Options>();
		h.upgradeUI = go.GetComponent<Upgrade>();
		h.browserUI = go.GetComponent<LevelBrowser>();
		h.featuredUI = go.GetComponent<FeaturedLevelManager>();
		// The five containers are siblings under the Canvas and are active when made.
		h.menuContainer = Make.Obj("Main", canvas);
		h.optionsContainer = Make.Obj("OptionsScreen", canvas);
		h.upgradeContainer = Make.Obj("UpgradeScreen", canvas);
		h.browserContainer = Make.Obj("Browser", canvas);
		h.featuredContainer = Make.Obj("Featured", canvas);

		MenuUI m = h.menuUI;
		GameObject main = h.menuContainer;
		m.titleLogo = Make.Obj("Logo", main);
		// Button returns the Image; upgradeButton and rateButton store its GameObject instead.
		m.playImage = Button("Play", main);
		m.editorImage = Button("Editor", main);
		m.browseImage = Button("Browse", main);
		m.optionsImage = Button("Options", main);
		m.upgradeButton = Button("Upgrade", main).gameObject;
		m.rateButton = Button("Rate", main).gameObject;
		m.scaleSpeed = 0.002f;
		m.scaleAmount = 0.05f;
		// A panel with a null title gets no heading, so the notice Text is added separately.
		m.notices = Panel("Notices", main, null);
		m.noticesText = Make.Add<Text>("Notice", m.notices);
		m.update = Panel("Update", main, "A new version is available");
		m.rateBox = Panel("RateBox", main, null);
		m.rateTop = Make.Add<Image>("Stars", m.rateBox);
		// Five empty sprites for the rating display.
		m.ratings = Sprites(5);
		m.firstRating = Panel("FirstRating", m.rateBox, "Rate the game");
		m.secondRating = Panel("SecondRating", m.rateBox, "Rate it on the store");
		m.thirdRating = Panel("ThirdRating", m.rateBox, "Tell us what to improve");
		m.suggestInput = Make.Add<InputField>("Suggestion", m.thirdRating);
		// Fill runs after the explicit fields, so it only fills those left null.
		Make.Fill(m);

		Options o = h.optionsUI;
		o.slider = Make.Add<Slider>("Volume", h.optionsContainer);
		o.bloodTick = Button("Blood", h.optionsContainer);
		o.offlineTick = Button("Offline mode", h.optionsContainer);
		Make.Fill(o);

		Upgrade u = h.upgradeUI;
		u.logo = Make.Obj("Logo", h.upgradeContainer);
		u.scaleSpeed = 0.002f;
		u.scaleAmount = 0.05f;
		// These two buttons are not stored in any field.
		Button("Upgrade", h.upgradeContainer);
		Button("Restore", h.upgradeContainer);

		FeaturedLevelManager f = h.featuredUI;
		GameObject fe = h.featuredContainer;
		f.panelText = new Text[6];
		f.levelPanels = new Image[6];
		// Six panels numbered 1 to 6, each with a Text child of the same number.
		for (int i = 0; i < 6; i++) {
			f.levelPanels[i] = Make.Add<Image>("Panel" + (i + 1), fe);
			f.panelText[i] = Make.Add<Text>("Level " + (i + 1), f.levelPanels[i].gameObject);
		}
		f.levelName = Make.Add<Text>("Title", fe);
		f.playableCharacter = Make.Add<Text>("Playable", fe);
		f.playCountText = Make.Add<Text>("PlayCount", fe);
		f.creator = Make.Add<Text>("Creator", fe);
		f.description = Make.Add<Text>("Description", fe);
		f.rating = Make.Add<Text>("Rating", fe);
		f.prevButton = Button("Previous", fe);
		f.nextButton = Button("Next", fe);
		f.playButton = Button("Play", fe);
		f.fetchingLevels = Panel("FetchingLevels", fe, "Fetching levels...");
		f.noInternet = Panel("NoInternet", fe, "No internet connection");
		f.downloadingLevelData = Panel("DownloadingLevelData", fe, null);
		f.downloadingLevelDataText = Make.Add<Text>("Downloading", f.downloadingLevelData);
		f.menuHandler = h;
		Make.Fill(f);

		LevelBrowser b = h.browserUI;
		GameObject br = h.browserContainer;
		b.topBar = Make.Obj("TopBar", br);
		string[] sorts = { "Title", "Author", "Rating", "PlayCount", "Date" };
		b.sorters = new Image[5];
		// Each sorter gets a RectTransform before its Image.
		for (int i = 0; i < 5; i++) b.sorters[i] = Make.Obj("Sort" + sorts[i], b.topBar, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
		b.loginButton = Button("Login", b.topBar);
		b.levelBoxes = new GameObject[9];
		string[] boxParts = { "Button", "Title", "Creator", "PlayCount", "Date", "Frame" };
		for (int i = 0; i < 9; i++) {
			b.levelBoxes[i] = Make.Obj("Box" + (i + 1), br, typeof(Image));
			// Parts 1 to 4 (Title, Creator, PlayCount, Date) get a Text; Button and Frame get an
			// Image.
			for (int k = 0; k < 6; k++) Make.Obj(boxParts[k], b.levelBoxes[i], k >= 1 && k <= 4 ? typeof(Text) : typeof(Image));
			Make.Add<Image>("Stars", b.levelBoxes[i]);
		}
		b.nextArrow = Button("Next", br).gameObject;
		b.prevArrow = Button("Previous", br).gameObject;
		b.page = Make.Add<Text>("Page", br);
		b.playMenu = Panel("PlayMenu", br, null);
		string[] playParts = { "Frame", "Play", "Exit", "Stars", "Playable", "Title", "PlayCount", "Line", "Description", "Creator", "Rating" };
		// Indices 4, 5, 6 and 8 to 10 (Playable, Title, PlayCount, Description, Creator, Rating)
		// get a Text; Frame, Play, Exit, Stars and Line get an Image.
		for (int i = 0; i < 11; i++) Make.Obj(playParts[i], b.playMenu, i == 4 || i == 5 || i == 6 || i >= 8 ? typeof(Text) : typeof(Image));
		b.saveButton = Button("Save", b.playMenu).gameObject;
		// The save button starts hidden and is tied in Commands.Buttons, so a
		// LevelBrowser.SaveLevel command throws until it is shown.
		b.saveButton.SetActive(false);
		Commands.Buttons["LevelBrowser.SaveLevel"] = b.saveButton;
		// Ten empty sprites for the star ratings.
		b.ratingStars = Sprites(10);
		b.noInternet = Panel("NoInternet", br, "No internet connection");
		b.fetchingLevels = Panel("FetchingLevels", br, "Fetching levels...");
		b.downloadingLevelData = Panel("DownloadingLevelData", br, null);
		b.downloadingText = Make.Add<Text>("Downloading", b.downloadingLevelData);
		b.savingLevel = Panel("SavingLevel", br, "Saving level...");
		b.offlineMode = Panel("OfflineMode", br, "Offline mode");
		b.loginMenu = Panel("LoginMenu", br, null);
		// The login panels nest under LoginMenu and are each inactive themselves, so one shows
		// only when both are active.
		b.loginMenuLogin = Panel("LoginChoice", b.loginMenu, "Login or register");
		b.loginMenuRegister = Panel("RegisterForm", b.loginMenu, "Register");
		b.registerUsernameField = Make.Add<InputField>("RegisterUsername", b.loginMenuRegister);
		b.registerPasswordField = Make.Add<InputField>("RegisterPassword", b.loginMenuRegister);
		b.loginMenuLoginForm = Panel("LoginForm", b.loginMenu, "Login");
		b.loginUsernameField = Make.Add<InputField>("LoginUsername", b.loginMenuLoginForm);
		b.loginPasswordField = Make.Add<InputField>("LoginPassword", b.loginMenuLoginForm);
		b.loginMenuLoggingIn = Panel("LoggingIn", b.loginMenu, null);
		b.loggingInText = Make.Add<Text>("Status", b.loginMenuLoggingIn);
		b.searchMenu = Panel("SearchMenu", br, null);
		b.searchInput = Make.Add<InputField>("Search", b.searchMenu);
		b.searchByText = Make.Add<Text>("SearchBy", b.searchMenu);
		b.menuHandler = h;
		Make.Fill(b);
	}

	// A button's image with its label as a child Text.
	static Image Button(string label, GameObject parent) {
		Image image = Make.Add<Image>(label, parent);
		// The label child is named Button and shows the label text.
		Make.Add<Text>("Button", image.gameObject).text = label;
		return image;
	}

	// A panel that starts hidden, with a heading Text when a title is given.
	static GameObject Panel(string name, GameObject parent, string title) {
		GameObject go = Make.Obj(name, parent);
		// The heading Text takes the panel's own name.
		if (title != null) Make.Add<Text>(name, go).text = title;
		go.SetActive(false);
		return go;
	}

	static Sprite[] Sprites(int n) {
		Sprite[] sprites = new Sprite[n];
		// Each entry is a new, empty Sprite.
		for (int i = 0; i < n; i++) sprites[i] = new Sprite();
		return sprites;
	}
}
