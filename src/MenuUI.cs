/*
 * Runs the main menu screen. Start copies saved preferences into the static Settings, creates the
 * level folders under persistentDataPath, and loads or makes a player ID. It also clears temporary
 * levels once per run, checks the upgrade purchase and rating state, and starts the server notice
 * and settings requests. Update pulses the logo and, until the player upgrades or rates, the
 * upgrade and rate buttons. Button handlers play the click sound, then ask the MenuHandler on the
 * same object to slide to another screen, load the editor scene, or drive the three-panel rating
 * box.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using UnityEngine.UI;
using Soomla.Store;
using System.IO;
using System.Collections.Generic;

public class MenuUI : MonoBehaviour 
{
    //variables for button images
    public Sprite pressedPlayImage;
    public Sprite pressedEditorImage;
    public Sprite pressedBrowseImage;
    public Sprite pressedOptionsImage;
    /// <summary>
    /// Filled from the Images' own sprites the first time Start runs; ResetButtons copies them
    /// back.
    /// </summary>
    private Sprite unpressedPlayImage;
    private Sprite unpressedEditorImage;
    private Sprite unpressedBrowseImage;
    private Sprite unpressedOptionsImage;

    //buttons
    public Image playImage;
    public Image editorImage;
    public Image browseImage;
    public Image optionsImage;

    //everything else
    public GameObject titleLogo;
    public GameObject upgradeButton;
    public GameObject rateButton;
    /// <summary>
    /// scaleSpeed is added per frame, not per second, so the pulse rate follows the frame rate;
    /// scaleAmount is the distance from scale 1 at which the direction flips.
    /// </summary>
    public float scaleSpeed;
    public float scaleAmount;
    public float rotateSpeed;
    public float rotateAmount;
    public GameObject notices;
    public Text noticesText;
    public InputField suggestInput;
    public AudioClip clickClip;
    public GameObject update;

    
    //for moving logo up and down
    private bool scaleUp = true;
    private bool upgradeScaleUp = true;
    private bool rateScaleUp = true;
    private bool rotateLeft = true;

    //rate stuff
    public bool inRateMenu;
    public GameObject rateBox;
    public Image rateTop;
    public Sprite[] ratings;
    public GameObject firstRating;
    public GameObject secondRating;
    public GameObject thirdRating;
    
    /// <summary>
    /// Index into ratings, 0 to 4; PressedStar stores the star number minus one, so the default 4
    /// means five stars and PostRating sends currentRating + 1.
    /// </summary>
    private int currentRating = 4;

    //reset so they can see what they've clicked
    public void ResetButtons() {
        // Called by MenuHandler after the main screen has slid away; it relies on Start having
        // cached the unpressed sprites.
        browseImage.sprite = unpressedBrowseImage;
        optionsImage.sprite = unpressedOptionsImage;
        editorImage.sprite = unpressedEditorImage;
        playImage.sprite = unpressedPlayImage;
    }
	
    public void Start() {
        // Clears any global audio pause so the menu can be heard.
        AudioListener.pause = false;

        Settings.clickClip = clickClip;

        //Soomla init
        if (!SoomlaStore.Initialized) {
            SoomlaStore.Initialize(new UpgradeFull());
        }

        //cache pref settings
        if (PlayerPrefs.HasKey("Volume")) {
            // Each setting is read only when its key exists, otherwise the value already in
            // Settings is kept; Offline and Blood are stored as ints where 1 means true.
            Settings.volume = PlayerPrefs.GetFloat("Volume");
        }
        if (PlayerPrefs.HasKey("Offline")) {
            Settings.offlineMode = PlayerPrefs.GetInt("Offline") == 1;
        }
        if (PlayerPrefs.HasKey("Blood")) {
            Settings.blood = PlayerPrefs.GetInt("Blood") == 1;
        }
        AudioListener.volume = Settings.volume;

        //check sub directories
        DirectoryInfo localLevelsDir = new DirectoryInfo(Application.persistentDataPath + "/LocalLevels");
        // The three level folders are created when missing, so later file code can assume they
        // exist.
        if (!localLevelsDir.Exists) {
            Debug.Log("Creating subdirectory");
            localLevelsDir.Create();
        }
        DirectoryInfo tempLevelsDir = new DirectoryInfo(Application.persistentDataPath + "/TempLevels");
        if (!tempLevelsDir.Exists) {
            Debug.Log("Creating subdirectory");
            tempLevelsDir.Create();
        }
        DirectoryInfo savedLevelsDir = new DirectoryInfo(Application.persistentDataPath + "/SavedLevels");
        if (!savedLevelsDir.Exists) {
            Debug.Log("Creating subdirectory");
            savedLevelsDir.Create();
        }
        Settings.displayedInternetWarning = false;

        //Gets unique id
        if (PlayerPrefs.HasKey("UniqueID")) {
            Settings.unique = PlayerPrefs.GetString("UniqueID");
        } else {    //else produces one
            // Builds a 20-character ID from 36 letters and digits; the int Random.Range excludes
            // its maximum, so indices run 0 to 35. The ID is saved, so later runs load the same
            // one.
            string idChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            for (int i = 0; i < 20; i++) {
                Settings.unique += idChars[Random.Range(0, idChars.Length)];
            }
            PlayerPrefs.SetString("UniqueID", Settings.unique);
        }

        //delete temp levels
        if (!Settings.clearedTemp) {
            try {
                // Set before deleting, so the cleanup runs at most once per run even if it throws;
                // any exception ends the loop and is ignored.
                Settings.clearedTemp = true;
                DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/TempLevels/");
                FileInfo[] info = dir.GetFiles("*.*");
                for (int i = 0; i < info.Length; i++) {
                    // Files whose names start with a dot are left in place.
                    if (!info[i].Name.StartsWith(".")) {
                        File.Delete(info[i].FullName);
                    }
                }
            } catch (System.Exception e) {
            }
        }

        Application.targetFrameRate = 60;
        AdManager.Init();

        //check if we've upgraded
        //stops showing upgraded icon if we haven't
        if (!Settings.isUpgraded) {
            // Queried only while not yet upgraded; once the balance of upgrade1 is 1, the flag
            // stays true.
            CheckUpgraded();
        }
        if (Settings.isUpgraded) {
            // Alpha 0.4 dims the button, and PressedUpgrade acts only when alpha is exactly 1, so
            // this also disables it.
            upgradeButton.transform.GetComponent<Image>().color = new Color(upgradeButton.transform.GetComponent<Image>().color.r,
                                                                             upgradeButton.transform.GetComponent<Image>().color.g,
                                                                             upgradeButton.transform.GetComponent<Image>().color.b,
                                                                             .4f);
        }

        //get seamless for clicking sounds n stuff
        Settings.GetSeamless();

        //check for in game notice like server maint or something
        StartCoroutine(CheckNotices());

        //Checks if we've rated before
        if (PlayerPrefs.HasKey("Rated")) {
            // Only the key's presence matters; PressedRateSubmit writes it with SetFloat.
            Settings.hasRated = true;
        }

        //if so, don't show box little highlight
        if (Settings.hasRated) {
            rateButton.transform.GetComponent<Image>().color = new Color(rateButton.transform.GetComponent<Image>().color.r,
                                                                          rateButton.transform.GetComponent<Image>().color.g,
                                                                          rateButton.transform.GetComponent<Image>().color.b,
                                                                          .4f);
        }

        //set client id for flurry
        Settings.StartFlurry();

        //Get the gameplay settings
        if (!Settings.gotSettings) {
            // Set before the request starts, so later Starts in the same run do not query the
            // server again.
            Settings.gotSettings = true;
            StartCoroutine(GetSettings());
        }
        //set the unpressed button images
        if (unpressedPlayImage == null) {
            unpressedPlayImage = playImage.sprite;
        }
        if (unpressedOptionsImage == null) {
            unpressedOptionsImage = optionsImage.sprite;
        }
        if (unpressedEditorImage == null) {
            unpressedEditorImage = editorImage.sprite;
        }
        if (unpressedBrowseImage == null) {
            unpressedBrowseImage = browseImage.sprite;
        }
    }

    //check for seamless stuff on server
    public IEnumerator GetSettings() {
        // The dummy field makes the request a form post; Settings.isIOS picks the endpoint.
        WWWForm form = new WWWForm();
        form.AddField("dummy", "1");
        WWW download = new WWW((Settings.isIOS) ? Settings.host + "account/settingsios.pl" : Settings.host + "account/settings.pl", form);
        yield return download;

        //got back
        if (download.text.StartsWith("Settings:")) {
            // The reply is "Settings:" followed by comma-separated fields: version, host and a
            // switch flag. For "Settings:7,H,true", an app whose myVersion is below 7 shows the
            // update panel and Settings.host becomes "H"; any third field other than "true" keeps
            // the host.
            string settings = download.text.Replace("Settings:", string.Empty);
            string[] split=settings.Split(',');
            //first is check for update?
            if (split.Length >= 2) {
                // split[0] must parse as an int, otherwise int.Parse throws and the coroutine
                // stops.
                if (Settings.myVersion < int.Parse(split[0])) {
                    update.SetActive(true);
                }
                //normally false, else if we do seamless we flip to true
                if (split.Length >= 3 && split[2] == "true") {
                    Settings.host = split[1];
                }
            }
        }
    }

    public void PressedExitUpdate() {
        Settings.GetSeamless().ClickSound();
        update.SetActive(false);
    }

    public void PressedUpdate() {
        Settings.GetSeamless().ClickSound();
        // Settings.isAmazon chooses which store app opens.
        Application.OpenURL((!Settings.isAmazon) ? "market://details?id=com.quaronex.flippywheels" : "amzn://apps/android?p=com.quaronex.flippywheels");
    }


    //checks for notices like server maint
    public IEnumerator CheckNotices() {
        // checkedNotices is set only when a notice arrives, so without one the request repeats
        // each time Start runs.
        if (!Settings.checkedNotices) {
            WWWForm form = new WWWForm();
            form.AddField("dummy", "1");
            WWW download = new WWW((Settings.isIOS) ? Settings.host + "account/noticesios.pl" : Settings.host + "account/notices.pl", form);
            yield return download;

            if (download.text.StartsWith("Notice:")) {
                Settings.checkedNotices = true;
                // Replace removes every occurrence of "Notice:", not only the leading one.
                noticesText.text = download.text.Replace("Notice:", string.Empty);
                notices.SetActive(true);
            }
        }
        yield break;
    }

    public void ExitNotices() {
        Settings.GetSeamless().ClickSound();
        notices.SetActive(false);
    }

    //see if we've upgraded to pro
    public void CheckUpgraded() {
        if (!SoomlaStore.Initialized) {
            SoomlaStore.Initialize(new UpgradeFull());
        }
        // Only a balance of exactly 1 counts as upgraded.
        if(StoreInventory.GetItemBalance("upgrade1")==1){
            Settings.isUpgraded=true;
        }
        
    }


    //scale logo
    public void Update() {
        // Runs every frame while this script is enabled; MenuHandler disables it when the main
        // screen slides away, which freezes the pulsing.
        ScaleLogo();
        if (!Settings.isUpgraded) {
            ScaleUpgrade();
        }
        if (!Settings.hasRated) {
            ScaleRate();
        }
    }

    //scale the title logo up and down
    private void ScaleLogo() {
        // Flips direction at set bounds: with scaleAmount 0.05, the logo grows until x passes
        // 1.05, then shrinks until x drops below 0.95, and repeats; x and y change together and z
        // is untouched.
        if (titleLogo.transform.localScale.x > 1f+scaleAmount) {
            scaleUp = false;
        }
        else if(titleLogo.transform.localScale.x<1f-scaleAmount) {
            scaleUp = true;
        }
        if (scaleUp) {
            titleLogo.transform.localScale += new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
        else {
            titleLogo.transform.localScale -= new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
    }

    //pressed to show rate box
    public void PressedRate() {
        // Ignored while the box is open or after the player has rated, when the button is dimmed
        // and no longer pulses.
        if (inRateMenu || Settings.hasRated) {
            return;
        }
        Settings.GetSeamless().ClickSound();
        inRateMenu = true;
        UpdateStars();
        rateBox.SetActive(true);
        firstRating.SetActive(true);
        secondRating.SetActive(false);
        thirdRating.SetActive(false);
    }

    //make upgrade scale stuff wiggle
    private void ScaleUpgrade() {
        if (upgradeButton.transform.localScale.x > 1f + scaleAmount) {
            upgradeScaleUp = false;
        }
        else if (upgradeButton.transform.localScale.x < 1f - scaleAmount) {
            upgradeScaleUp = true;
        }
        if (upgradeScaleUp) {
            upgradeButton.transform.localScale += new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
        else {
            upgradeButton.transform.localScale -= new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
    }

    private void ScaleRate() {
        if (rateButton.transform.localScale.x > 1f + scaleAmount) {
            rateScaleUp = false;
        }
        else if (rateButton.transform.localScale.x < 1f - scaleAmount) {
            rateScaleUp = true;
        }
        if (rateScaleUp) {
            rateButton.transform.localScale += new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
        else {
            rateButton.transform.localScale -= new Vector3(scaleSpeed, scaleSpeed, 0f);
        }
    }

    //exit rate box
    public void ExitRate() {
        Settings.GetSeamless().ClickSound();
        inRateMenu = false;
        rateBox.SetActive(false);
    }

    //if we clicked button scale is at the right percentage
    public void PressedUpgrade() {
        if (inRateMenu) {
            return;
        }
        if (upgradeButton.transform.GetComponent<Image>().color.a == 1f) {
            Settings.GetSeamless().ClickSound();
            // UpdateMenu runs as a coroutine on the MenuHandler found on this same GameObject.
            this.gameObject.GetComponent<MenuHandler>().StartCoroutine(
                this.gameObject.GetComponent<MenuHandler>().UpdateMenu("Upgrade"));
        }
    }

    //go to options
    public void PressedOptions() {
        
        Settings.GetSeamless().ClickSound();
        optionsImage.sprite = pressedOptionsImage;
        this.gameObject.GetComponent<MenuHandler>().StartCoroutine(
            this.gameObject.GetComponent<MenuHandler>().UpdateMenu("Options"));
        
    }

    //pressed rating amount
    public void PressedStar(int id) {
        Settings.GetSeamless().ClickSound();
        // Star buttons pass 1 to 5, giving indices 0 to 4 into ratings.
        currentRating = id - 1;
        UpdateStars();
    }

    //update stars sprite to show it in rate box
    private void UpdateStars() {
        rateTop.sprite = ratings[currentRating];
    }

    //pressed submit rating
    public void PressedRateSubmit(int id) {
        Settings.GetSeamless().ClickSound();
        //0 is submit, 1 is amazon, 2 is other market
        if (id == 0) {
            if (currentRating > 2) {
                firstRating.SetActive(false);
                secondRating.SetActive(true);
                thirdRating.SetActive(false);
            }
            else {
                firstRating.SetActive(false);
                secondRating.SetActive(false);
                thirdRating.SetActive(true);
            }
        }
        // Choice 1 marks the player as rated, dims the button and opens the store page picked by
        // Settings.isAmazon; choice 2 does the same marking but posts the rating and suggestion to
        // the server instead.
        if (id == 1) {
            ExitRate();
            Settings.hasRated = true;
            // Saved so later Starts find the Rated key and keep the button dimmed and still.
            PlayerPrefs.SetFloat("Rated", 1f);
            rateButton.transform.GetComponent<Image>().color = new Color(rateButton.transform.GetComponent<Image>().color.r,
                                                                           rateButton.transform.GetComponent<Image>().color.g,
                                                                           rateButton.transform.GetComponent<Image>().color.b,
                                                                           .4f);
            Application.OpenURL((!Settings.isAmazon) ? "market://details?id=com.quaronex.flippywheels" : "amzn://apps/android?p=com.quaronex.flippywheels");
        }
        if (id == 2) {
            ExitRate();
            Settings.hasRated = true;
            PlayerPrefs.SetFloat("Rated", 1f);
            rateButton.transform.GetComponent<Image>().color = new Color(rateButton.transform.GetComponent<Image>().color.r,
                                                                           rateButton.transform.GetComponent<Image>().color.g,
                                                                           rateButton.transform.GetComponent<Image>().color.b,
                                                                           .4f);
            StartCoroutine("PostRating");
        }
    }

    //to send rating
    public IEnumerator PostRating() {
        WWWForm form = new WWWForm();
        // Sends a value from 1 to 5 and the suggestion text; the reply is not read.
        form.AddField("rate", currentRating+1);
        form.AddField("suggest", suggestInput.text);
        WWW download = new WWW(Settings.host + "account/postreview.pl", form);
        yield return download;
    }

    //goes to featured screen which then moves to browser on click on level
    public void PressedPlay() {
		
        Settings.GetSeamless().ClickSound();
		playImage.sprite = pressedPlayImage;
        LevelEditorUI.playIsTest = false;
        LevelEditorUI.playIsOnline = false;
        this.gameObject.GetComponent<MenuHandler>().StartCoroutine(
            this.gameObject.GetComponent<MenuHandler>().UpdateMenu("Featured"));
		
    }

    //goes to editor
    public void PressedEditor() {
		
        Settings.GetSeamless().ClickSound();
		editorImage.sprite = pressedEditorImage;
        // Loads the editor scene directly, without a slide; the pressed sprite stays until the
        // scene changes.
        Application.LoadLevel("Level Editor");
		
    }

    //go to online browser
    public void PressedBrowse() {
        Settings.GetSeamless().ClickSound();
        browseImage.sprite = pressedBrowseImage;
        this.gameObject.GetComponent<MenuHandler>().StartCoroutine(
            this.gameObject.GetComponent<MenuHandler>().UpdateMenu("Browser"));
    }
}
