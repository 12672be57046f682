// Builds the "Level Editor" scene's objects in code: LevelEditorUI on the main camera (orthographic
// size 40 at (0, 0, -10): 13.5 screen pixels a unit; a new object appears at the spawn (16.5, -1),
// on screen at (1183, 527)), its panels and fields, the bike display and the background.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build sets LevelEditorUI's references by hand. Objects made with Panel start inactive, while
/// tabs, menus and plain objects start active.
/// </summary>
public static class EditorScene {
	public static void Build() {
		GameObject camObj = Make.Obj("Main Camera", null, typeof(Camera));
		camObj.tag = "MainCamera";
		// At z -10 the camera sits in front of the plane z 0, where objects are placed.
		camObj.transform.position = new Vector3(0, 0, -10);
		Camera cam = camObj.GetComponent<Camera>();
		// Size 40 shows 80 units from top to bottom; on a 1080-pixel-high screen that is 1080 / 80
		// = 13.5 pixels a unit.
		cam.orthographicSize = 40;
		LevelEditorUI ui = camObj.AddComponent<LevelEditorUI>();
		ui.cam = cam;
		// Zoom bounds for the orthographic size, 10 to 200.
		ui.camSizeMin = 10;
		ui.camSizeMax = 200;

		GameObject back = Make.Obj("Background", camObj, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(BackgroundTouch));
		// As the camera's child at local z 20, the background sits at world z 10, behind z 0, and
		// moves with the camera.
		back.transform.localPosition = new Vector3(0, 0, 20);
		// 0.67 times the starting size 40 gives a scale of 26.8 on each axis.
		back.transform.localScale = new Vector3(40 * 0.67f, 40 * 0.67f, 1);
		ui.backgroundImage = back;
		ui.spawnPos = Make.Obj("Spawn");
		// The factors are tied to the size 40: 40 × 0.4125 = 16.5 and -40 × 0.025 = -1.
		ui.spawnPos.transform.position = new Vector3(40 * 0.4125f, -40 * 0.025f, 0);
		ui.bikeDisplay = Make.Obj("Bike Display");
		// The bike gets its own BoxCollider2D and a 6 × 4 scale; its parent display is then moved
		// to (-10, 0), left of the centre.
		ui.pObj = Make.Add<PlayerObject>("Bike", ui.bikeDisplay);
		ui.pObj.gameObject.AddComponent<BoxCollider2D>();
		ui.pObj.transform.localScale = new Vector3(6, 4, 1);
		ui.bikeDisplay.transform.position = new Vector3(-10, 0, 0);
		// The same Prefabs helpers supply the Game scene's prefabs.
		ui.objPrefabs = Prefabs.Objects();
		ui.textPrefab = Prefabs.Text();

		ui.shapeWidth = ui.shapeHeight = 10;
		ui.shapeColor = new Color(1, 1, 1, 1);
		ui.shapeOutlineColor = Color.black;
		ui.shapeOpacity = 1;
		ui.mainToggleGreyed = new Color(0.5f, 0.5f, 0.5f, 1);
		ui.mainToggleActive = new Color(1, 1, 1, 1);
		ui.colorPicker = new Texture2D(256, 256);
		// The picker's image, read at 0..256 each way: red along x, green along y, blue against x.
		for (int x = 0; x <= 256; x++)
			for (int y = 0; y <= 256; y++) ui.colorPicker.SetPixel(x, y, new Color(x / 256f, y / 256f, 1 - x / 256f, 1));

		GameObject canvas = ui.uiContainer = Make.Obj("Canvas");
		// Six tabs and six menus are made in the same order and named by their index.
		ui.mainToggles = Enumerable.Range(0, 6).Select(i => Make.Add<Image>("Tab " + i, canvas)).ToArray();
		ui.toggledMenus = Enumerable.Range(0, 6).Select(i => Make.Obj("Menu " + i, canvas)).ToArray();
		// Menu 0 holds the move extras and the shape-and-move fields, menu 1 the shape extras,
		// menu 2 the misc tabs and menu 4 the edit text object; menus 3 and 5 stay empty.
		GameObject edit = ui.toggledMenus[0], misc = ui.toggledMenus[2];
		ui.moveMenuExtras = Make.Obj("Move Extras", edit);
		ui.shapeMenuExtras = Make.Obj("Shape Extras", ui.toggledMenus[1]);
		ui.editTextObj = Make.Obj("Edit Text", ui.toggledMenus[4]);
		GameObject props = ui.shapeAndMoveMenu = Make.Obj("Shape And Move", edit);
		ui.widthInput = Field("Width", props);
		ui.heightInput = Field("Height", props);
		ui.rotationInput = Field("Rotation", props);
		// The last argument sets whether the Tick child starts shown: only the two lock boxes
		// start ticked.
		ui.interactiveCheckBox = CheckBox("Interactive", props, false);
		ui.fixedCheckBox = CheckBox("Fixed", props, false);
		ui.sleepingCheckBox = CheckBox("Sleeping", props, false);
		ui.lockRotationCheckBox = CheckBox("Lock Rotation", props, true);
		ui.lockScaleCheckBox = CheckBox("Lock Scale", props, true);
		// The opacity slider spans -100 to 100, and its object sits 100 units right of the
		// properties object.
		ui.opacitySliderMin = -100;
		ui.opacitySliderMax = 100;
		ui.sliderButton = Make.Obj("Opacity Slider", props);
		ui.sliderButton.transform.localPosition = new Vector3(100, 0, 0);
		ui.shapeColorObj = Make.Add<Image>("Shape Colour", props);
		ui.outlineColorObj = Make.Add<Image>("Outline Colour", props);
		ui.colorPickerObject = Panel("Colour Picker", canvas);
		ui.crosshairColor = Make.Add<Image>("Crosshair", ui.colorPickerObject).gameObject;

		// Five misc tabs with one row of names each; every name becomes a hidden panel under its
		// tab.
		string[][] tabs = {
			new[] { "Beam", "Log", "Rail" },
			new[] { "Arrow gun", "Harpoon gun", "Landmine", "Spikes", "Wrecking Ball" },
			new[] { "Boost", "Fan", "Boost Platform" },
			new[] { "Building A", "Building B", "Glass" },
			new[] { "Soccer Ball", "Trash Can", "Finishing Pad", "Bottle" } };
		ui.miscImages = tabs.Select((names, i) => {
			Image tab = Make.Add<Image>("Misc Tab " + i, misc);
			// Tabs stack downward 60 apart: tab 0 at y 0, tab 4 at y -240.
			tab.transform.localPosition = new Vector3(0, -60 * i, 0);
			foreach (string n in names) Panel(n, tab.gameObject);
			return tab;
		}).ToArray();
		// One plus sprite, one minus sprite and one open flag per tab, so all three arrays have
		// length 5, and every flag starts false.
		ui.plusMisc = tabs.Select(t => new Sprite()).ToArray();
		ui.minusMisc = tabs.Select(t => new Sprite()).ToArray();
		ui.openMiscTabs = new bool[tabs.Length];

		ui.levelSelect = Panel("Level Manager", canvas);
		// Six level boxes, each with a Text child named Text.
		ui.levelBoxesManager = Enumerable.Range(0, 6).Select(i => {
			GameObject box = Make.Obj("Level " + i, ui.levelSelect);
			Make.Add<Text>("Text", box);
			return box;
		}).ToArray();
		ui.nextLevelManager = Make.Add<Image>("Next", ui.levelSelect).gameObject;
		ui.prevLevelManager = Make.Add<Image>("Previous", ui.levelSelect).gameObject;

		ui.editInput = Panel("Edit Input", canvas);
		ui.editLevelText = Make.Add<Text>("Heading", ui.editInput);
		ui.editInputField = Field("Input", ui.editInput);
		ui.editLevelPlaceholderText = Make.Add<Text>("Placeholder", ui.editInputField.gameObject);
		ui.editTextInput = Panel("Edit Text Input", canvas);
		ui.editTextInputField = Field("Text Input", ui.editTextInput);
		ui.saveSettings = Make.Obj("Save Settings", canvas);
		ui.addScript = Make.Obj("Add Script", canvas);
		ui.editScript = Make.Obj("Edit Script", canvas);
		// An empty array rather than null.
		ui.touchObjects = new GameObject[0];

		ui.publishMenu = Panel("Publish", canvas);
		// The publish panels nest under Publish, so each shows only while Publish and the panel
		// itself are both active.
		ui.loginMenu = Panel("Login Or Register", ui.publishMenu);
		ui.loginSubmitMenu = Panel("Login", ui.publishMenu);
		ui.loginUsernameField = Field("Login Username", ui.loginSubmitMenu);
		ui.loginPasswordField = Field("Login Password", ui.loginSubmitMenu);
		ui.registerSubmitMenu = Panel("Register", ui.publishMenu);
		ui.registerUsernameField = Field("Register Username", ui.registerSubmitMenu);
		ui.registerPasswordField = Field("Register Password", ui.registerSubmitMenu);
		ui.loggingIn = Panel("Logging In", ui.publishMenu);
		ui.loggingInText = Make.Add<Text>("Status", ui.loggingIn);
		ui.submitLevelMenu = Panel("Submit Level", ui.publishMenu);
		ui.submitLevelTitle = Make.Add<Text>("Submit Title", ui.submitLevelMenu);
		ui.submitLevelUsername = Make.Add<Text>("Submit Username", ui.submitLevelMenu);
		ui.replaceBox = Panel("Replace", ui.publishMenu);

		ui.backgroundMenu = Panel("Background Menu", canvas);
		// Each background choice is an Image inside its own frame Image.
		ui.back1 = Make.Add<Image>("Grass", Make.Add<Image>("Grass Frame", ui.backgroundMenu).gameObject);
		ui.back2 = Make.Add<Image>("Dusk", Make.Add<Image>("Dusk Frame", ui.backgroundMenu).gameObject);
		ui.backColour = Make.Add<Image>("Colour", ui.backgroundMenu);
		ui.backColorCrosshair = Panel("Background Colour Picker", ui.backgroundMenu);
		ui.crosshairColorBack = Make.Add<Image>("Crosshair", ui.backColorCrosshair).gameObject;
	}

	static GameObject Panel(string name, GameObject parent) {
		GameObject go = Make.Obj(name, parent);
		// Made inactive, so it and every child added later stay hidden until something activates
		// it.
		go.SetActive(false);
		return go;
	}

	static InputField Field(string name, GameObject parent) {
		// The Image is added before the InputField, so the field has a graphic on the same object.
		return Make.Obj(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
	}

	static GameObject CheckBox(string name, GameObject parent, bool on) {
		// Only the Tick child's active state records the starting value; the Box child is always
		// active.
		GameObject box = Make.Obj(name, parent);
		Make.Obj("Box", box);
		Make.Obj("Tick", box).SetActive(on);
		return box;
	}
}
