/*
 * Drives the Level Editor scene through named button presses and scripted input commands, then
 * checks LevelEditorUI and TouchObject state and the level files written under Data/LocalLevels.
 * Each test starts with Open, and Save and New wrap the button sequences for saving under a title
 * and for clearing the level. Screen input is given in pixels, with (960, 540) as the world origin
 * and 13.5 pixels to one world unit, so the spawn at (1183, 527) lands near world (16.5, -1). Ui
 * and Objects are read again on every access rather than cached.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The "Level Editor" scene (jobs 11 to 16 and 18). A new object appears at the spawn,
/// (1183, 527) on screen; the bike display at (825, 540).</summary>
public class EditorTests : GameTest {
	/// <summary>
	/// Screen pixels of the spawn: (1183 - 960) / 13.5 ≈ 16.5 and (527 - 540) / 13.5 ≈ -1, the
	/// world point where the first rectangle's parent is asserted to sit.
	/// </summary>
	const string Spawn = "1183 527";
	static LevelEditorUI Ui => (LevelEditorUI)Show("LevelEditorUI");
	/// <summary>
	/// Built fresh on each read from Ui.touchObjects, in that list's order, so index 0 is the first
	/// object created and the array shrinks after a delete.
	/// </summary>
	static TouchObject[] Objects => Ui.touchObjects.Select(o => o.GetComponent<TouchObject>()).ToArray();
	/// <summary>
	/// Every file in the level folder; tests call Single() on it to prove exactly one level was
	/// saved. Directory.GetFiles throws if the folder is missing, which is why Open creates it
	/// first.
	/// </summary>
	string[] Files => Directory.GetFiles(Path.Combine(Data, "LocalLevels"));

	// What the menu's start leaves behind before the editor opens: the level folder and the click sound.
	void Open() {
		Directory.CreateDirectory(Path.Combine(Data, "LocalLevels"));
		Settings.GetSeamless();
		Load("Level Editor");
	}

	/// <summary>
	/// Commits the typed title with the dialogue's Yes button; a title that is empty once
	/// separators are removed writes nothing and leaves the dialogue open, as
	/// AnEmptyTitleIsRefusedAndTheDialogueBlocksEditing shows.
	/// </summary>
	static void Save(string title) {
		Press("LevelEditorUI.PressedDialogue", "Save");
		Do("type LevelEditorUI.editInputField " + title);
		Press("LevelEditorUI.ClickedEditInputYes");
	}

	/// <summary>
	/// Steps one engine frame after the press, before the caller reads Objects again.
	/// </summary>
	static void New() {
		Press("LevelEditorUI.PressedNew");
		Engine.Frame();
	}

	[Fact]
	public void PlacesShapesMiscObjectsAndText() {
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		Press("LevelEditorUI.CreateMiscObject", "Landmine");
		Press("LevelEditorUI.PressedCreateText");
		Press("LevelEditorUI.OpenMiscTab", "1");
		Run(1);
		// Types follow creation order: 0 for the first shape button, 8 for Landmine and -1 for the
		// text object.
		Assert.Equal(new[] { 0, 8, -1 }, Objects.Select(t => t.objectType));
		// The parent holds the position and the child shape holds the size, which starts at 10 by
		// 10.
		Assert.Equal(new Vector3(16.5f, -1, 0), Objects[0].transform.parent.position);
		Assert.Equal(new Vector3(10, 10, 1), Objects[0].shape.transform.localScale);
		Assert.Equal("Text", Objects[2].GetComponent<TextMesh>().text);
		// Opening misc tab 1 shows its child 2 and pushes tab 2 down from -120 to -60 * 2 - 5 * 49
		// = -365; pressing the same tab again hides it and restores -120.
		Assert.True(Ui.miscImages[1].transform.GetChild(2).gameObject.activeSelf);
		Assert.Equal(new Vector3(0, -60 * 2 - 5 * 49, 0), Ui.miscImages[2].transform.localPosition);
		Press("LevelEditorUI.OpenMiscTab", "1");
		Assert.False(Ui.miscImages[1].transform.GetChild(2).gameObject.activeSelf);
		Assert.Equal(new Vector3(0, -60 * 2, 0), Ui.miscImages[2].transform.localPosition);
	}

	[Theory]
	[InlineData("Beam", 3)] [InlineData("Log", 4)] [InlineData("Rail", 5)] [InlineData("Arrow gun", 6)]
	[InlineData("Harpoon gun", 7)] [InlineData("Landmine", 8)] [InlineData("Spikes", 9)] [InlineData("Wrecking Ball", 10)]
	[InlineData("Boost", 11)] [InlineData("Fan", 12)] [InlineData("Boost Platform", 13)] [InlineData("Building A", 15)]
	[InlineData("Building B", 16)] [InlineData("Glass", 18)] [InlineData("Soccer Ball", 19)] [InlineData("Trash Can", 21)]
	[InlineData("Finishing Pad", 22)] [InlineData("Bottle", 23)] [InlineData("Rocket", 0)]
	public void EachMiscNameMakesItsObjectWhichATapSelects(string name, int type) {
		Open();
		Press("LevelEditorUI.CreateMiscObject", name);
		// Rocket is type 0, carries its own collider and is asserted to sit under a parent named
		// Rectangle; every other misc object is tapped on the collider of its parent's first
		// child.
		Collider2D hit = type == 0 ? Objects[0].GetComponent<Collider2D>() : Objects[0].myParent.transform.GetChild(0).GetComponent<Collider2D>();
		// World centre of the collider, turned into pixels at 13.5 per unit around (960, 540): a
		// collider centred at (2, -1) is clicked at (987, 526.5).
		Vector3 at = hit.transform.TransformPoint(hit.offset);
		Do($"click {960 + at.x * 13.5f} {540 + at.y * 13.5f}");
		Assert.Equal(type, Ui.selectedObj.GetComponent<TouchObject>().objectType);
		// The last argument makes the name comparison ignore case.
		Assert.Equal(type == 0 ? "Rectangle" : name, Ui.selectedObj.transform.parent.name, true);
	}

	[Fact]
	public void SelectsAndEditsAnObjectAndTheRider() {
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		Do("click " + Spawn);
		TouchObject t = Objects[0];
		Assert.Same(t.gameObject, Ui.selectedObj);
		Do("type LevelEditorUI.widthInput 5");
		Do("type LevelEditorUI.rotationInput 30");
		// Width 5 scales the shape to (5, 10, 1), while the outline stays one unit larger on each
		// axis, (6, 11, 2).
		Assert.Equal(new Vector3(5, 10, 1), t.shape.transform.localScale);
		Assert.Equal(new Vector3(6, 11, 2), t.shapeOutline.transform.localScale);
		Assert.Equal(30, t.myRotation);
		// The drag moves 135 pixels right and 135 pixels up the screen numbers, 10 world units
		// each way, taking the parent from (16.5, -1) to (26.5, -11).
		Do("drag 1183 527 1318 392");
		Assert.Equal(new Vector3(26.5f, -11, 0), t.myParent.transform.position);
		Press("LevelEditorUI.tappedInteractive");
		Press("LevelEditorUI.tappedFixed");
		Press("LevelEditorUI.TappedSleeping");
		Assert.True(t.amIInteractive && t.amIFixed && t.amISleeping);
		// With all three toggles on, the box collider is no trigger and the sleeping check box
		// shows its tick child.
		Assert.False(t.GetComponent<BoxCollider2D>().isTrigger);
		Assert.True(Ui.sleepingCheckBox.transform.GetChild(1).gameObject.activeSelf);
		// Two slider drags ending at x 400 leave the opacity at 0.5, and the shape colour's alpha
		// follows it below.
		Press("LevelEditorUI.dragSlider", "500", "0");
		Press("LevelEditorUI.dragSlider", "400", "0");
		Press("LevelEditorUI.stopDraggingSlider");
		Assert.Equal(0.5f, t.myOpacity, 3);
		Press("LevelEditorUI.OpenColorPicker", "0");
		// Two crosshair positions 64 pixels apart must give different colours, while the alpha
		// keeps the opacity set above.
		Press("LevelEditorUI.dragCrosshair", "500", "500");
		Color first = t.shape.color;
		Press("LevelEditorUI.dragCrosshair", "564", "500");
		Press("LevelEditorUI.CloseColorPicker");
		Assert.NotEqual(first, t.shape.color);
		Assert.Equal(0.5f, t.shape.color.a, 3);
		Save("Paint");
		Assert.Contains(":RGBA(0.625, 0.500, 0.375, 255):", File.ReadAllText(Files.Single()));

		// The bike display at pixel x 825 is world x (825 - 960) / 13.5 = -10; clicking it drops
		// the object selection, and dragging it 135 pixels right brings it to 0.
		Do("click 825 540");
		Assert.Null(Ui.selectedObj);
		Do("drag 825 540 960 540");
		Assert.Equal(0, Ui.bikeDisplay.transform.position.x, 3);
		// A click in empty space leaves no player object selected, and a pinch with nothing
		// selected zooms the camera below size 40.
		Do("click 1700 800");
		Assert.Null(Ui.selectedPlayerObj);
		Do("pinch 100");
		Assert.True(Ui.cam.orthographicSize < 40);
	}

	[Fact]
	public void PinchScalesAndTwistTurnsASelectedObjectOnlyWhenUnlocked() {
		Open();
		// World x -200 / 13.5 puts the new object at pixel x 960 - 200 = 760, where the click
		// below selects it.
		Ui.spawnPos.transform.position = new Vector3(-200 / 13.5f, 0, 0);
		Press("LevelEditorUI.CreateObject", "0");
		Do("click 760 540");
		// Before either lock toggle this pinch changes neither size nor rotation, and the camera's
		// orthographicSize also stays at 40.
		Do("pinch 100 40");
		Assert.Equal((10, 10, 0, 40f), (Objects[0].myWidth, Objects[0].myHeight, Objects[0].myRotation, Ui.cam.orthographicSize));
		Press("LevelEditorUI.tappedLockScale");
		// After the scale toggle a pinch of 100 takes the object from 10 by 10 to 60 by 60, and
		// the camera still stays at 40.
		Do("pinch 100");
		Assert.Equal((60, 60, 40f), (Objects[0].myWidth, Objects[0].myHeight, Ui.cam.orthographicSize));
		Press("LevelEditorUI.tappedLockRotation");
		// After the rotation toggle the pinch's second argument turns the object to 324 while its
		// width stays 60.
		Do("pinch 0 40");
		Assert.Equal((60, 324), (Objects[0].myWidth, Objects[0].myRotation));
	}

	/// <summary>
	/// Typing 0 into a rectangle's width gives 1 and 999 gives 400, with the height left at 10; a
	/// circle (type 1) takes the typed 7 for both width and height.
	/// </summary>
	[Theory]
	[InlineData(0, "0", 1, 10)]
	[InlineData(0, "999", 400, 10)]
	[InlineData(1, "7", 7, 7)]
	public void WidthFieldKeepsTheObjectsLimitsAndACircleRound(int type, string typed, int width, int height) {
		Open();
		Press("LevelEditorUI.CreateObject", type.ToString());
		Do("click " + Spawn);
		Do("type LevelEditorUI.widthInput " + typed);
		Assert.Equal(width.ToString(), Ui.widthInput.text);
		Assert.Equal((width, height), (Objects[0].myWidth, Objects[0].myHeight));
	}

	/// <summary>
	/// Values outside 0 to 360 keep no remainder: 400 is shown as 0 and -5 as 360.
	/// </summary>
	[Theory]
	[InlineData("400", "0")]
	[InlineData("-5", "360")]
	public void RotationFieldWrapsAround(string typed, string shown) {
		Open();
		Do("type LevelEditorUI.rotationInput " + typed);
		Assert.Equal(shown, Ui.rotationInput.text);
	}

	[Fact]
	public void TapsOutsideTheEditorAreaNeitherSelectNorDeselect() {
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		// World x -60 is pixel 960 - 60 * 13.5 = 150, at the left edge of the screen.
		Ui.spawnPos.transform.position = new Vector3(-60, 0, 0);
		Press("LevelEditorUI.CreateObject", "0");
		// A click at (150, 540) lands on that second rectangle yet selects nothing; once the first
		// one is selected, clicks there and at (1183, 1000) keep the selection, and only the click
		// at (1500, 300) clears it.
		Do("click 150 540");
		Assert.Null(Ui.selectedObj);
		Do("click " + Spawn);
		Do("click 150 540");
		Do("click 1183 1000");
		Assert.NotNull(Ui.selectedObj);
		Do("click 1500 300");
		Assert.Null(Ui.selectedObj);
	}

	[Fact]
	public void DeletesDuplicatesAndEditsText() {
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		Do("click " + Spawn);
		Do("type LevelEditorUI.widthInput 6");
		// The duplicate takes the width 6 typed for the original and becomes Objects[1].
		Press("LevelEditorUI.PressedDuplicate");
		Assert.Equal(2, Objects.Length);
		GameObject copy = Objects[1].myParent;
		Assert.Equal(6, Objects[1].myWidth);
		// Delete removes the selected copy and the original stays; copy == null uses the engine's
		// overloaded equality, which is true for a destroyed object.
		Press("LevelEditorUI.PressedDelete");
		Assert.Single(Objects);
		Assert.True(copy == null);
		Press("LevelEditorUI.PressedCreateText");
		Do("click " + Spawn);
		Press("LevelEditorUI.PressedEditText");
		// Colons and semicolons are dropped from the typed text, so "Go: left; now" becomes "Go
		// left now"; the text object is Objects[1], after the rectangle.
		Do("type LevelEditorUI.editTextInputField Go: left; now");
		Press("LevelEditorUI.ClickedEditTextInputYes");
		Assert.Equal("Go left now", Objects[1].GetComponent<TextMesh>().text);
		Assert.False(Ui.editTextInput.activeSelf);
	}

	[Fact]
	public void SavedFileHoldsEveryObjectAndLoadsBackTheSame() {
		// The save runs after CommaDecimals(), while every number asserted in the records below is
		// written with a point, as in 26.5.
		CommaDecimals();
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		Do("click " + Spawn);
		Do("type LevelEditorUI.widthInput 5");
		Do("type LevelEditorUI.rotationInput 45");
		Press("LevelEditorUI.tappedInteractive");
		Press("LevelEditorUI.TappedSleeping");
		// The 135-pixel drag moves the rectangle 10 units, from 16.5 to the 26.5 in its record.
		Do("drag 1183 527 1318 527");
		// With nothing selected after this click, the two toggles below leave the later landmine
		// not sleeping: its record ends in -120, where the sleeping rectangle's ends in -110.
		Do("click 1500 300");
		Press("LevelEditorUI.tappedInteractive");
		Press("LevelEditorUI.TappedSleeping");
		Press("LevelEditorUI.CreateMiscObject", "Landmine");
		Press("LevelEditorUI.PressedCreateText");
		Press("LevelEditorUI.PressedDialogue", "Background");
		Press("LevelEditorUI.PressedDialogue", "SelectBack2");
		Press("LevelEditorUI.ExitBackgroundMenu");
		Save("Hills");
		// Records split on ';' are the header, one record per object in creation order, then the
		// two trailing records -10: and 0:, which match the bike display's world x -10 and y 0.
		string[] records = File.ReadAllText(Files.Single()).Split(';');
		Assert.Equal("Title:Hills,Description:Empty,Playcount:0,Playable:1,Creator:You,Background:1", records[0]);
		Assert.Equal(6, records.Length);
		// In the rectangle's record, field 8 is the height 10, field 11 the width 5 and field 12
		// the type 0, the same layout GameSceneTests.O writes.
		Assert.Equal("26.5:-1:0:45:False:True:RGBA(1, 1, 1, 255):10:1:RGBA(0, 0, 0, 255):5:0:(0, 0):64:(0, 0):-110:", records[1]);
		Assert.StartsWith("16.5:-1:0:45:False:False:", records[2]);
		Assert.EndsWith(":8:(0, 0):64:(0, 0):-120:", records[2]);
		Assert.EndsWith(":-1:(0, 0):64:(0, 0):-120:Text:RGBA(1, 1, 1, 1):", records[3]);
		Assert.Equal(new[] { "-10:", "0:" }, records.Skip(4));

		string name = Path.GetFileName(Files.Single());
		// New empties the scene first, so the three objects seen after the load come from the
		// file.
		New();
		Assert.Empty(Objects);
		Press("LevelEditorUI.PressedLoad");
		Assert.Equal("Hills", Ui.levelBoxesManager[0].transform.FindChild("Text").GetComponent<Text>().text);
		Press("LevelEditorUI.ClickedLevelManagerMap", "0");
		// Choosing box 0 sets localLevelName to the saved file's name and restores the title, the
		// background and each object's position, size, rotation and flags.
		Assert.Equal(name, LevelEditorUI.localLevelName);
		Assert.Equal(("Hills", "1"), (Ui.levelTitle, Ui.backgroundId));
		Assert.Equal(new[] { 0, 8, -1 }, Objects.Select(t => t.objectType));
		TouchObject r = Objects[0];
		Assert.Equal((26.5f, 5, 10, 45), (r.myParent.transform.position.x, r.myWidth, r.myHeight, r.myRotation));
		Assert.True(r.amIInteractive && r.amISleeping && !Objects[1].amISleeping);
		Assert.Equal("Text", Objects[2].GetComponent<TextMesh>().text);
		Assert.True(Ui.saveSettings.activeSelf);
	}

	[Fact]
	public void TitleIsTypedUpToFifteenCharactersAndLosesSeparators() {
		Open();
		Save("Valley of the long rides");
		// The typed title is cut to its first 15 characters, "Valley of the l".
		Assert.StartsWith("Title:Valley of the l,", File.ReadAllText(Files.Single()));
		Press("LevelEditorUI.PressedDialogue", "Title");
		// Semicolons and colons are removed and the comma becomes a point; these characters
		// separate the saved header's fields and the records.
		Do("type LevelEditorUI.editInputField a;b:c,d");
		Press("LevelEditorUI.ClickedEditInputYes");
		Assert.Equal("abc.d", Ui.levelTitle);
		Assert.False(Ui.editInput.activeSelf);
	}

	[Fact]
	public void AnEmptyTitleIsRefusedAndTheDialogueBlocksEditing() {
		Open();
		Press("LevelEditorUI.PressedDialogue", "Save");
		// ";:" leaves an empty title once separators go, so Yes keeps the dialogue open, no file
		// is written, and shape buttons do nothing while it is shown.
		Do("type LevelEditorUI.editInputField ;:");
		Press("LevelEditorUI.ClickedEditInputYes");
		Assert.True(Ui.editInput.activeSelf);
		Assert.Empty(Files);
		Press("LevelEditorUI.CreateObject", "0");
		Assert.Empty(Objects);
		Press("LevelEditorUI.ClickedEditInputNo");
		Assert.False(Ui.editInput.activeSelf);
		Assert.False(Ui.saveSettings.activeSelf);
	}

	[Fact]
	public void LevelManagerPagesSixAtATime() {
		Open();
		// Seven levels titled L0 to L6, each saved and then cleared with New.
		for (int i = 0; i < 7; i++) {
			Save("L" + i);
			New();
		}
		Press("LevelEditorUI.PressedLoad");
		// The Text components themselves are kept, so reading .text again after paging gives the
		// boxes' new contents.
		Text[] boxes = Ui.levelBoxesManager.Select(b => b.transform.FindChild("Text").GetComponent<Text>()).ToArray();
		string[] first = boxes.Select(b => b.text).ToArray();
		Assert.Equal(6, first.Distinct().Count(t => t.StartsWith("L")));
		// Previous on page 0 and Next on the last page leave the page unchanged; page 1 holds only
		// the seventh level, in box 0, and the other five boxes are blank.
		Press("LevelEditorUI.PreviousLevelManager");
		Assert.Equal(0, Ui.levelManagerPage);
		Press("LevelEditorUI.NextLevelManager");
		Assert.Equal(1, Ui.levelManagerPage);
		Assert.Equal(7, first.Append(boxes[0].text).Distinct().Count());
		Assert.All(boxes.Skip(1), b => Assert.Equal("", b.text));
		Press("LevelEditorUI.NextLevelManager");
		Assert.Equal(1, Ui.levelManagerPage);
		Press("LevelEditorUI.PreviousLevelManager");
		Assert.Equal(first, boxes.Select(b => b.text));
		// Clicking box 5 opens the sixth listed level under its title and closes the level list.
		Press("LevelEditorUI.ClickedLevelManagerMap", "5");
		Assert.Equal(first[5], Ui.levelTitle);
		Assert.False(Ui.levelSelect.activeSelf);
	}

	[Fact]
	public void TestPlaysTheLevelAndComesBack() {
		Open();
		Press("LevelEditorUI.CreateObject", "1");
		// With no title yet, test play first asks for one through the edit input; only the second
		// press, after "Ride" is entered, goes to the Game scene.
		Press("LevelEditorUI.PressedTestPlay");
		Assert.True(Ui.editInput.activeSelf);
		Do("type LevelEditorUI.editInputField Ride");
		Press("LevelEditorUI.ClickedEditInputYes");
		Press("LevelEditorUI.PressedTestPlay");
		Engine.Frame();
		Assert.Equal("Game", Engine.SceneName);
		Assert.True(((Gameplay)Show("Gameplay")).backToEditor.gameObject.activeSelf);
		Assert.Equal("Ride", LevelEditorUI.currentLevel.name);
		Run(0.5f);
		// Back to editor returns with the title and the single circle (type 1) restored.
		Press("Gameplay.PressedBackToEditor");
		Engine.Frame();
		Assert.Equal("Level Editor", Engine.SceneName);
		Assert.Equal("Ride", Ui.levelTitle);
		Assert.Equal(1, Objects.Single().objectType);
	}

	[Fact]
	public void NewLevelAndBackToMenuSavingATitledLevel() {
		Open();
		Press("LevelEditorUI.CreateObject", "0");
		// An untitled level is not saved on leaving for the menu.
		Press("LevelEditorUI.PressedBackToMenu");
		Assert.Empty(Files);
		Load("Level Editor");
		Press("LevelEditorUI.PressedDialogue", "Title");
		Do("type LevelEditorUI.editInputField Trip");
		Press("LevelEditorUI.ClickedEditInputYes");
		Press("LevelEditorUI.CreateObject", "0");
		// New clears the objects, the title and localLevelName, each left null or empty since
		// their concatenation is empty; the first "Trip" is never written, as Files.Single below
		// shows.
		New();
		Assert.Empty(Objects);
		Assert.Equal("", Ui.levelTitle + LevelEditorUI.localLevelName);
		Press("LevelEditorUI.PressedDialogue", "Title");
		Do("type LevelEditorUI.editInputField Trip");
		Press("LevelEditorUI.ClickedEditInputYes");
		Press("LevelEditorUI.CreateObject", "0");
		// Leaving for the menu with a title set saves the level.
		Press("LevelEditorUI.PressedBackToMenu");
		Engine.Frame();
		Assert.Equal("Main Menu", Engine.SceneName);
		Assert.StartsWith("Title:Trip,", File.ReadAllText(Files.Single()));
	}
}
