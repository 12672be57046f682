/*
 * Runs the level editor screen. Each frame it clamps the camera, reads the opacity slider, turns
 * drags, scrolls and pinches into moves, resizes, rotations or zooms, pushes the panel's shape
 * settings into the selected object, and picks objects by touch or click. Shared fields such as
 * shapeWidth, shapeColor and shapeIsFixed hold the editing state: ClickedObject copies a chosen
 * object's values into them, Update writes them back every frame, and CreateGObject stamps them
 * onto new objects. Levels are saved as ASCII text under persistentDataPath/LocalLevels, with ';'
 * between records, ',' between header fields and ':' between object fields. Publishing,
 * registering and logging in run as coroutines that post forms to Settings.host, while nine dialog
 * flags make most input handlers return early.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public class LevelEditorUI : MonoBehaviour {

    public const bool notUsingTouch = true;

    /// <summary>
    /// Static, so these values outlive Application.LoadLevel. PressedTestPlay sets playIsTest to
    /// true and playIsOnline to false just before it loads the "Game" scene.
    /// </summary>
    public static bool playIsTest = false;
    public static bool playIsOnline = false;
    /// <summary>
    /// When this is true at Start, the editor reloads the file named by localLevelName. Start then
    /// clears it, so the reload happens once per return.
    /// </summary>
    public static bool cameBackFromGame = false;

    /// <summary>
    /// PressedTestPlay builds this from the header fields just before the scene switch. It is
    /// static so that the next scene can still reach it.
    /// </summary>
    public static Level currentLevel;

    public GameObject spawnPos;
    public Camera cam;
    public GameObject textPrefab;
    /// <summary>
    /// shapeWidth, shapeHeight and shapeRotation mirror the three input fields. TextHandler parses
    /// the fields into them whenever none of the fields is being typed into.
    /// </summary>
    public int shapeWidth;
    public int playCount = 0;
    public int playableCharacter;
    public int shapeHeight;
    public int shapeRotation;
    public Color shapeColor;
    public Color shapeOutlineColor;
    /// <summary>
    /// Opacity from 0 to 1, derived from the slider knob's x by OpacitySlider and turned back into
    /// a knob position by UpdateConfigurables.
    /// </summary>
    public float shapeOpacity;
    /// <summary>
    /// The level header values written into every save. Start and LoadALevel reset them to these
    /// defaults before anything else reads them.
    /// </summary>
    public string description = "Empty";
    public string levelTitle = string.Empty;
    /// <summary>
    /// "0" and "1" pick the two preset backgrounds. "-1" means the custom colour swatch is chosen
    /// but no colour has been dragged yet. A value such as "255v128v0" stores a custom colour as R,
    /// G and B joined by 'v'.
    /// </summary>
    public string backgroundId = "0";
    /// <summary>
    /// The local x range of sliderButton. A knob at opacitySliderMin means opacity 0 and a knob at
    /// opacitySliderMax means opacity 1.
    /// </summary>
    public float opacitySliderMax;
    public float opacitySliderMin;
    public GameObject sliderButton;
    public bool shapeIsInteractive;
    public bool shapeIsFixed;
    public bool shapeIsSleeping;
    /// <summary>
    /// Index of the active tab, used to choose the entry of toggledMenus to show and the entry of
    /// mainToggles to highlight. Tab 0 is the move tab where dragging and pinching act. Tab 1 shows
    /// the shape extras, tab 4 the text editing button and tab 6 the script buttons.
    /// </summary>
    public int currentMenu;
    /// <summary>
    /// Zero-based page shown by the level manager. Each page lists six files, so page 2 starts at
    /// file index 12.
    /// </summary>
    public int levelManagerPage = 0;

    /// <summary>
    /// Cleared once a two-finger pinch acts. While it is false, Update skips MovePos, so the finger
    /// still on the screen after a pinch does not drag anything. It turns true again only after
    /// every finger has been lifted.
    /// </summary>
    public bool releasedAfterPinchZoom = true;

    /// <summary>
    /// One image per tab, indexed like currentMenu. UpdateGreyedAreas gives the active one
    /// mainToggleActive and the rest mainToggleGreyed.
    /// </summary>
    public Image[] mainToggles;
    public Color mainToggleGreyed;
    public Color mainToggleActive;

    public GameObject interactiveCheckBox;
    public GameObject lockRotationCheckBox;
    public GameObject lockScaleCheckBox;
    public GameObject fixedCheckBox;
    public GameObject sleepingCheckBox;
    public GameObject shapeAndMoveMenu;

    /// <summary>
    /// 0 means no slider drag is running. The first drag event seeds it with the pointer x, and
    /// stopDraggingSlider resets it on release.
    /// </summary>
    public float lastPointerSliderX = 0f;
    public GameObject[] toggledMenus;
    public GameObject crosshairColor;
    public GameObject crosshairColorBack;
    /// <summary>
    /// Shared by dragCrosshair and dragCrosshairBack. 0 again means no drag is running, and
    /// stopDraggingCrosshair resets both on release.
    /// </summary>
    public float lastPointerCrosshairX = 0f;
    public float lastPointerCrosshairY = 0f;
    public Color crossHairColor;
    public Texture2D colorPicker;
    public GameObject colorPickerObject;
    /// <summary>
    /// Chooses which colour dragCrosshair writes: 0 is the fill colour, 1 is the outline colour and
    /// -1 is none.
    /// </summary>
    public int selectedColor;
    public Image shapeColorObj;
    public Image outlineColorObj;
    /// <summary>
    /// Crosshair positions of the last picked fill and outline colours. OpenColorPicker restores
    /// them when the picker reopens, and CreateGObject copies them onto new objects.
    /// </summary>
    Vector2 shapeColorCoords;
    Vector2 outlineColorCoords;

    /// <summary>
    /// Indexed directly by a Shapes value, so each prefab's slot number must equal its enum value.
    /// For example, Glass = 18 reads objPrefabs[18].
    /// </summary>
    public GameObject[] objPrefabs;

    public GameObject moveMenuExtras;
    public GameObject shapeMenuExtras;

    /// <summary>
    /// For shapes and misc items, selectedObj is the child that carries the TouchObject, not the
    /// prefab root. For text it is the root itself. selectedPlayerObj holds the player display when
    /// that was the last thing tapped.
    /// </summary>
    public GameObject selectedObj;
    public GameObject selectedPlayerObj;

    public GameObject backgroundImage;

    public GameObject levelSelect;
    /// <summary>
    /// True while the level manager panel is open. Together with the other in... flags, it blocks
    /// editing input.
    /// </summary>
    bool inLevelSelect = false;

    public PlayerObject pObj;

    public float slideMagnitudeX = 0f;
    public float slideMagnitudeY = 0f;

    public InputField widthInput;
    public InputField heightInput;
    public InputField rotationInput;
    Vector2 pointerPos = Vector2.zero;
    Vector2 pointerMovedBy = Vector2.zero;

    /// <summary>
    /// Both start locked. Scroll and pinch gestures change size only when lockScale is false, and
    /// two-finger twists change rotation only when lockRotation is false.
    /// </summary>
    public bool lockRotation = true;
    public bool lockScale = true;
    public bool inColorMenu = false;
    public float scaleMultiplier = 12f;
    public float playerScaleMultiplier = 1f;
    public float camScaleMultiplier = 1f;
    public float camSizeScaleMultiplier = 1f;


    private bool resetTouch = false;

    public int camSizeMin;
    public int camSizeMax;
    public Vector2 spawnOffset;

    public GameObject uiContainer;
    public float moveSpeed = 5f;

    /// <summary>
    /// Every placed object known to the editor. pressedSave writes a record for each entry, Update
    /// tests each entry for touches, and LoadALevel destroys them all before it reads a file.
    /// </summary>
    public GameObject[] touchObjects;

    /// <summary>
    /// Start-position marker. Its local x and y are saved as the last two records of a level file,
    /// and LoadALevel centres the camera on it.
    /// </summary>
    public GameObject bikeDisplay;
    /// <summary>
    /// World position of the pointer on the previous drag frame. Vector3.zero means no sample has
    /// been taken yet, so the next frame only records the pointer instead of moving anything.
    /// </summary>
    public Vector3 screenPos;

    public Sprite[] plusMisc;
    public Sprite[] minusMisc;
    public Image[] miscImages;
    /// <summary>
    /// One flag per misc tab, true while that tab is expanded. OpenMiscTab collapses any other open
    /// tab first, so at most one stays open after it returns.
    /// </summary>
    public bool[] openMiscTabs;

    /// <summary>
    /// The six level boxes of the manager page. The box index plus levelManagerPage * 6 gives the
    /// file index.
    /// </summary>
    public GameObject[] levelBoxesManager;
    public GameObject nextLevelManager;
    public GameObject prevLevelManager;

    public GameObject editInput;
    public InputField editInputField;
    public bool inSaveInput = false;
    public bool inEditTitleInput = false;
    public bool inEditDescriptionInput = false;
    public bool inEditCharactersInput = false;
    public bool inEditBackgroundInput = false;

    public GameObject editTextInput;
    public bool inEditTextInput = false;
    public InputField editTextInputField;

    public Text editLevelText;
    public Text editLevelPlaceholderText;

    public GameObject editTextObj;

    public GameObject saveSettings;

    /// <summary>
    /// Name of this level's file under LocalLevels. It is also sent as the uid when publishing. It
    /// is empty until the first save and static so a test play can return to the same file.
    /// </summary>
    public static string localLevelName = string.Empty;

    public bool inPublishMenu = false;
    public GameObject publishMenu;
    public GameObject loginMenu;
    public GameObject registerSubmitMenu;
    public InputField registerUsernameField;
    public InputField registerPasswordField;
    public GameObject loginSubmitMenu;
    public InputField loginUsernameField;
    public InputField loginPasswordField;
    public GameObject loggingIn;
    public Text loggingInText;

    public GameObject submitLevelMenu;
    public Text submitLevelTitle;
    public Text submitLevelUsername;
    public GameObject replaceBox;
	
	public GameObject backgroundMenu;
	public Image back1;
	public Image back2;
	public Image backColour;
	/// <summary>
	/// Custom background colour picked with the background crosshair. Its RGB bytes are also kept
	/// in text form in backgroundId.
	/// </summary>
	public Color32 backColourValue;
	public GameObject backColorCrosshair;

    public GameObject addScript;
    public GameObject editScript;

    /// <summary>
    /// Closes the background panel and clears its flag, so the per-frame editing input resumes.
    /// </summary>
    public void ExitBackgroundMenu()
    {
        inEditBackgroundInput = false;
        backgroundMenu.SetActive(false);
    }

    /// <summary>
    /// Grows the array by one: copies the old entries in order into an array one longer, then puts
    /// obj in the last slot.
    /// </summary>
    public void AddTouchObject(GameObject obj)
    {
        GameObject[] oldObjects = touchObjects;
        touchObjects = new GameObject[touchObjects.Length + 1];
        for (int i = 0; i < oldObjects.Length; i++)
        {
            touchObjects[i] = oldObjects[i];
        }
        touchObjects[touchObjects.Length - 1] = obj;
    }

    /// <summary>
    /// Hides every publish sub-panel and clears inPublishMenu. The coroutines call this and then
    /// PressedDialogue("Publish") to rebuild whichever panel matches the current login state.
    /// </summary>
    public void ClosePublishMenu()
    {
        inPublishMenu = false;
        publishMenu.SetActive(false);
        loginMenu.SetActive(false);
        registerSubmitMenu.SetActive(false);
        loginSubmitMenu.SetActive(false);
        loggingIn.SetActive(false);
        replaceBox.SetActive(false);
    }

    /// <summary>
    /// Nulls every slot holding obj, including duplicates, and then compacts the array with
    /// CleanTouchObjects, so the removal leaves no holes.
    /// </summary>
    public void RemoveTouchObject(GameObject obj)
    {
        for (int i = 0; i < touchObjects.Length; i++)
        {
            if (touchObjects[i] == obj)
            {
                touchObjects[i] = null;
            }
        }
        CleanTouchObjects();
    }

    /// <summary>
    /// "Add" marks the selected object as having a script and redraws the menus. Tab 6 then shows
    /// the edit button instead of the add button.
    /// </summary>
    public void PressedScript(string input)
    {
        if (input == "Add")
        {
            if (selectedObj != null)
            {
                selectedObj.GetComponent<TouchObject>().hasScript = true;
                Settings.GetSeamless().ClickSound();
                UpdateMenu();
            }
        }
        else if (input == "Edit")
        {

        }
    }

    public void ClickReplace(bool answer)
    {
    }

    /// <summary>
    /// Works in two passes: it counts the non-null entries, then copies them in their original
    /// order into an array of exactly that size. For example, [A, null, B] becomes [A, B].
    /// </summary>
    void CleanTouchObjects()
    {
        int count = 0;
        for (int i = 0; i < touchObjects.Length; i++)
        {
            if (touchObjects[i] != null) { count++; }
        }
        GameObject[] oldObjects = touchObjects;
        touchObjects = new GameObject[count];
        int next = 0;
        for (int i = 0; i < oldObjects.Length; i++)
        {
            if (oldObjects[i] != null)
            {
                touchObjects[next] = oldObjects[i];
                next++;
            }
        }
    }

    /// <summary>
    /// Shows one page of six local level files. It collects the files, clears all six labels, fills
    /// the labels for this page with each file's title, then dims or lights the arrows.
    /// </summary>
    public void OpenLevelManager()
    {
        levelSelect.SetActive(true);
        inLevelSelect = true;
        // Levels live in a LocalLevels folder under the platform's persistent data path, the same
        // folder pressedSave and LoadALevel use.
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/LocalLevels/");
        FileInfo[] info = dir.GetFiles("*.*");
        List<FileInfo> collector = new List<FileInfo>();
        for (int i = 0; i < info.Length; i++)
        {
            // Names starting with '.' are skipped. ClickedLevelManagerMap filters the same way, so
            // a box index points at the same file that supplied its title.
            if (!info[i].Name.StartsWith("."))
            {
                collector.Add(info[i]);
            }
        }
        FileInfo[] newInfo = collector.ToArray();
        int total = newInfo.Length;
        // total becomes the number of files from this page on. With 14 files on page 1, extra is 6
        // and total is 8, so six boxes are filled and the next arrow is lit. On page 2, total is 2
        // and the arrow is dimmed.
        int extra = levelManagerPage * 6;
        total -= extra;

        for (int i = 0; i < 6; i++)
        {
            // All six labels are cleared first, so boxes past the last file on this page show no
            // title from an earlier page.
            levelBoxesManager[i].transform.FindChild("Text").GetComponent<Text>().text = string.Empty;
        }
        for (int i = 0; i < Mathf.Clamp(total, 0, 6); i++)
        {
            levelBoxesManager[i].SetActive(true);
            // Only the header is read. It takes the text before the first ';', its first ','
            // field, and the part after ':'. For example, "Title:Hill,Description:..." yields
            // "Hill".
            byte[] levelBytes = File.ReadAllBytes(newInfo[i + extra].FullName);
            string levelText = System.Text.Encoding.ASCII.GetString(levelBytes);
            string[] lines = levelText.Split(';');
            string levelData = lines[0];
            string[] levelDataSplit = levelData.Split(',');
            string title = levelDataSplit[0].Split(':')[1];
            levelBoxesManager[i].transform.FindChild("Text").GetComponent<Text>().text = title;
        }
        // The arrow's alpha doubles as its enabled state: 1.0 means another page exists and 0.15
        // means it does not. NextLevelManager and PreviousLevelManager check the alpha before
        // paging.
        if (total > 6)
        {
            nextLevelManager.GetComponent<Image>().color = new Color(nextLevelManager.GetComponent<Image>().color.r, nextLevelManager.GetComponent<Image>().color.g, nextLevelManager.GetComponent<Image>().color.b, 1.0f);
        }
        else
        {
            nextLevelManager.GetComponent<Image>().color = new Color(nextLevelManager.GetComponent<Image>().color.r, nextLevelManager.GetComponent<Image>().color.g, nextLevelManager.GetComponent<Image>().color.b, 0.15f);
        }
        if (levelManagerPage > 0)
        {
            prevLevelManager.GetComponent<Image>().color = new Color(prevLevelManager.GetComponent<Image>().color.r, prevLevelManager.GetComponent<Image>().color.g, prevLevelManager.GetComponent<Image>().color.b, 1.0f);
        }
        else
        {
            prevLevelManager.GetComponent<Image>().color = new Color(prevLevelManager.GetComponent<Image>().color.r, prevLevelManager.GetComponent<Image>().color.g, prevLevelManager.GetComponent<Image>().color.b, 0.15f);
        }
    }

    /// <summary>
    /// map is the box index from 0 to 5. It is offset by the current page to find the file, loads
    /// it, and closes the panel.
    /// </summary>
    public void ClickedLevelManagerMap(int map)
    {
        DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/LocalLevels/");
        FileInfo[] info = dir.GetFiles("*.*");
        List<FileInfo> collector = new List<FileInfo>();
        for (int i = 0; i < info.Length; i++)
        {
            if (!info[i].Name.StartsWith("."))
            {
                collector.Add(info[i]);
            }
        }
        FileInfo[] newInfo = collector.ToArray();
        int extra = levelManagerPage * 6;
        // A tap on a box with no file behind it does nothing, so the panel stays open.
        if (newInfo.Length > (map + extra) && newInfo[map + extra].Name != string.Empty) 
        {
            LoadALevel(newInfo[map + extra].Name);
            CloseLevelManager();
        }
    }

    public void CloseLevelManager()
    {
        inLevelSelect = false;
        levelSelect.SetActive(false);
    }

    public void NextLevelManager()
    {
        // A dimmed arrow means there is no further page, so the page index is left unchanged.
        if (nextLevelManager.GetComponent<Image>().color.a != 1.0f) { return; }
        levelManagerPage++;
        OpenLevelManager();
    }

    public void PreviousLevelManager()
    {
        if (prevLevelManager.GetComponent<Image>().color.a != 1.0f) { return; }
        if (levelManagerPage == 0) { return; }
        levelManagerPage--;
        OpenLevelManager();
    }

    /// <summary>
    /// Resets the header fields to their defaults, hides every tab panel, and then shows only tab 1
    /// through UpdateMenu. It seeds the three inputs from the shared fields before TextHandler
    /// first parses them.
    /// </summary>
    void Start()
    {
        currentMenu = 1;
        playCount = 0;
        playableCharacter = 1;
        backgroundId = "0";
        description = "Empty";
        levelTitle = string.Empty;
        UpdateGreyedAreas();
        for (int i = 0; i < toggledMenus.Length; i++)
        {
            toggledMenus[i].SetActive(false);
        }
        UpdateMenu();
        widthInput.text = string.Empty + shapeWidth;
        heightInput.text = string.Empty + shapeHeight;
        rotationInput.text = string.Empty + shapeRotation;
        // After a test play, the same file is loaded back. Otherwise the file name is cleared, so
        // the first save creates a new file instead of overwriting the previous level.
        if (cameBackFromGame)
        {
            cameBackFromGame = false;
            if (localLevelName != string.Empty)
            {
                LoadALevel(localLevelName);
            }
        }
        else
        {
            localLevelName = string.Empty;
        }
        // The save settings panel starts hidden unless a title and a file name both exist, which
        // only happens here after a reload.
        ToggleSaveSettings();
    }

    /// <summary>
    /// Keeps the spawn marker at a fixed fraction of the view right of and slightly below the
    /// camera centre, so it scales with zoom. With orthographicSize 100, the offset is (41.25,
    /// -2.5).
    /// </summary>
    private void UpdateSpawn()
    {
        spawnOffset = new Vector2(cam.orthographicSize * 0.4125F, -(cam.orthographicSize * 0.025F));
        spawnPos.transform.position = new Vector3(cam.transform.position.x + spawnOffset.x , cam.transform.position.y + spawnOffset.y, spawnPos.transform.position.z);
    }
	

    /// <summary>
    /// Dims both preset thumbnails and their frames to alpha 0.35, then raises the chosen one to
    /// alpha 1.
    /// </summary>
    private void RefreshBackgrounds(){
		back1.color = new Color(back1.color.r,back1.color.g,back1.color.b,0.35f);
		back1.transform.parent.GetComponent<Image>().color = new Color(back1.transform.parent.GetComponent<Image>().color.r,back1.transform.parent.GetComponent<Image>().color.g,back1.transform.parent.GetComponent<Image>().color.b,0.35f);
		back2.color = new Color(back2.color.r,back2.color.g,back2.color.b,0.35f);
		back2.transform.parent.GetComponent<Image>().color = new Color(back2.transform.parent.GetComponent<Image>().color.r,back2.transform.parent.GetComponent<Image>().color.g,back2.transform.parent.GetComponent<Image>().color.b,0.35f);
		if(backgroundId == "0"){
			back1.color = new Color(back1.color.r,back1.color.g,back1.color.b,1.0f);
			back1.transform.parent.GetComponent<Image>().color = new Color(back1.transform.parent.GetComponent<Image>().color.r,back1.transform.parent.GetComponent<Image>().color.g,back1.transform.parent.GetComponent<Image>().color.b,1.0f);
		}else if(backgroundId == "1"){
			back2.color = new Color(back2.color.r,back2.color.g,back2.color.b,1.0f);
			back2.transform.parent.GetComponent<Image>().color = new Color(back2.transform.parent.GetComponent<Image>().color.r,back2.transform.parent.GetComponent<Image>().color.g,back2.transform.parent.GetComponent<Image>().color.b,1.0f);
		}else{
			// A custom id such as "12v200v34" is split on 'v' into three bytes for the colour
			// swatch. "-1" contains no 'v', so neither preset is lit and the swatch keeps its
			// colour.
			if(backgroundId.Contains("v")){
				string[] s = backgroundId.Split('v');
				backColourValue = new Color32(byte.Parse(s[0]),byte.Parse(s[1]),byte.Parse(s[2]),255);
				backColour.color = backColourValue;
			}
		}
    }

    /// <summary>
    /// Writes the level to its file and returns the bytes written. It returns null without writing
    /// when the title is empty. Records are joined by ';': the header first, then one record per
    /// touch object, then the start marker's x and y.
    /// </summary>
    private byte[] pressedSave(bool forOnline = false)
    {
		if(levelTitle == string.Empty){return null;}
        if (localLevelName == string.Empty)
        {
            // If there is no file name yet, it draws 20 characters from the 36 letters and digits
            // and repeats until no file of that name exists, so a new level never overwrites an
            // old one.
            string alphaAndInt = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            do
            {
                localLevelName = string.Empty;
                for (int i = 0; i < 20; i++)
                {
                    localLevelName += alphaAndInt[UnityEngine.Random.Range(0, alphaAndInt.Length)];
                }
            }
            while (File.Exists(Application.persistentDataPath + "/LocalLevels/" + localLevelName));
        }
		string path = Application.persistentDataPath + "/LocalLevels/" + localLevelName;	
		string[] details = new string[touchObjects.Length + 3];
		
		int levelPlayCount = playCount;
		// For an online copy, the play count is written as 0 and the creator as "Null" instead of
		// "You".
		if(forOnline){levelPlayCount = 0;}
        string creator = "You";
        if (forOnline)
        {
            creator = "Null";
        }
		// The header has six comma-separated key:value pairs. LoadALevel reads them by position (0
		// title, 1 description, 2 play count, 3 playable, 5 background), so their order must not
		// change.
		details[0] = "Title:" + levelTitle + ",Description:" + description + ",Playcount:"+levelPlayCount+",Playable:"+playableCharacter+",Creator:"+creator+",Background:"+backgroundId;
		
		for(int i = 0; i < touchObjects.Length; i++){
			TouchObject t = touchObjects[i].GetComponent<TouchObject>();
			if(t != null){
                // Sleep state is encoded as "-1" followed by "10" for sleeping or "20" for awake,
                // giving "-110" or "-120". LoadALevel strips the "-1" and reads the digit before
                // the first '0'.
                string status = "-1";
				if(t.amISleeping == true){status += "10";}else if(t.amISleeping == false){status += "20";}
				TextMesh textMesh = touchObjects[i].GetComponent<TextMesh>();
				// Text objects carry TouchObject and TextMesh on the same GameObject. Their
				// records hold 18 fields, position from their own transform, and end with the text
				// and its colour.
				if(textMesh != null){
					// Field positions are fixed because LoadALevel parses by index: 0-2 position,
					// 3 rotation, 4 fixed, 5 interactive, 6 fill colour, 7 height, 8 opacity, 9
					// outline colour, 10 width, 11 type, 13 scale multiplier, 15 status, 16-17
					// text.
					details[i+1] += t.transform.localPosition.x.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.transform.localPosition.y.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.transform.localPosition.z.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myRotation+":";
					details[i+1] += t.amIFixed+":";
					details[i+1] += t.amIInteractive+":";
					details[i+1] += t.myColor+":";
					details[i+1] += t.myHeight+":";
					details[i+1] += t.myOpacity.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myOutlineColor+":";
					details[i+1] += t.myWidth+":";
					details[i+1] += t.objectType+":";
					details[i+1] += t.outlineColorCoords+":";		
					details[i+1] += t.scaleMultiplier+":";
					details[i+1] += t.shapeColorCoords+":";
					details[i+1] += status+":";
					details[i+1] += textMesh.text+":";
					details[i+1] += textMesh.color+":";//18
				}else{
					// For shapes and misc items, TouchObject sits on a child, so the position
					// comes from the parent root. The root is what MovePos moves.
					details[i+1] += t.myParent.transform.localPosition.x.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myParent.transform.localPosition.y.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myParent.transform.localPosition.z.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myRotation+":";
					details[i+1] += t.amIFixed+":";
					details[i+1] += t.amIInteractive+":";
					details[i+1] += t.myColor+":";
					details[i+1] += t.myHeight+":";
					details[i+1] += t.myOpacity.ToString(CultureInfo.InvariantCulture)+":";
					details[i+1] += t.myOutlineColor+":";
					details[i+1] += t.myWidth+":";
					details[i+1] += t.objectType+":";
					details[i+1] += t.outlineColorCoords+":";		
					details[i+1] += t.scaleMultiplier+":";
					details[i+1] += t.shapeColorCoords+":";
					details[i+1] += status+":";
				}
			}
		}
		// The start marker's x and y take the last two records. LoadALevel reads them counting
		// from the end.
		details[touchObjects.Length + 1] = bikeDisplay.transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + ":";
		details[touchObjects.Length + 2] = bikeDisplay.transform.localPosition.y.ToString(CultureInfo.InvariantCulture) + ":";
		
		// Shortens Unity's fixed-decimal output by dropping all-zero fractions before ',' or ')'.
		// For example, "RGBA(1.000, 0.000, 0.000, 1.000)" becomes "RGBA(1, 0, 0, 1)", while
		// "0.500" is left as it is. The header record is skipped.
		for(int i = 0; i < details.Length; i++){
			if(i > 0){
				details[i] = details[i].Replace(".0000)", ")");
				details[i] = details[i].Replace(".000)", ")");
				details[i] = details[i].Replace(".00)", ")");
				details[i] = details[i].Replace(".0)", ")");
				details[i] = details[i].Replace(".0000,", ",");
				details[i] = details[i].Replace(".000,", ",");
				details[i] = details[i].Replace(".00,", ",");
				details[i] = details[i].Replace(".0,", ",");
			}
		}
		
        string levelText = string.Empty;
		// Records are joined with ';' and no separator follows the last one, so splitting on ';'
		// gives exactly details.Length records.
		for(int i = 0; i < details.Length; i++){
			levelText += details[i];
			if(i != details.Length - 1){
				levelText += ";";
			}
		}
		// ASCII encoding turns characters outside ASCII, for example in titles or text objects,
		// into '?' in the saved file.
		byte[] levelBytes = System.Text.Encoding.ASCII.GetBytes(levelText);
		File.WriteAllBytes(path, levelBytes);
        return levelBytes;
    }

    /// <summary>
    /// Per-frame loop, in this order: camera clamp, opacity slider, drag and zoom on tab 0, pushing
    /// panel values into the selection, then touch selection. An open dialog stops the gesture
    /// handling and the new selection.
    /// </summary>
    void Update()
    {
        CamRestrict();
        // The nine in... flags mark open dialogs. The slider is read only when none of them is
        // set.
        if (!inColorMenu && !inLevelSelect && !inSaveInput && !inEditTitleInput && !inEditDescriptionInput && !inEditBackgroundInput && !inPublishMenu && !inEditCharactersInput && !inEditTextInput)
        {
            OpacitySlider();
        }
        if (!inColorMenu && !inLevelSelect && !inSaveInput && !inEditTitleInput && !inEditDescriptionInput && !inEditBackgroundInput && !inPublishMenu && !inEditCharactersInput && !inEditTextInput)
        {
            // Dragging and zooming act only on the move tab. MovePos also waits until the fingers
            // from the last pinch are lifted.
            if (currentMenu == 0)
            {
                if (releasedAfterPinchZoom == true)
                {
                    MovePos();
                }
                PinchScale();
            }
        }
        if (currentMenu == 0)
        {
            if (selectedObj != null || selectedPlayerObj != null)
            {
                // TextHandler runs first so the inputs are non-empty and within the object's
                // limits before the int.Parse calls below read them.
                TextHandler();
				if(selectedObj != null && selectedPlayerObj == null){
					shapeAndMoveMenu.SetActive(true);
					// Writes the panel's settings into the selected object every frame.
					// ClickedObject first copies the object's own values into the panel, so a
					// fresh selection is not overwritten with the previous object's settings.
					selectedObj.GetComponent<TouchObject>().UpdateOpacity(shapeOpacity);
					selectedObj.GetComponent<TouchObject>().SetFixed(shapeIsFixed);
                    selectedObj.GetComponent<TouchObject>().SetSleeping(shapeIsSleeping);
					selectedObj.GetComponent<TouchObject>().SetInteractive(shapeIsInteractive);
					selectedObj.GetComponent<TouchObject>().UpdateShapeColor(shapeColor);
					selectedObj.GetComponent<TouchObject>().UpdateOutlineColor(shapeOutlineColor);
					// Circles and text have a single size: the width field drives both sides, and
					// the height field is disabled, greyed and mirrored from the width.
					if (selectedObj.GetComponent<TouchObject>().objectType != (int)Shapes.Circle && selectedObj.GetComponent<TouchObject>().objectType != (int)Shapes.Text)
					{
						heightInput.enabled = true;
						heightInput.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
						// A focused field is skipped so a half-typed number is not applied. It is
						// also skipped while the on-screen keyboard is up.
						if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
						{
							selectedObj.GetComponent<TouchObject>().SetWidth(int.Parse(widthInput.text));
						}
						if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
						{
							selectedObj.GetComponent<TouchObject>().SetHeight(int.Parse(heightInput.text));
						}
					}
					else
					{
						heightInput.enabled = false;
						heightInput.GetComponent<Image>().color = new Color32(52, 52, 52, 255);
						// size stays 0 while the width field is being edited, and 0 means no
						// resize this frame, so the object is never set to size 0 from here.
						int size = 0;
						if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
						{
							size = int.Parse(widthInput.text);
						}
						if (size != 0) { selectedObj.GetComponent<TouchObject>().SetWidth(size); }
						if (size != 0) { selectedObj.GetComponent<TouchObject>().SetHeight(size); }
						if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
						{
							heightInput.text = string.Empty + size;
						}
						if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
						{
							widthInput.text = string.Empty + size;
						}
					}
					if (!rotationInput.isFocused && !TouchScreenKeyboard.visible)
					{
						selectedObj.GetComponent<TouchObject>().SetRotation(int.Parse(rotationInput.text));
					}
				}else if(selectedPlayerObj != null)
				{
					shapeAndMoveMenu.SetActive(false);
				}
            }
        }
		
		// This second TextHandler call runs even with nothing selected, so the inputs stay valid
		// for the next CreateGObject.
		TextHandler();
		bool touched = false;
		// Each touched object is selected in turn. If several report a touch in one frame, the
		// last one in touchObjects stays selected.
		foreach(GameObject g in touchObjects){
            TouchObject t = g.GetComponent<TouchObject>();
            if (t != null)
            {
                if (t.isTouched())
                {
                    // With a dialog open, the rest of Update is abandoned for this frame,
                    // including the pinch-release reset at the end.
                    if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
                    ClickedObject(t.gameObject);
                    setCurrentMenu(0);
                    selectedObj = t.gameObject;
                    selectedPlayerObj = null;
                    shapeAndMoveMenu.SetActive(true);
                    touched = true;
                    UpdateGreyedAreas();
                    UpdateMenu();
                }
            }
        }
        // The player is checked only when no placed object was touched, so objects win over the
        // player.
        if (!touched)
        {
            if (pObj.isTouched())
            {
                if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
                setCurrentMenu(0);
                ClickedPlayer(pObj.gameObject);
                touched = true;
            }
        }
        // A fresh press on empty space inside the editing area, on the move tab, clears the
        // selection. Presses over the side and top panels fail InEditorBoundaries and keep it, so
        // panel buttons can still act on the selected object.
        if (!touched)
        {
            if ((Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
            {
                if (currentMenu == 0)
                {
                    if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
                    if (Input.touchCount > 0)
                    {
                        Vector3 pos = Input.GetTouch(0).position;
                        if (!InEditorBoundaries(pos.x, pos.y))
                        {
                            return;
                        }

                    }
                    if (Input.GetMouseButtonDown(0))
                    {
                        Vector3 pos = Input.mousePosition;
                        if (!InEditorBoundaries(pos.x, pos.y))
                        {
                            return;
                        }
                    }
                    selectedObj = null;
                    selectedPlayerObj = null;
                    shapeAndMoveMenu.SetActive(false);
                }
            }
        }
        // Once every finger is lifted after a pinch, single-finger dragging is allowed again.
        if(!releasedAfterPinchZoom && Input.touchCount == 0){
            releasedAfterPinchZoom = true;
        }
    }

    /// <summary>
    /// The editing area as fractions of the screen: x between 21.35% and 93.6% of the width, y
    /// below 82.75% of the height, all bounds exclusive. On 1920x1080 this is x from 409.92 to
    /// 1797.12 and y from 0 to 893.7, so a point on the bottom row is outside.
    /// </summary>
    public bool InEditorBoundaries(float x, float y){
        float xL = (0.2135f)*Screen.width;
        float xR = (0.936f)*Screen.width;
        float yB = (0f)*Screen.height;
        float yT = (0.8275f)*Screen.height;
        if(x > xL && x < xR){
            if(y < yT && y > yB){
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Confirms whichever text dialog is open. ';' and ':' are removed and ',' becomes '.', because
    /// those characters separate records, fields and header pairs in the level file.
    /// </summary>
    public void ClickedEditInputYes(){
        if (inSaveInput)
        {
            levelTitle = editInputField.text;
            levelTitle = levelTitle.Replace(";", string.Empty);
            levelTitle = levelTitle.Replace(":", string.Empty);
            levelTitle = levelTitle.Replace(",", ".");
            // An empty title keeps the save dialog open. Saving would otherwise do nothing,
            // because pressedSave returns null without a title.
            if (levelTitle == string.Empty) { return; }
            inSaveInput = false;
            editInput.SetActive(false);
            pressedSave();
        }
        else if (inEditTitleInput)
        {
            levelTitle = editInputField.text;
            levelTitle = levelTitle.Replace(";", string.Empty);
            levelTitle = levelTitle.Replace(":", string.Empty);
            levelTitle = levelTitle.Replace(",", ".");
            inEditTitleInput = false;
            editInput.SetActive(false);
        }
        else if (inEditDescriptionInput)
        {
            description = editInputField.text;
            description = description.Replace(";", string.Empty);
            description = description.Replace(":", string.Empty);
            description = description.Replace(",", ".");
            // An empty description falls back to "Empty", the same default Start and LoadALevel
            // use.
            if (description == string.Empty)
            {
                description = "Empty";
            }
            inEditDescriptionInput = false;
            editInput.SetActive(false);
        }
        ToggleSaveSettings();
    }

    /// <summary>
    /// Cancels the title, description or save dialog without changing any value. The background,
    /// text and publish flags are left untouched.
    /// </summary>
    public void ClickedEditInputNo()
    {
        inSaveInput = false;
        inEditTitleInput = false;
        inEditDescriptionInput = false;
        editInput.SetActive(false);
        ToggleSaveSettings();
    }

    /// <summary>
    /// Applies the new text with ';' and ':' removed. Commas are allowed here because object fields
    /// are split only on ':'. The collider is replaced so the new one is sized to the changed text.
    /// </summary>
    public void ClickedEditTextInputYes() 
    { 
        selectedObj.GetComponent<TextMesh>().text = editTextInputField.text;
        selectedObj.GetComponent<TextMesh>().text = selectedObj.GetComponent<TextMesh>().text.Replace(";", string.Empty);
        selectedObj.GetComponent<TextMesh>().text = selectedObj.GetComponent<TextMesh>().text.Replace(":", string.Empty); 
        Destroy(selectedObj.GetComponent<BoxCollider2D>());
        selectedObj.AddComponent<BoxCollider2D>();
        inEditTextInput = false; 
        editTextInput.SetActive(false); 
    }

    public void ClickedEditTextInputNo() {
        inEditTextInput = false;
        editTextInput.SetActive(false);
    }

    /// <summary>
    /// Clamps zoom to camSizeMin to camSizeMax, and clamps the camera position to x within ±864 and
    /// y within ±510 world units. Pan and zoom code can overshoot because this runs at the start of
    /// each Update.
    /// </summary>
    private void CamRestrict(){
        if(cam.orthographicSize < camSizeMin){
            cam.orthographicSize = camSizeMin;
        }
        if (cam.orthographicSize > camSizeMax)
        {
            cam.orthographicSize = camSizeMax;
        }
        if(cam.transform.position.x < -864f)
        {
            cam.transform.position = new Vector3(-864f, cam.transform.position.y, cam.transform.position.z);
        }
        if(cam.transform.position.x > 864f)
        {
            cam.transform.position = new Vector3(864f, cam.transform.position.y, cam.transform.position.z);
        }
        if (cam.transform.position.y < -510f)
        {
            cam.transform.position = new Vector3(cam.transform.position.x, -510f, cam.transform.position.z);
        }
        if (cam.transform.position.y > 510f)
        {
            cam.transform.position = new Vector3(cam.transform.position.x, 510f, cam.transform.position.z);
        }
    }

    /// <summary>
    /// Does nothing while any input is focused or the on-screen keyboard is up, so typing is never
    /// rewritten mid-edit. Otherwise it fills empty inputs, clamps width and height to the selected
    /// object's limits, wraps rotation, and parses the three inputs into the shared fields.
    /// </summary>
    private void TextHandler()
    {
        if (widthInput.isFocused && !TouchScreenKeyboard.visible){return;}      
        if (heightInput.isFocused && !TouchScreenKeyboard.visible) { return; }
        if (rotationInput.isFocused && !TouchScreenKeyboard.visible) { return; }
        // Empty inputs get safe defaults (width 1, height 1, rotation 0), so the int.Parse calls
        // that follow and those in Update have a number to read.
        if (widthInput.text == string.Empty && !widthInput.isFocused && !TouchScreenKeyboard.visible) { widthInput.text = "1"; }
        if (heightInput.text == string.Empty && !heightInput.isFocused && !TouchScreenKeyboard.visible) { heightInput.text = "1"; }
        if (rotationInput.text == string.Empty && !rotationInput.isFocused && !TouchScreenKeyboard.visible) { rotationInput.text = "0"; }
        if (!widthInput.isFocused && !TouchScreenKeyboard.visible && selectedObj != null && int.Parse(widthInput.text) < selectedObj.GetComponent<TouchObject>().minWidth)
        {
            widthInput.text = string.Empty + selectedObj.GetComponent<TouchObject>().minWidth;
        }
        if (!heightInput.isFocused && !TouchScreenKeyboard.visible && selectedObj != null && int.Parse(heightInput.text) < selectedObj.GetComponent<TouchObject>().minHeight)
        {
            heightInput.text = string.Empty + selectedObj.GetComponent<TouchObject>().minHeight;
        }
        // Rotation wraps around rather than clamping: a value below 0 becomes 360 and a value
        // above 360 becomes 0. For example, -5 becomes 360 and 370 becomes 0.
        if (!rotationInput.isFocused && !TouchScreenKeyboard.visible && int.Parse(rotationInput.text) < 0)
        {
            rotationInput.text = string.Empty + 360;
        }
        if (!widthInput.isFocused && !TouchScreenKeyboard.visible && selectedObj != null && int.Parse(widthInput.text) > selectedObj.GetComponent<TouchObject>().maxWidth)
        {
            widthInput.text = string.Empty + selectedObj.GetComponent<TouchObject>().maxWidth;
        }
        if (!heightInput.isFocused && !TouchScreenKeyboard.visible && selectedObj != null && int.Parse(heightInput.text) > selectedObj.GetComponent<TouchObject>().maxHeight)
        {
            heightInput.text = string.Empty + selectedObj.GetComponent<TouchObject>().maxHeight;
        }
        if (!rotationInput.isFocused && !TouchScreenKeyboard.visible && int.Parse(rotationInput.text) > 360)
        {
            rotationInput.text = string.Empty + 0;
        }
        if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
        {
            shapeWidth = int.Parse(widthInput.text);
        }
        if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
        {
            shapeHeight = int.Parse(heightInput.text);
        }
        if (!rotationInput.isFocused && !TouchScreenKeyboard.visible)
        {
            shapeRotation = int.Parse(rotationInput.text);
        }
        // Rewriting the parsed value normalises what was typed, so "007" becomes "7".
        if (!rotationInput.isFocused && !TouchScreenKeyboard.visible)
        {
            rotationInput.text = string.Empty + shapeRotation;
        }
    }

    /// <summary>
    /// An unsaved level only opens the title dialog, and the player must press test again after
    /// saving. A saved level is saved again, wrapped in currentLevel and handed to the "Game"
    /// scene.
    /// </summary>
    public void PressedTestPlay()
    {
        if (localLevelName == string.Empty) { PressedDialogue("Save"); return; }
        Settings.GetSeamless().ClickSound();
        playIsTest = true;
        playIsOnline = false;
        PressedDialogue("Save");
        currentLevel = new Level(localLevelName, levelTitle, string.Empty, playCount, description, playableCharacter, string.Empty, backgroundId, false, string.Empty, string.Empty, false, string.Empty);
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Clearing the file name before reloading the editor scene means the reloaded scene has no
    /// file to reopen.
    /// </summary>
    public void PressedNew()
    {
        Settings.GetSeamless().ClickSound();
        localLevelName = string.Empty;
        Application.LoadLevel("Level Editor");
    }

    /// <summary>
    /// The save settings panel appears only when the level has both a title and a file name.
    /// </summary>
    public void ToggleSaveSettings()
    {
        if (levelTitle != string.Empty && localLevelName != string.Empty)
        {
            saveSettings.SetActive(true);
        }
        else
        {
            saveSettings.SetActive(false);
        }
    }

    /// <summary>
    /// Central handler for dialog and panel buttons, keyed by the button's string. It ends by
    /// refreshing the save settings panel, because several branches change the title or the file
    /// state.
    /// </summary>
    public void PressedDialogue(string type)
    {
        Settings.GetSeamless().ClickSound();
        if (type == "Save")
        {
            // The first save asks for a title, limited to 15 characters. Once a title exists, a
            // save writes straight to the file.
            if (levelTitle == string.Empty)
            {
                inSaveInput = true;
                editLevelText.text = "Save Level";
                editInputField.characterLimit = 15;
                editLevelPlaceholderText.text = "Enter title...";
                editInput.SetActive(true);
            }
            else
            {
                pressedSave();
            }
        }
        else if (type == "Title")
        {
            inEditTitleInput = true;
            editLevelText.text = "Edit Title";
            editInputField.characterLimit = 15;
            editInputField.text = levelTitle;
            editLevelPlaceholderText.text = "Enter title...";
            editInput.SetActive(true);
        }
        else if (type == "Description")
        {
            inEditDescriptionInput = true;
            editLevelText.text = "Edit Description";
            // Descriptions allow up to 148 characters, against 15 for titles.
            editInputField.characterLimit = 148;
            editInputField.text = description;
            editLevelPlaceholderText.text = "Enter description...";
            editInput.SetActive(true);
        }
        else if (type == "Background")
        {
            inEditBackgroundInput = true;
            backgroundMenu.SetActive(true);
			RefreshBackgrounds();
        }
        else if (type == "Characters")
        {
            // This only raises the flag. While it is set, the per-frame editing input and the tap
            // handlers return early.
            inEditCharactersInput = true;
        }
        else if (type == "Publish")
        {
            inPublishMenu = true;
            publishMenu.SetActive(true);
            // A logged-in user sees the submit panel filled with the title and user name. Anyone
            // else sees the login or register choice first.
            if (Settings.loggedIn == true)
            {
                submitLevelTitle.text = levelTitle;
                submitLevelUsername.text = Settings.username;
                submitLevelMenu.SetActive(true);
            }
            else
            {
                loginMenu.SetActive(true);
            }
        }
        else if (type == "SubmitLevel")
        {
            // Submitting needs a login, a title and a saved file name. The title check also
            // guarantees that pressedSave inside LevelSubmitter returns bytes rather than null.
            if (Settings.loggedIn == true && Settings.username.Length > 0 && levelTitle.Length > 0 && localLevelName.Length > 0)
            {
                submitLevelMenu.SetActive(false);
                loggingIn.SetActive(true);
                StartCoroutine("LevelSubmitter");
            }
        }
        else if (type == "Login")
        {
            loginMenu.SetActive(false);
            loginSubmitMenu.SetActive(true);
        }
        else if (type == "Register")
        {
            loginMenu.SetActive(false);
            registerSubmitMenu.SetActive(true);
        }
        else if (type == "RegisterSubmit")
        {
            if (registerUsernameField.text.Length > 0 && registerPasswordField.text.Length > 0)
            {
                registerSubmitMenu.SetActive(false);
                loggingIn.SetActive(true);
                StartCoroutine("RegisterSubmitter");
            }
        }
        else if (type == "LoginSubmit")
        {
            if (loginUsernameField.text.Length > 0 && loginPasswordField.text.Length > 0)
            {
                loginSubmitMenu.SetActive(false);
                loggingIn.SetActive(true);
                StartCoroutine("LoginSubmitter");
            }
        }
		else if (type == "SelectBack1")
        {
			backgroundId = "0";
			RefreshBackgrounds();
        }
		else if (type == "SelectBack2")
        {
			backgroundId = "1";
			RefreshBackgrounds();
        }
		else if (type == "BackgroundColourSwatch")
        {
			// Chooses the custom colour and shows its crosshair. The id stays "-1" until the first
			// crosshair drag replaces it with "RvGvB".
			backgroundId = "-1";
			RefreshBackgrounds();
			backColorCrosshair.SetActive(true);
        }
        ToggleSaveSettings();
    }

    /// <summary>
    /// Posts the entered user name and password to the register endpoint, shows the server's reply
    /// or an error, and waits 1.5 s so the message can be read.
    /// </summary>
    public IEnumerator RegisterSubmitter()
    {
        loggingInText.text = "Attempting to Register...";
        WWWForm form = new WWWForm();
        form.AddField("user", registerUsernameField.text);
        form.AddField("pass", registerPasswordField.text);
        WWW download = new WWW(Settings.host + "account/register.pl", form);
        yield return download;
        if (!string.IsNullOrEmpty(download.error))
        {
            loggingInText.text = "Error reaching register server";
        }
        else
        {
            loggingInText.text = download.text;
        }
        yield return new WaitForSeconds(1.5f);
        // Success is detected by exact reply text. Login state is not changed here, so the rebuilt
        // Publish panel still shows the login choice unless a login already exists.
        if (loggingInText.text == "Successfully created account.")
        {
            loggingIn.SetActive(false);
            registerSubmitMenu.SetActive(false);
            ClosePublishMenu();
            PressedDialogue("Publish");
        }
        else
        {
            loggingIn.SetActive(false);
            registerSubmitMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Saves first so the upload matches the file on disk. It then sends the level Base64-encoded
    /// with its header values and file name as uid. Replies decide between closing the panel and
    /// offering a replace.
    /// </summary>
    public IEnumerator LevelSubmitter()
    {
        loggingInText.text = "Attempting to Submit...";
        byte[] levelDataBytes = pressedSave();
        string levelData = System.Convert.ToBase64String(levelDataBytes);
        // Base64 turns 3 bytes into 4 characters, so the 65535-character limit allows about 49,000
        // bytes. For example, a 48,000-byte level becomes 64,000 characters and is sent.
        if (levelData.Length < 65535)
        {
            WWWForm form = new WWWForm();
            form.AddField("user", Settings.username);
            form.AddField("pass", Settings.password);
            form.AddField("description", description);
            form.AddField("level", levelData);
            form.AddField("playable", playableCharacter);
            form.AddField("title", levelTitle);
            form.AddField("uid", localLevelName);
            WWW download = new WWW(Settings.host + "account/submitlevel.pl", form);
            yield return download;
            if (!string.IsNullOrEmpty(download.error))
            {
                loggingInText.text = "Error reaching submit server";
            }
            else
            {
                loggingInText.text = download.text;
            }
            yield return new WaitForSeconds(1.5f);
            if (loggingInText.text == "Successfully submitted.")
            {
                loggingIn.SetActive(false);
                submitLevelMenu.SetActive(false);
                ClosePublishMenu();
                PressedDialogue("Publish");
            }
            else if (loggingInText.text == "Level has already been submitted.")
            {
                // For a level already on the server, the waiting overlay stays up and replaceBox
                // asks whether to overwrite. Confirming runs PressedReplaceSubmit.
                loggingInText.text = string.Empty;
                replaceBox.SetActive(true);
            }
            else
            {
                loggingIn.SetActive(false);
                submitLevelMenu.SetActive(false);
                ClosePublishMenu();
                PressedDialogue("Publish");
            }
        }
        else
        {
            loggingInText.text = "Level is too big";
            yield return new WaitForSeconds(1.5f);
            loggingIn.SetActive(false);
            submitLevelMenu.SetActive(false);
            ClosePublishMenu();
            PressedDialogue("Publish");
        }
    }

    /// <summary>
    /// Starts the update upload after the user agrees to replace the level already on the server.
    /// </summary>
    public void PressedReplaceSubmit()
    {
        Settings.GetSeamless().ClickSound();
        replaceBox.SetActive(false);
        StartCoroutine(LevelReplace());
    }

    /// <summary>
    /// Same form as LevelSubmitter, sent to the update endpoint. Whatever the reply, the panels are
    /// closed and Publish is rebuilt after a 1.5 s pause.
    /// </summary>
    public IEnumerator LevelReplace()
    {
        loggingInText.text = "Attempting to Update...";
        byte[] levelDataBytes = pressedSave();
        string levelData = System.Convert.ToBase64String(levelDataBytes);
        if (levelData.Length < 65535)
        {
            WWWForm form = new WWWForm();
            form.AddField("user", Settings.username);
			form.AddField("pass", Settings.password);
            form.AddField("description", description);
            form.AddField("level", levelData);
            form.AddField("playable", playableCharacter);
            form.AddField("title", levelTitle);
            form.AddField("uid", localLevelName);
            WWW download = new WWW(Settings.host + "account/updatelevel.pl", form);
            yield return download;
            if (!string.IsNullOrEmpty(download.error))
            {
                loggingInText.text = "Error reaching submit server";
            }
            else
            {
                loggingInText.text = download.text;
            }
            yield return new WaitForSeconds(1.5f);
            if (loggingInText.text == "Successfully updated.")
            {
                loggingIn.SetActive(false);
                submitLevelMenu.SetActive(false);
                replaceBox.SetActive(false);
                ClosePublishMenu();
                PressedDialogue("Publish");
            }
            else
            {
                loggingIn.SetActive(false);
                submitLevelMenu.SetActive(false);
                replaceBox.SetActive(false);
                ClosePublishMenu();
                PressedDialogue("Publish");
            }
        }
    }

    /// <summary>
    /// Posts the login form. On the exact success reply, it stores the login state, user name and
    /// password in Settings for later submits. Any other reply clears them and reopens the login
    /// form.
    /// </summary>
    public IEnumerator LoginSubmitter()
    {
        loggingInText.text = "Attempting to Login...";
        WWWForm form = new WWWForm();
        form.AddField("user", loginUsernameField.text);
        form.AddField("pass", loginPasswordField.text);
        WWW download = new WWW(Settings.host + "account/login.pl", form);
        yield return download;
        if (!string.IsNullOrEmpty(download.error))
        {
            loggingInText.text = "Error reaching login server";
        }
        else
        {
            loggingInText.text = download.text;
        }
        yield return new WaitForSeconds(1.5f);
        if (loggingInText.text == "Logged in successfully.")
        {
            Settings.loggedIn = true;
            Settings.username = loginUsernameField.text;
            Settings.password = loginPasswordField.text;
            loggingIn.SetActive(false);
            loginSubmitMenu.SetActive(false);
            ClosePublishMenu();
            PressedDialogue("Publish");
        }
        else
        {
            Settings.loggedIn = false;
            Settings.username = string.Empty;
            Settings.password = string.Empty;
            loggingIn.SetActive(false);
            loginSubmitMenu.SetActive(true);
        }
    }

    public void PressedEditTitle()
    {
        
    }

    /// <summary>
    /// Opens the level manager on levelManagerPage, which keeps its value from the last visit.
    /// </summary>
    public void PressedLoad()
    {
        Settings.GetSeamless().ClickSound();
        OpenLevelManager();
    }

    /// <summary>
    /// Replaces the current level with the named file. It resets the header, destroys every placed
    /// object, parses the header, rebuilds each object record through CreateGObject, then restores
    /// the start marker and centres the camera on it.
    /// </summary>
    public void LoadALevel(string mapName)
    {
        playCount = 0;
        playableCharacter = 1;
        backgroundId = "0";
        description = "Empty";
        levelTitle = string.Empty;
        for (int i = 0; i < touchObjects.Length; i++)
        {
            // Shapes are destroyed through their prefab root, because TouchObject sits on a child.
            // Text objects carry a TextMesh on the same object and are destroyed directly.
            if (!touchObjects[i].GetComponent<TextMesh>())
            {
                Destroy(touchObjects[i].transform.parent.gameObject);
            }
            else
            {
                Destroy(touchObjects[i]);
            }
        }
        touchObjects = new GameObject[0];
        string path = Application.persistentDataPath + "/LocalLevels/" + mapName;
        localLevelName = mapName;
        byte[] levelBytes = File.ReadAllBytes(path);
        string levelText = System.Text.Encoding.ASCII.GetString(levelBytes);
        string[] lines = levelText.Split(';');
        string levelData = lines[0];
        string[] levelDataSplit = levelData.Split(',');
        // Header pairs are read by position, and the value after ':' is taken. Position 4, the
        // creator, is not read.
        levelTitle = levelDataSplit[0].Split(':')[1];
        description = levelDataSplit[1].Split(':')[1];
        playCount = int.Parse(levelDataSplit[2].Split(':')[1]);
        playableCharacter = int.Parse(levelDataSplit[3].Split(':')[1]);
        backgroundId = levelDataSplit[5].Split(':')[1];

		// Records 1 to Length-3 are objects. The last two records hold the start marker, so they
		// are excluded here.
		for (int i = 1; i < lines.Length - 2; i++)
        {
            string[] anObject = lines[i].Split(':');
            // Field 11 is the type and chooses the prefab before the other fields are applied.
            // Fields 2 (z), 12 and 14 (picker coordinates) are not read back.
            GameObject placeObj = CreateGObject(int.Parse(anObject[11]));
            TouchObject obj = placeObj.GetComponent<TouchObject>();
            obj.SetPosition(float.Parse(anObject[0], CultureInfo.InvariantCulture),float.Parse(anObject[1], CultureInfo.InvariantCulture));
            obj.SetRotation(int.Parse(anObject[3]));
            obj.SetFixed(bool.Parse(anObject[4]));
            obj.SetInteractive(bool.Parse(anObject[5]));
            // Colours are stored as Unity's "RGBA(r, g, b, a)" text. The prefix and ')' are
            // removed and the rest is split on ',' and parsed invariantly, so "RGBA(1, 0.5, 0, 1)"
            // gives 1, 0.5, 0 and 1.
            anObject[6] = anObject[6].Replace("RGBA(", string.Empty);
            anObject[6] = anObject[6].Replace(")", string.Empty);
            string[] shapeColorParts = anObject[6].Split(',');
            obj.UpdateShapeColor(new Color(float.Parse(shapeColorParts[0], CultureInfo.InvariantCulture), float.Parse(shapeColorParts[1], CultureInfo.InvariantCulture), float.Parse(shapeColorParts[2], CultureInfo.InvariantCulture), float.Parse(shapeColorParts[3], CultureInfo.InvariantCulture)));
            obj.SetHeight(int.Parse(anObject[7]));
            obj.UpdateOpacity(float.Parse(anObject[8], CultureInfo.InvariantCulture));
            anObject[9] = anObject[9].Replace("RGBA(", string.Empty);
            anObject[9] = anObject[9].Replace(")", string.Empty);
            string[] outlineColorParts = anObject[9].Split(',');
            obj.UpdateOutlineColor(new Color(float.Parse(outlineColorParts[0], CultureInfo.InvariantCulture), float.Parse(outlineColorParts[1], CultureInfo.InvariantCulture), float.Parse(outlineColorParts[2], CultureInfo.InvariantCulture), float.Parse(outlineColorParts[3], CultureInfo.InvariantCulture)));
            obj.SetWidth(int.Parse(anObject[10]));
            obj.objectType = int.Parse(anObject[11]);
            obj.scaleMultiplier = int.Parse(anObject[13]);
            // Field 15 holds the sleep status. For example, "-110" has its "-1" removed to give
            // "10", which split on '0' gives "1", meaning sleeping; "-120" gives "2", meaning
            // awake.
            obj.uniqueId = anObject[15];
            string idStr = obj.uniqueId;
            if (idStr.StartsWith("-1"))
            {
                idStr = idStr.Remove(0, 2);
                string[] sleepParts = idStr.Split('0');
                if (sleepParts.Length >= 1)
                {
                    if (sleepParts[0] == "2")
                    {
                        obj.SetSleeping(false);
                    }
                    else if (sleepParts[0] == "1")
                    {
                        obj.SetSleeping(true);
                    }
                }
            }
            // Every loaded object is put on the "Ground" layer.
            placeObj.layer = LayerMask.NameToLayer("Ground");
            // Text records add the text (field 16) and its colour (field 17). The collider is
            // rebuilt so it is sized to the loaded text.
            if (obj.objectType == (int)Shapes.Text)
            {
                obj.GetComponent<TextMesh>().text = anObject[16];
                anObject[17] = anObject[17].Replace("RGBA(", string.Empty);
                anObject[17] = anObject[17].Replace(")", string.Empty);
                string[] textColor = anObject[17].Split(',');
                obj.GetComponent<TextMesh>().color = new Color(float.Parse(textColor[0], CultureInfo.InvariantCulture), float.Parse(textColor[1], CultureInfo.InvariantCulture), float.Parse(textColor[2], CultureInfo.InvariantCulture), float.Parse(textColor[3], CultureInfo.InvariantCulture));
                obj.isText = true;
                Destroy(obj.GetComponent<BoxCollider2D>());
                obj.gameObject.AddComponent<BoxCollider2D>();
            }
        }
        string[] getX = lines[lines.Length - 2].Split(':');
        string[] getY = lines[lines.Length - 1].Split(':');
        // The start marker keeps its own z. The camera is then centred on the marker at its
        // current depth.
        bikeDisplay.transform.localPosition = new Vector3(float.Parse(getX[0], CultureInfo.InvariantCulture), float.Parse(getY[0], CultureInfo.InvariantCulture), bikeDisplay.transform.localPosition.z);
        cam.transform.localPosition = new Vector3(bikeDisplay.transform.localPosition.x, bikeDisplay.transform.localPosition.y, cam.transform.localPosition.z);
        localLevelName = mapName;
        ToggleSaveSettings();
    }


    public void PressedCreateText()
    {
        if (inEditTextInput) { return; }
        Settings.GetSeamless().ClickSound();
        CreateGObject((int)Shapes.Text);
    }



    /// <summary>
    /// Unregisters the object before destroying it, so no later loop reads a destroyed entry.
    /// Switching to tab 1 and back to tab 0 redraws the move tab with nothing selected.
    /// </summary>
    public void PressedDelete()
    {
        Settings.GetSeamless().ClickSound();
        RemoveTouchObject(selectedObj);
        if (!selectedObj.GetComponent<TouchObject>().isText)
        {
            Destroy(selectedObj.transform.parent.gameObject);
        }
        else
        {
            Destroy(selectedObj.transform.gameObject);
        }
        selectedObj = null;
        setCurrentMenu(1);
        setCurrentMenu(0);
    }

    /// <summary>
    /// The copy appears at the spawn marker. Width, height and fill colour come from the original,
    /// and the other settings come from the panel through CreateGObject. The copy becomes the
    /// selection.
    /// </summary>
    public void PressedDuplicate()
    {
        Settings.GetSeamless().ClickSound();
        GameObject instant = CreateGObject(selectedObj.GetComponent<TouchObject>().objectType);
        instant.GetComponent<TouchObject>().SetWidth(selectedObj.GetComponent<TouchObject>().myWidth);
        instant.GetComponent<TouchObject>().SetHeight(selectedObj.GetComponent<TouchObject>().myHeight);
        instant.GetComponent<TouchObject>().UpdateShapeColor(selectedObj.GetComponent<TouchObject>().myColor);
        if(selectedObj.GetComponent<TextMesh>()){
            instant.GetComponent<TextMesh>().text = selectedObj.GetComponent<TextMesh>().text;
            Destroy(instant.GetComponent<BoxCollider2D>());
            instant.AddComponent<BoxCollider2D>();
        }
        selectedObj = instant;
    }

    /// <summary>
    /// Flips the sleeping flag that Update pushes into the selection. In this checkbox, child 0 is
    /// always hidden and child 1 is the tick, shown only when the flag is on.
    /// </summary>
    public void TappedSleeping()
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        shapeIsSleeping = !shapeIsSleeping;
        if (!shapeIsSleeping)
        {
            sleepingCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            sleepingCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            sleepingCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            sleepingCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// A titled level is saved before leaving, and an untitled one is left unsaved. MenuCurrent
    /// tells the main menu which page to show.
    /// </summary>
    public void PressedBackToMenu()
    {
        Settings.GetSeamless().ClickSound();
        if (levelTitle != string.Empty)
        {
            PressedDialogue("Save");
        }
        Settings.MenuCurrent = "Main";
        Application.LoadLevel("Main Menu");
    }

    /// <summary>
    /// Single-pointer dragging: the mouse inside the editor, a single finger on devices. It moves
    /// the selection or pans the camera by the world-space distance the pointer moved since the
    /// last frame.
    /// </summary>
    public void MovePos()
    {
        if (Application.isEditor)
        {
            Vector3 pos = Input.mousePosition;
            if (!InEditorBoundaries(pos.x, pos.y))
            {
                return;
            }
            if (Input.GetMouseButton(0))
            {
                // The depth passed to ScreenToWorldPoint is the camera-space z of the world origin
                // minus 0.5, just in front of the plane the objects lie in.
                Vector3 originInCamera = Camera.main.transform.InverseTransformPoint(0f, 0f, 0f);
                Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, originInCamera.z - 0.5f));

                Vector3 differences = newPos - screenPos;
                // The first sample of a drag, or a frame without movement, only records the
                // position, so nothing jumps when a press starts.
                if (differences == Vector3.zero || screenPos == Vector3.zero)
                {
                    screenPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, originInCamera.z - 0.5f));
                }
                else
                {
                    // Shapes move through their parent root and text moves itself, which matches
                    // where pressedSave reads positions. The player moves through its parent.
                    if (selectedObj != null && !selectedObj.GetComponent<TouchObject>().isText)
                    {
                        selectedObj.transform.parent.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedObj != null && selectedObj.GetComponent<TouchObject>().isText)
                    {
                        selectedObj.transform.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedPlayerObj != null)
                    {
                        selectedPlayerObj.transform.parent.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedObj == null && selectedPlayerObj == null)
                    {
                        // With nothing selected, the camera pans opposite the drag, so the world
                        // follows the pointer. For example, with moveSpeed 5 and
                        // camScaleMultiplier 1, a 2-unit drag right moves the camera 10 units
                        // left. The spawn marker follows the camera.
                        cam.transform.localPosition -= new Vector3((differences.x * moveSpeed) * camScaleMultiplier, (differences.y * moveSpeed) * camScaleMultiplier, 0f);
						UpdateSpawn();
                    }
                    // The sample is retaken after the move, so the next delta counts only new
                    // pointer motion and not the camera's own shift.
                    screenPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, originInCamera.z - 0.5f));
                }
            }
            else
            {
                // On release the sentinel is reset, so the next press starts a new drag instead of
                // jumping by the gap between presses.
                screenPos = Vector3.zero;
            }
        }
        else
        {
            // On devices, only exactly one finger drags. Two fingers are left to PinchScale, and
            // lifting every finger resets the sentinel.
            if (Input.touchCount == 1)
            {
                Vector3 pos = Input.GetTouch(0).position;
                if (!InEditorBoundaries(pos.x, pos.y))
                {
                    return;
                }
                Touch touchZero = Input.GetTouch(0);
                Vector3 originInCamera = Camera.main.transform.InverseTransformPoint(0f, 0f, 0f);
                Vector3 newPos = Camera.main.ScreenToWorldPoint(new Vector3(touchZero.position.x, touchZero.position.y, originInCamera.z - 0.5f));

                Vector3 differences = newPos - screenPos;
                if (differences == Vector3.zero || screenPos == Vector3.zero)
                {
                    screenPos = Camera.main.ScreenToWorldPoint(new Vector3(touchZero.position.x, touchZero.position.y, originInCamera.z - 0.5f));
                }
                else
                {
                    if (selectedObj != null && !selectedObj.GetComponent<TouchObject>().isText)
                    {
                        selectedObj.transform.parent.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedObj != null && selectedObj.GetComponent<TouchObject>().isText)
                    {
                        selectedObj.transform.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedPlayerObj != null)
                    {
                        selectedPlayerObj.transform.parent.position += new Vector3(differences.x, differences.y, 0f);
                    }
                    if (selectedObj == null && selectedPlayerObj == null)
                    {
                        cam.transform.localPosition -= new Vector3((differences.x * moveSpeed) * camScaleMultiplier, (differences.y * moveSpeed) * camScaleMultiplier, 0f);
						UpdateSpawn();
                    }
                    screenPos = Camera.main.ScreenToWorldPoint(new Vector3(touchZero.position.x, touchZero.position.y, originInCamera.z - 0.5f));
                }
            }
            else if (Input.touchCount == 0)
            {
                screenPos = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Maps a misc button's label to its Shapes value and creates it.
    /// </summary>
    public void CreateMiscObject(string name){
        Settings.GetSeamless().ClickSound();
		int objType  = 0;
		if(name == "Beam"){objType = (int)Shapes.Beam;}
		if(name == "Log"){objType = (int)Shapes.Log;}
		if(name == "Rail"){objType = (int)Shapes.Rail;}
		if(name == "Arrow gun"){objType = (int)Shapes.ArrowGun;}
		if(name == "Harpoon gun"){objType = (int)Shapes.HarpoonGun;}
		if(name == "Landmine"){objType = (int)Shapes.Landmine;}
		if(name == "Spikes"){objType = (int)Shapes.Spikes;}
		if(name == "Wrecking Ball"){objType = (int)Shapes.WreckingBall;}
		if(name == "Boost"){objType = (int)Shapes.Boost;}
		if(name == "Fan"){objType = (int)Shapes.Fan;}
		if(name == "Boost Platform"){objType = (int)Shapes.BoostPlatform;}
		if(name == "Building A"){objType = (int)Shapes.BuildingA;}
		if(name == "Building B"){objType = (int)Shapes.BuildingB;}
		if(name == "Glass"){objType = (int)Shapes.Glass;}
		if(name == "Soccer Ball"){objType = (int)Shapes.SoccerBall;}
		if(name == "Trash Can"){objType = (int)Shapes.TrashCan;}
		if(name == "Finishing Pad"){objType = (int)Shapes.FinishingPad;}
		if(name == "Bottle"){objType = (int)Shapes.WaterBottle;}
		// An unmatched label is logged and leaves objType at 0, which is Shapes.Rectangle, so a
		// rectangle is created.
		if (objType == 0) { Debug.Log("Need to make " + name); }
		CreateGObject(objType);
	}

	/// <summary>
	/// Accordion for the misc tabs. Each child item takes 49 units, so opening a tab pushes the
	/// tabs below it down by childCount * 49 and closing it pulls them back up.
	/// </summary>
	public void OpenMiscTab(int idx){
		float tabHeight = 0f;
		// Collapses every other open tab first and moves the tabs after it up by its height. For
		// example, if tab 1 with 4 items is open, opening tab 3 first moves tabs 2 and later up by
		// 196.
		for(int i = 0; i < openMiscTabs.Length; i++){
			if(i != idx){
				if(openMiscTabs[i]){
					tabHeight = miscImages[i].gameObject.transform.childCount * 49f;
					for(int o =0;o<miscImages.Length;o++){
						if(o > i){
							miscImages[o].gameObject.transform.localPosition += new Vector3(0,tabHeight,0);
						}
					}
				}
				openMiscTabs[i] = false;
			}
		}
		// Resets every icon to plus and hides every item. Only the chosen tab is then reopened, if
		// its flag flips to open.
		for(int i =0;i<miscImages.Length;i++){
			miscImages[i].sprite = plusMisc[i];
		}
		for(int i = 0; i < miscImages.Length; i++){
			for(int j = 0; j < miscImages[i].gameObject.transform.childCount; j++){
				miscImages[i].gameObject.transform.GetChild(j).gameObject.SetActive(false);
			}
		}
		
		openMiscTabs[idx] = !openMiscTabs[idx];
		bool isOpen = openMiscTabs[idx];
		if(isOpen){
			miscImages[idx].sprite = minusMisc[idx];
		}
		if(!isOpen){
			miscImages[idx].sprite = plusMisc[idx];
		}	
		if(isOpen){
			for(int i = 0; i < miscImages[idx].gameObject.transform.childCount; i++){
				miscImages[idx].gameObject.transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		if(!isOpen){
			for(int i = 0; i < miscImages[idx].gameObject.transform.childCount; i++){
				miscImages[idx].gameObject.transform.GetChild(i).gameObject.SetActive(false);
			}
		}	
		// Tabs after idx move down by its height when it opens and back up when it closes.
		// Subtracting from localPosition moves them down.
		tabHeight = miscImages[idx].gameObject.transform.childCount * 49f;
		if(isOpen){
			for(int i =0;i<miscImages.Length;i++){
				if(i > idx){
					miscImages[i].gameObject.transform.localPosition -= new Vector3(0,tabHeight,0);
				}
			}
		}
		if(!isOpen){
			for(int i =0;i<miscImages.Length;i++){
				if(i > idx){
					miscImages[i].gameObject.transform.localPosition += new Vector3(0,tabHeight,0);
				}
			}
		}	
	}

    /// <summary>
    /// Zooms the camera or resizes and rotates the selection. In the editor this comes from the
    /// scroll wheel, and on devices from a two-finger pinch. Size changes go through the input
    /// fields, so TextHandler and Update clamp and apply them.
    /// </summary>
    public void PinchScale()
    {
        if (Application.isEditor)
        {
            Vector3 pos = Input.mousePosition;
            if (!InEditorBoundaries(pos.x, pos.y))
            {
                return;
            }
            // Scrolling down uses PinchAmount 2: it shrinks an unlocked selection by 2 in both
            // fields, or zooms out with nothing selected. For example, orthographicSize 100 with
            // multiplier 1 becomes 102. Scrolling up does the reverse.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                float PinchAmount = 2f;
                if (selectedObj != null || selectedPlayerObj != null)
                {
                    if (!lockScale)
                    {
                        if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
                        {
                            widthInput.text = string.Empty + ((int.Parse(widthInput.text) - (int)PinchAmount));
                        }
                        if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
                        {
                            heightInput.text = string.Empty + ((int.Parse(heightInput.text) - (int)PinchAmount));
                        }
                    }
                }
                if (selectedObj == null && selectedPlayerObj == null)
                {
                    // Casting to int drops the fraction, and the result is clamped to the zoom
                    // range before the camera uses it.
                    int size = (int)(cam.orthographicSize + (PinchAmount * camSizeScaleMultiplier));
                    if (size < camSizeMin)
                    {
                        size = camSizeMin;
                    }
                    if (size > camSizeMax)
                    {
                        size = camSizeMax;
                    }
                    cam.orthographicSize = size;
					UpdateSpawn();
					
					// The background scales at 0.67 times the view size, capped at camSizeMax *
					// 0.85 * 0.67. With camSizeMax 200 the cap is 113.9, so size 150 gives 100.5
					// and size 180 is held at 113.9.
					float newSize = cam.orthographicSize*0.67f;
					if(newSize > camSizeMax*0.85f*0.67f){newSize = camSizeMax*0.85f*0.67f;}
					backgroundImage.transform.localScale = new Vector3(newSize, newSize, 1);
                }
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0)
            {
                float PinchAmount = -2f;
                if (selectedObj != null || selectedPlayerObj != null)
                {
                    if (!lockScale)
                    {
                        if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
                        {
                            widthInput.text = string.Empty + ((int.Parse(widthInput.text) - (int)PinchAmount));
                        }
                        if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
                        {
                            heightInput.text = string.Empty + ((int.Parse(heightInput.text) - (int)PinchAmount));
                        }
                    }
                }
                if (selectedObj == null && selectedPlayerObj == null)
                {
                    int size = (int)(cam.orthographicSize + (PinchAmount * camSizeScaleMultiplier));
                    if (size < camSizeMin)
                    {
                        size = camSizeMin;
                    }
                    if (size > camSizeMax)
                    {
                        size = camSizeMax;
                    }
                    cam.orthographicSize = size;
					UpdateSpawn();
					
					float newSize = cam.orthographicSize*0.67f;
					if(newSize > camSizeMax*0.85f*0.67f){newSize = camSizeMax*0.85f*0.67f;}
					backgroundImage.transform.localScale = new Vector3(newSize, newSize, 1);
                }
            }
        }
        // maxScale halves how many pixels of finger-distance change turn into size or zoom units.
        float maxScale = 0.5f;
        if (Input.touchCount == 2)
        {
            Vector3 posA = Input.GetTouch(0).position;
            Vector3 posB = Input.GetTouch(1).position;
            if (!InEditorBoundaries(posA.x, posA.y))
            {
                return;
            }
            if (!InEditorBoundaries(posB.x, posB.y))
            {
                return;
            }
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            // difference is positive when the fingers move together. For example, fingers going
            // from 300 to 280 pixels apart give 20, which shrinks an unlocked selection by 10 or
            // adds 10 * camSizeScaleMultiplier to the zoom.
            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;
            float difference = prevMagnitude - currentMagnitude;

            Touch topTouch = touchZero;
            Touch bottomTouch = touchOne;
            Vector2 topTouchPrev;
            Vector2 bottomTouchPrev;

            // The fingers are ordered by x, and the left one is called top. rotationDelta is the
            // left finger's vertical move minus the right's. Left up 6 and right down 4 give 10,
            // so the rotation field drops by 10.
            if (touchZero.position.x < touchOne.position.x)
            {
                topTouch = touchZero;
                bottomTouch = touchOne;
                topTouchPrev = touchZeroPrevPos;
                bottomTouchPrev = touchOnePrevPos;
            }
            else
            {
                topTouch = touchOne;
                bottomTouch = touchZero;
                topTouchPrev = touchOnePrevPos;
                bottomTouchPrev = touchZeroPrevPos;
            }

            float topTouchDeltaY = topTouch.position.y - topTouchPrev.y;
            float bottomTouchDeltaY = bottomTouch.position.y - bottomTouchPrev.y;

            int rotationDelta = (int)(topTouchDeltaY - bottomTouchDeltaY);

            if (selectedObj != null || selectedPlayerObj != null)
            {
                if (!lockScale)
                {
                    if (!widthInput.isFocused && !TouchScreenKeyboard.visible)
                    {
                        widthInput.text = string.Empty + ((int.Parse(widthInput.text) - (int)(difference * maxScale)));
                    }
                    if (!heightInput.isFocused && !TouchScreenKeyboard.visible)
                    {
                        heightInput.text = string.Empty + ((int.Parse(heightInput.text) - (int)(difference * maxScale)));
                    }
                    // Marks that a pinch acted, so MovePos waits until all fingers are lifted.
                    releasedAfterPinchZoom = false;
                }
                if (!lockRotation)
                {
                    if (!rotationInput.isFocused && !TouchScreenKeyboard.visible)
                    {
                        rotationInput.text = string.Empty + (int.Parse(rotationInput.text) - (rotationDelta));
                    }
                }
            }
            else if (selectedObj == null && selectedPlayerObj == null)
            {
                int size = (int)(cam.orthographicSize + (difference * maxScale * camSizeScaleMultiplier));
                if (size < camSizeMin)
                {
                    size = camSizeMin;
                }
                if (size > camSizeMax)
                {
                    size = camSizeMax;
                }
                cam.orthographicSize = size;
				UpdateSpawn();
				
				float newSize = cam.orthographicSize*0.67f;
				if(newSize > camSizeMax*0.85f*0.67f){newSize = camSizeMax*0.85f*0.67f;}
				backgroundImage.transform.localScale = new Vector3(newSize, newSize, 1);
                releasedAfterPinchZoom = false;
            }
        }
    }

    /// <summary>
    /// Flips the interactive flag that Update pushes into the selection and that CreateGObject uses
    /// for collider triggers. Child 1 of the checkbox is the tick.
    /// </summary>
    public void tappedInteractive()
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        shapeIsInteractive = !shapeIsInteractive;
        if (!shapeIsInteractive)
        {
            interactiveCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            interactiveCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            interactiveCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            interactiveCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles whether two-finger twists may rotate the selection. The tick is shown while rotation
    /// is locked.
    /// </summary>
    public void tappedLockRotation()
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        lockRotation = !lockRotation;
        if (!lockRotation)
        {
            lockRotationCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            lockRotationCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            lockRotationCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            lockRotationCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Toggles whether scroll and pinch may resize the selection. The tick is shown while size is
    /// locked.
    /// </summary>
    public void tappedLockScale()
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        lockScale = !lockScale;
        if (!lockScale)
        {
            lockScaleCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            lockScaleCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            lockScaleCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            lockScaleCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the picker for the fill colour (colorID 0) or the outline colour (colorID 1). An
    /// object that does not use colours ignores the request, and the crosshair starts at the
    /// remembered position for that colour.
    /// </summary>
    public void OpenColorPicker(int colorID)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        if (selectedObj != null)
        {
            TouchObject selfTouch = selectedObj.GetComponent<TouchObject>();
            if (selfTouch != null)
            {
                if (selfTouch.usesColor == false)
                {
                    return;
                }
            }
        }
        inColorMenu = true;
        selectedColor = colorID;
        if (selectedColor == 0)
        {
            crosshairColor.transform.localPosition = new Vector3(shapeColorCoords.x, shapeColorCoords.y, crosshairColor.transform.localPosition.z);
        }
        if (selectedColor == 1)
        {
            crosshairColor.transform.localPosition = new Vector3(outlineColorCoords.x, outlineColorCoords.y, crosshairColor.transform.localPosition.z);
        }
        colorPickerObject.SetActive(true);
    }

    /// <summary>
    /// Flips the fixed flag that Update pushes into the selection. Child 1 of the checkbox is the
    /// tick.
    /// </summary>
    public void tappedFixed()
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        shapeIsFixed = !shapeIsFixed;
        if (!shapeIsFixed)
        {
            fixedCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            fixedCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            fixedCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            fixedCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Switches tabs unless a dialog is open. Tab 6 is refused here, so this method never opens the
    /// script tab.
    /// </summary>
    public void setCurrentMenu(int menuId)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        if (menuId == 6) { return; }
        currentMenu = menuId;
        UpdateGreyedAreas();
        UpdateMenu();
        // Because && binds tighter than ||, the selection survives only when switching to tab 4
        // with a text object selected, so its edit-text button can act on it. The player selection
        // is always cleared.
        if (selectedObj != null && selectedObj.GetComponent<TouchObject>().isText && menuId == 4 || menuId == 6)
        {

        }
        else
        {
            selectedObj = null;
        }
        selectedPlayerObj = null;
    }

    /// <summary>
    /// Shows only the panel at index currentMenu, then the extras for that tab. On tab 0 the shape
    /// panel appears only for a selected object, and on tab 4 the edit-text button only for
    /// selected text.
    /// </summary>
    void UpdateMenu()
    {
        for (int i = 0; i < toggledMenus.Length; i++)
        {
            if (i == currentMenu)
            {
                toggledMenus[i].SetActive(true);
            }
            else
            {
                toggledMenus[i].SetActive(false);
            }
        }
        if (currentMenu == 0)
        {
            moveMenuExtras.SetActive(true);
            shapeMenuExtras.SetActive(false);
            if (selectedObj != null && selectedPlayerObj == null)
            {
                shapeAndMoveMenu.SetActive(true);
            }
            else
            {
                shapeAndMoveMenu.SetActive(false);
            }
        }
        else if (currentMenu == 1)
        {
            moveMenuExtras.SetActive(false);
            shapeMenuExtras.SetActive(true);
        }
        else if (currentMenu == 4)
        {
            editTextObj.SetActive(false);
            if (selectedObj != null && selectedObj.GetComponent<TouchObject>().isText)
            {
                editTextObj.SetActive(true);
            }
        }
        else if (currentMenu == 6)
        {
            // Tab 6 offers add or edit depending on whether the selected object already has a
            // script.
            if (selectedObj != null)
            {
                if (!selectedObj.GetComponent<TouchObject>().hasScript)
                {
                    addScript.SetActive(true);
                    editScript.SetActive(false);
                }
                else
                {
                    addScript.SetActive(false);
                    editScript.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Called on release. The next drag reseeds the last pointer position instead of jumping by the
    /// gap.
    /// </summary>
    public void stopDraggingSlider()
    {
        lastPointerSliderX = 0f;
    }

    public void stopDraggingCrosshair()
    {
        lastPointerCrosshairX = 0f;
        lastPointerCrosshairY = 0f;
    }

    /// <summary>
    /// Moves the knob by the pointer's horizontal screen-pixel change. OpacitySlider clamps the
    /// knob and derives the opacity on the next Update. A pointer exactly at x 0 reads as having no
    /// previous sample.
    /// </summary>
    public void dragSlider(BaseEventData data)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        PointerEventData cur = (PointerEventData)data;
        float pointerX = cur.position.x;
        if (lastPointerSliderX == 0f)
        {
            lastPointerSliderX = pointerX;
        }
        float offsetX = 0f;
        bool direction = false;

        if (pointerX > lastPointerSliderX)
        {
            direction = false;
            offsetX = pointerX - lastPointerSliderX;
        }
        if (pointerX < lastPointerSliderX)
        {
            direction = true;
            offsetX = lastPointerSliderX - pointerX;
        }

        if (direction == true && offsetX != 0f)
        {
            sliderButton.transform.localPosition = new Vector3(sliderButton.transform.localPosition.x - offsetX, sliderButton.transform.localPosition.y, sliderButton.transform.localPosition.z);
        }
        else if(direction == false && offsetX != 0f)
        {
            sliderButton.transform.localPosition = new Vector3(sliderButton.transform.localPosition.x + offsetX, sliderButton.transform.localPosition.y, sliderButton.transform.localPosition.z);
        }
        lastPointerSliderX = pointerX;
    }

    /// <summary>
    /// Moves the colour crosshair by the pointer's change, clamps it to ±256, samples colorPicker
    /// under it, and writes the colour to the fill or outline chosen by selectedColor.
    /// </summary>
    public void dragCrosshair(BaseEventData data)
    {
        PointerEventData cur = (PointerEventData)data;
        float pointerX = cur.position.x;
        float pointerY = cur.position.y;
        if (lastPointerCrosshairX == 0f)
        {
            lastPointerCrosshairX = pointerX;
        }
        if (lastPointerCrosshairY == 0f)
        {
            lastPointerCrosshairY = pointerY;
        }
        float offsetX = 0f;
        bool direction = false;

        if (pointerX > lastPointerCrosshairX)
        {
            direction = false;
            offsetX = pointerX - lastPointerCrosshairX;
        }
        if (pointerX < lastPointerCrosshairX)
        {
            direction = true;
            offsetX = lastPointerCrosshairX - pointerX;
        }

        if (direction == true && offsetX != 0f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x - offsetX, crosshairColor.transform.localPosition.y, crosshairColor.transform.localPosition.z);
        }
        else if (direction == false && offsetX != 0f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x + offsetX, crosshairColor.transform.localPosition.y, crosshairColor.transform.localPosition.z);
        }


        float offsetY = 0f;
        bool direction2 = false;

        if (pointerY > lastPointerCrosshairY)
        {
            direction2 = true;
            offsetY = pointerY - lastPointerCrosshairY;
        }
        if (pointerY < lastPointerCrosshairY)
        {
            direction2 = false;
            offsetY = lastPointerCrosshairY - pointerY;
        }

        if (direction2 == true && offsetY != 0f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x, crosshairColor.transform.localPosition.y + offsetY, crosshairColor.transform.localPosition.z);
        }
        else if (direction2 == false && offsetY != 0f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x, crosshairColor.transform.localPosition.y - offsetY, crosshairColor.transform.localPosition.z);
        }


        // The crosshair is limited to a 512-unit square centred on the picker.
        if(crosshairColor.transform.localPosition.x >= 256f)
        {
            crosshairColor.transform.localPosition = new Vector3(256f, crosshairColor.transform.localPosition.y, crosshairColor.transform.localPosition.z);
        }
        if (crosshairColor.transform.localPosition.x <= -256f)
        {
            crosshairColor.transform.localPosition = new Vector3(-256f, crosshairColor.transform.localPosition.y, crosshairColor.transform.localPosition.z);
        }
        if (crosshairColor.transform.localPosition.y >= 256f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x, 256f, crosshairColor.transform.localPosition.z);
        }
        if (crosshairColor.transform.localPosition.y <= -256f)
        {
            crosshairColor.transform.localPosition = new Vector3(crosshairColor.transform.localPosition.x, -256f, crosshairColor.transform.localPosition.z);
        }

        // Maps the crosshair to texture pixels with x/2 + 128, giving 0 to 256. For example,
        // position (-256, 100) samples pixel (0, 178). Convert.ToInt32 rounds to the nearest whole
        // pixel.
        Vector2 coords = new Vector2((crosshairColor.transform.localPosition.x / 2) + 128, (crosshairColor.transform.localPosition.y / 2) + 128);
        int coordx = System.Convert.ToInt32(coords.x);
        int coordy = System.Convert.ToInt32(coords.y);

        crossHairColor = colorPicker.GetPixel(coordx, coordy);
        lastPointerCrosshairX = pointerX;
        lastPointerCrosshairY = pointerY;
        // Tints the crosshair grey at 256 - clamp(y + 256, 1, 255). Any y of -1 or more gives 1,
        // nearly black. y = -128 gives 128 and y = -256 gives 255, so the crosshair lightens
        // toward the bottom.
        crosshairColor.GetComponent<Image>().color = new Color32((byte)(256f - Mathf.Clamp(crosshairColor.transform.localPosition.y + 256f, 1f, 255f)), (byte)(256f - Mathf.Clamp(crosshairColor.transform.localPosition.y + 256f, 1f, 255f)), (byte)(256f - Mathf.Clamp(crosshairColor.transform.localPosition.y + 256f, 1f, 255f)), 255);

        // The sampled colour goes to the swatch, the shared field Update pushes into the
        // selection, and the remembered crosshair position for that colour.
        if (selectedColor == 0)
        {
            shapeColorObj.color = crossHairColor;
            shapeColorCoords = new Vector2(crosshairColor.transform.localPosition.x, crosshairColor.transform.localPosition.y);
            shapeColor = crossHairColor;
            shapeColor = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 255f);
        }
        else if (selectedColor == 1)
        {
            outlineColorObj.color = crossHairColor;
            outlineColorCoords = new Vector2(crosshairColor.transform.localPosition.x, crosshairColor.transform.localPosition.y);
            shapeOutlineColor = crossHairColor;
            shapeOutlineColor = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, 255f);
        }
    }
	
	
	
	/// <summary>
	/// Same crosshair math as dragCrosshair, on the background crosshair. The colour becomes the
	/// custom background and is stored as backgroundId.
	/// </summary>
	public void dragCrosshairBack(BaseEventData data)
    {
        PointerEventData cur = (PointerEventData)data;
        float pointerX = cur.position.x;
        float pointerY = cur.position.y;
        if (lastPointerCrosshairX == 0f)
        {
            lastPointerCrosshairX = pointerX;
        }
        if (lastPointerCrosshairY == 0f)
        {
            lastPointerCrosshairY = pointerY;
        }
        float offsetX = 0f;
        bool direction = false;

        if (pointerX > lastPointerCrosshairX)
        {
            direction = false;
            offsetX = pointerX - lastPointerCrosshairX;
        }
        if (pointerX < lastPointerCrosshairX)
        {
            direction = true;
            offsetX = lastPointerCrosshairX - pointerX;
        }

        if (direction == true && offsetX != 0f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x - offsetX, crosshairColorBack.transform.localPosition.y, crosshairColorBack.transform.localPosition.z);
        }
        else if (direction == false && offsetX != 0f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x + offsetX, crosshairColorBack.transform.localPosition.y, crosshairColorBack.transform.localPosition.z);
        }


        float offsetY = 0f;
        bool direction2 = false;

        if (pointerY > lastPointerCrosshairY)
        {
            direction2 = true;
            offsetY = pointerY - lastPointerCrosshairY;
        }
        if (pointerY < lastPointerCrosshairY)
        {
            direction2 = false;
            offsetY = lastPointerCrosshairY - pointerY;
        }

        if (direction2 == true && offsetY != 0f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x, crosshairColorBack.transform.localPosition.y + offsetY, crosshairColorBack.transform.localPosition.z);
        }
        else if (direction2 == false && offsetY != 0f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x, crosshairColorBack.transform.localPosition.y - offsetY, crosshairColorBack.transform.localPosition.z);
        }


        if(crosshairColorBack.transform.localPosition.x >= 256f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(256f, crosshairColorBack.transform.localPosition.y, crosshairColorBack.transform.localPosition.z);
        }
        if (crosshairColorBack.transform.localPosition.x <= -256f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(-256f, crosshairColorBack.transform.localPosition.y, crosshairColorBack.transform.localPosition.z);
        }
        if (crosshairColorBack.transform.localPosition.y >= 256f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x, 256f, crosshairColorBack.transform.localPosition.z);
        }
        if (crosshairColorBack.transform.localPosition.y <= -256f)
        {
            crosshairColorBack.transform.localPosition = new Vector3(crosshairColorBack.transform.localPosition.x, -256f, crosshairColorBack.transform.localPosition.z);
        }

        Vector2 coords = new Vector2((crosshairColorBack.transform.localPosition.x / 2) + 128, (crosshairColorBack.transform.localPosition.y / 2) + 128);
        int coordx = System.Convert.ToInt32(coords.x);
        int coordy = System.Convert.ToInt32(coords.y);

        crossHairColor = colorPicker.GetPixel(coordx, coordy);
        lastPointerCrosshairX = pointerX;
        lastPointerCrosshairY = pointerY;
        crosshairColorBack.GetComponent<Image>().color = new Color32((byte)(256f - Mathf.Clamp(crosshairColorBack.transform.localPosition.y + 256f, 1f, 255f)), (byte)(256f - Mathf.Clamp(crosshairColorBack.transform.localPosition.y + 256f, 1f, 255f)), (byte)(256f - Mathf.Clamp(crosshairColorBack.transform.localPosition.y + 256f, 1f, 255f)), 255);
		
        backColourValue = crossHairColor;
        backColour.color = backColourValue;
		
		// backgroundId stores the colour as bytes joined by 'v'. For example, (255, 128, 0)
		// becomes "255v128v0", which RefreshBackgrounds splits back into bytes.
		backgroundId = backColourValue.r + "v" + backColourValue.g + "v" + backColourValue.b;
    }

    /// <summary>
    /// Copies the selected object's settings into the panel fields, because Update writes those
    /// fields back into the selection every frame. Objects that use colours end with their own fill
    /// and outline colours at alpha 255f. Other objects get alpha 0, leaving the swatches blank.
    /// </summary>
    public void ClickedObject(GameObject selected)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        currentMenu = 0;
        TouchObject s = selected.GetComponent<TouchObject>();
            if (s.usesColor)
            {
                shapeColor = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 255f);
            }
            if (s.usesColor == true)
            {
                shapeOutlineColor = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, 255f);
            }
            if (s.usesColor)
            {
                shapeColor = s.myColor;
            }
            if (s.usesColor == true)
            {
                shapeOutlineColor = s.myOutlineColor;
            }
            if (s.usesColor)
            {
                shapeColor = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 255f);
            }
            if (s.usesColor == true)
            {
                shapeOutlineColor = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, 255f);
            }
            // Opacity is copied only from objects that use it. Otherwise the slider keeps its last
            // value.
            if (s.usesOpacity)
            {
                shapeOpacity = s.myOpacity;
            }
            if (!s.usesColor)
            {
                shapeColor = new Color(shapeColor.r, shapeColor.g, shapeColor.b, 0f);
            }
            if (!s.usesColor)
            {
                shapeOutlineColor = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, 0f);
            }
            // The flags, size and rotation are copied and the inputs rewritten, so Update's next
            // push keeps the object's own values.
            shapeIsInteractive = s.amIInteractive;
            shapeIsFixed = s.amIFixed;
            shapeIsSleeping = s.amISleeping;
            shapeWidth = s.myWidth;
            shapeHeight = s.myHeight;
            shapeRotation = s.myRotation;
            rotationInput.text = string.Empty + shapeRotation;
            widthInput.text = string.Empty + shapeWidth;
            heightInput.text = string.Empty + shapeHeight;
            if (s.usesColor)
            {
                outlineColorCoords = s.outlineColorCoords;
            }
            if (s.usesColor)
            {
                shapeColorCoords = s.shapeColorCoords;
            }
        selectedObj = selected;
        selectedPlayerObj = null;
        UpdateGreyedAreas();
        UpdateMenu();
        UpdateConfigurables();
    }

    /// <summary>
    /// Selects the player instead of an object. Update then hides the shape panel because
    /// selectedPlayerObj is set.
    /// </summary>
    public void ClickedPlayer(GameObject player)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inPublishMenu || inEditCharactersInput || inEditTextInput) { return; }
        currentMenu = 0;
        selectedPlayerObj = player;
        selectedObj = null;
        UpdateGreyedAreas();
        UpdateMenu();
        UpdateConfigurables();
    }

    /// <summary>
    /// Syncs the panel controls to the shared fields: the swatches, the three checkbox ticks and
    /// the slider knob.
    /// </summary>
    public void UpdateConfigurables()
    {
        shapeColorObj.color = shapeColor;
        outlineColorObj.color = shapeOutlineColor;
        if (!shapeIsInteractive)
        {
            interactiveCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            interactiveCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            interactiveCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            interactiveCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
        if (!shapeIsFixed)
        {
            fixedCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            fixedCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            fixedCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            fixedCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
        if (!shapeIsSleeping)
        {
            sleepingCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            sleepingCheckBox.transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            sleepingCheckBox.transform.GetChild(0).gameObject.SetActive(false);
            sleepingCheckBox.transform.GetChild(1).gameObject.SetActive(true);
        }
        // The knob position is the inverse of OpacitySlider: x = opacity * range + min. With min
        // -100 and max 100, opacity 0.25 puts the knob at -50.
        float sliderRange = opacitySliderMax - opacitySliderMin;
        float sliderX = ((shapeOpacity) * sliderRange) + opacitySliderMin;
        sliderButton.transform.localPosition = new Vector3(sliderX, sliderButton.transform.localPosition.y, sliderButton.transform.localPosition.z);
    }

    /// <summary>
    /// Button entry point for creating an object. It refuses while a dialog is open, whereas
    /// CreateGObject itself does no such check, so LoadALevel and PressedDuplicate can use it
    /// directly.
    /// </summary>
    public void CreateObject(int objType)
    {
        if (inColorMenu || inLevelSelect || inSaveInput || inEditTitleInput || inEditDescriptionInput || inEditBackgroundInput || inEditCharactersInput || inPublishMenu || inEditTextInput) { return; }
        Settings.GetSeamless().ClickSound();
        CreateGObject(objType);
    }
    /// <summary>
    /// Opens the text dialog prefilled with the selected text, with ';' and ':' removed.
    /// </summary>
    public void PressedEditText()
    {
        Settings.GetSeamless().ClickSound();
        inEditTextInput = true;
        editTextInput.SetActive(true);
        editTextInputField.text = selectedObj.GetComponent<TextMesh>().text;
        editTextInputField.text = editTextInputField.text.Replace(";", string.Empty);
        editTextInputField.text = editTextInputField.text.Replace(":", string.Empty); 
    }

    /// <summary>
    /// Instantiates the prefab for objType, configures it from the panel fields and returns the
    /// GameObject carrying its TouchObject. A value with no branch here, such as 14, 17 or 20,
    /// returns null.
    /// </summary>
    public GameObject CreateGObject(int objType)
    {
        // Text uses textPrefab with TouchObject on the root. Width and height are capped at the
        // object's maxima, and the cap is written back into the shared fields. The outline is
        // always black, and the collider is added last so it is sized to the text.
        if (objType == (int)Shapes.Text)
        {
            GameObject spawnItem = (GameObject)Instantiate(textPrefab);
            spawnItem.name = "Text";
            spawnItem.SetActive(true);
            // The object is first placed at a fixed point. SetPosition then receives the spawn
            // marker's local position.
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            TouchObject scr = spawnItem.GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.isText = true;
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            if (shapeWidth > scr.maxWidth) { shapeWidth = scr.maxWidth; }
            if (shapeHeight > scr.maxHeight) { shapeHeight = scr.maxHeight; }
            scr.SetWidth(shapeWidth);
            scr.SetHeight(shapeHeight);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.shapeColorCoords = shapeColorCoords;
            scr.outlineColorCoords = outlineColorCoords;
            scr.myColor = shapeColor;
            scr.myOutlineColor = Color.black;
            scr.myOpacity = shapeOpacity;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
			scr.UpdateShapeColor(scr.myColor);
			spawnItem.AddComponent<BoxCollider2D>();
            return spawnItem;
        }
        // Basic shapes: child 0 is the fill sprite and child 1 is the outline sprite with the
        // collider and TouchObject. Both sprites take the panel opacity as alpha. A
        // non-interactive shape's collider is a trigger.
        if (objType == (int)Shapes.Rectangle)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Rectangle";
            spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			spawnItem.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(shapeColor.r,shapeColor.g,shapeColor.b,shapeOpacity);
			spawnItem.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(shapeOutlineColor.r,shapeOutlineColor.g,shapeOutlineColor.b,shapeOpacity);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(1).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(1).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetWidth(shapeWidth);
            scr.SetHeight(shapeHeight);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.shapeColorCoords = shapeColorCoords;
            scr.outlineColorCoords = outlineColorCoords;
            scr.myColor = shapeColor;
            scr.myOutlineColor = shapeOutlineColor;
            scr.myOpacity = shapeOpacity;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
        if (objType == (int)Shapes.Circle)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Circle";
            spawnItem.SetActive(true);
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            spawnItem.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(shapeColor.r, shapeColor.g, shapeColor.b, shapeOpacity);
            spawnItem.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, shapeOpacity);
            if (shapeIsInteractive)
                spawnItem.transform.GetChild(1).GetComponent<CircleCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(1).GetComponent<CircleCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            // A circle takes the larger of width and height for both sides. For example, 30 by 50
            // becomes 50 by 50.
            int scale = shapeWidth;
            if (shapeHeight > shapeWidth) { scale = shapeHeight; }
            scr.SetWidth(scale);
            scr.SetHeight(scale);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.shapeColorCoords = shapeColorCoords;
            scr.outlineColorCoords = outlineColorCoords;
            scr.myColor = shapeColor;
            scr.myOutlineColor = shapeOutlineColor;
            scr.myOpacity = shapeOpacity;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
        if (objType == (int)Shapes.Triangle)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Triangle";
            spawnItem.SetActive(true);
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            spawnItem.transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(shapeColor.r, shapeColor.g, shapeColor.b, shapeOpacity);
            spawnItem.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(shapeOutlineColor.r, shapeOutlineColor.g, shapeOutlineColor.b, shapeOpacity);
            if (shapeIsInteractive)
                spawnItem.transform.GetChild(1).GetComponent<PolygonCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(1).GetComponent<PolygonCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetWidth(shapeWidth);
            scr.SetHeight(shapeHeight);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.shapeColorCoords = shapeColorCoords;
            scr.outlineColorCoords = outlineColorCoords;
            scr.myColor = shapeColor;
            scr.myOutlineColor = shapeOutlineColor;
            scr.myOpacity = shapeOpacity;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
		// Misc items keep the size and colours built into their prefab. Child 0 holds the collider
		// whose trigger follows the interactive flag, and child 1 holds the TouchObject that gets
		// rotation and flags.
		if (objType == (int)Shapes.Beam)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Beam";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Log)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Log";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Rail)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Rail";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.ArrowGun)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Arrow Gun";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.HarpoonGun)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Harpoon Gun";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Landmine)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Landmine";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Spikes)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Spikes";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.WreckingBall)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Wrecking Ball";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Boost)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Boost";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.Fan)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Fan";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.BoostPlatform)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Boost Platform";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
        if (objType == (int)Shapes.BuildingA)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Building A";
            spawnItem.SetActive(true);
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            if (shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
        if (objType == (int)Shapes.BuildingB)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Building B";
            spawnItem.SetActive(true);
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            if (shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
        if (objType == (int)Shapes.Glass)
        {
            GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
            spawnItem.name = "Glass";
            spawnItem.SetActive(true);
            spawnItem.transform.position = new Vector3(-2.35F, 0.3F, spawnItem.transform.position.z);
            if (shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
        }
		// The soccer ball's collider is a CircleCollider2D rather than a box.
		if (objType == (int)Shapes.SoccerBall)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Soccer Ball";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<CircleCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<CircleCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.TrashCan)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Trash Can";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.FinishingPad)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Finishing Pad";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
		if (objType == (int)Shapes.WaterBottle)
		{
			GameObject spawnItem = (GameObject)Instantiate(objPrefabs[objType]);
			spawnItem.name = "Bottle";
			spawnItem.SetActive(true);
			spawnItem.transform.position = new Vector3(-2.35F,0.3F,spawnItem.transform.position.z);
			if(shapeIsInteractive)
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = false;
            else
                spawnItem.transform.GetChild(0).GetComponent<BoxCollider2D>().isTrigger = true;
            TouchObject scr = spawnItem.transform.GetChild(1).GetComponent<TouchObject>();
            scr.StartUp(true);
            scr.SetPosition(spawnPos.transform.localPosition.x, spawnPos.transform.localPosition.y);
            scr.SetRotation(shapeRotation);
            scr.objectType = objType;
            scr.amIInteractive = shapeIsInteractive;
            scr.amIFixed = shapeIsFixed;
            scr.amISleeping = shapeIsSleeping;
            return spawnItem.transform.GetChild(1).gameObject;
		}
        return null;
    }

    /// <summary>
    /// In the background panel, this only hides the background crosshair and keeps the panel open.
    /// Otherwise it closes the shape colour picker and clears its flag.
    /// </summary>
    public void CloseColorPicker()
    {
        if (inEditBackgroundInput)
        {
			selectedColor = -1;
			backColorCrosshair.SetActive(false);
        }else{
			inColorMenu = false;
			selectedColor = -1;
			colorPickerObject.SetActive(false);
		}
    }

    /// <summary>
    /// Highlights the active tab's toggle and greys the rest.
    /// </summary>
    void UpdateGreyedAreas()
    {
        for (int i = 0; i < mainToggles.Length; i++)
        {
            if (i != currentMenu)
            {
                mainToggles[i].color = mainToggleGreyed;
            }
            else
            {
                mainToggles[i].color = mainToggleActive;
            }
        }
    }

    /// <summary>
    /// Clamps the knob to its range and converts its x into opacity: shapeOpacity = (x - min) /
    /// (max - min). With min -100 and max 100, x 50 gives 0.75.
    /// </summary>
    void OpacitySlider()
    {
        if (sliderButton.transform.localPosition.x < opacitySliderMin)
        {
            sliderButton.transform.localPosition = new Vector3(opacitySliderMin, sliderButton.transform.localPosition.y, sliderButton.transform.localPosition.z);
        }
        if (sliderButton.transform.localPosition.x > opacitySliderMax)
        {
            sliderButton.transform.localPosition = new Vector3(opacitySliderMax, sliderButton.transform.localPosition.y, sliderButton.transform.localPosition.z);
        }
        shapeOpacity = 1 - (opacitySliderMax - sliderButton.transform.localPosition.x) / (opacitySliderMax - opacitySliderMin);
    }
}

/// <summary>
/// These numbers are written into save files as field 11 and used as indexes into objPrefabs.
/// Changing a value would load saved objects as a different type. Text = -1 has its own prefab, and
/// 14, 17 and 20 name no member.
/// </summary>
public enum Shapes
{
    Text = -1,
    Rectangle = 0,
    Circle = 1,
    Triangle = 2,
    Beam = 3,
    Log = 4,
    Rail = 5,
    ArrowGun = 6,
    HarpoonGun = 7,
    Landmine = 8,
    Spikes = 9,
    WreckingBall = 10,
    Boost = 11,
    Fan = 12,
    BoostPlatform = 13,
    BuildingA = 15,
    BuildingB = 16,
    Glass = 18,
    SoccerBall = 19,
    TrashCan = 21,
    FinishingPad = 22,
    WaterBottle = 23,
}
