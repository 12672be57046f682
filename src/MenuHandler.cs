/*
 * Switches between five menu screens, each a UI script paired with a container object, keyed by
 * the string in Settings.MenuCurrent. On start every screen is disabled and hidden, then SlideIn
 * shows the screen that MenuCurrent names. UpdateMenu, run as a coroutine, tweens the outgoing
 * container away, stores the new name and slides the new screen in. After tweenTime it deactivates
 * the outgoing container and resets its position.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using UnityEngine.SocialPlatforms;

public class MenuHandler : MonoBehaviour {

    //what to enable/disable depending on what happens
    public MenuUI menuUI;
    public GameObject menuContainer;

    public Options optionsUI;
    public GameObject optionsContainer;

    public Upgrade upgradeUI;
    public GameObject upgradeContainer;

    public LevelBrowser browserUI;
    public GameObject browserContainer;

	public FeaturedLevelManager featuredUI;
	public GameObject featuredContainer;

    //moving menu time (from offscreen to real spot)
    public float tweenTime = 0.2f;

	// Use this for initialization
	void Start () {
        //disable and ready to see what to do
        InitialMenu();
	}

    /// <summary>
    /// Everything starts off so only the screen chosen by Settings.MenuCurrent becomes visible; if
    /// the value matches none of the five names, no screen is shown.
    /// </summary>
    private void InitialMenu() {
        menuUI.enabled = false;
        optionsUI.enabled = false;
        upgradeUI.enabled = false;
        featuredUI.enabled = false;
        browserUI.enabled = false;

        // Containers are deactivated as well as their scripts disabled, so hidden screens neither
        // update nor render.
        menuContainer.SetActive(false);
        optionsContainer.SetActive(false);
        upgradeContainer.SetActive(false);
        browserContainer.SetActive(false);
		featuredContainer.SetActive(false);

        SlideIn();
    }

    /// <summary>
    /// Shows whichever screen MenuCurrent names: its script is enabled, its container is placed at
    /// world x 1920 and activated, and its localPosition x is tweened to 0 over tweenTime. Calling
    /// the script's Start directly reruns that screen's setup every time it appears.
    /// </summary>
    public void SlideIn() {
        //check current menu
        if (Settings.MenuCurrent == "Main") {
            menuUI.enabled = true;
            menuContainer.transform.position = new Vector3(1920f, menuContainer.transform.position.y, menuContainer.transform.position.z);
            menuContainer.SetActive(true);
            // The target keeps the current local y and z, so the motion is purely horizontal.
            TweenParms parms = new TweenParms().Prop("localPosition",new Vector3(0f,menuContainer.transform.localPosition.y,menuContainer.transform.localPosition.z));
            HOTween.To(menuContainer.transform, tweenTime, parms);
            menuUI.Start();
        }
        if (Settings.MenuCurrent == "Options") {
            optionsUI.enabled = true;
            optionsContainer.transform.position = new Vector3(1920f, optionsContainer.transform.position.y, optionsContainer.transform.position.z);
            optionsContainer.SetActive(true);
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, optionsContainer.transform.localPosition.y, optionsContainer.transform.localPosition.z));
            HOTween.To(optionsContainer.transform, tweenTime, parms);
            optionsUI.Start();
        }
        if (Settings.MenuCurrent == "Upgrade") {
            upgradeUI.enabled = true;
            upgradeContainer.transform.position = new Vector3(1920f, upgradeContainer.transform.position.y, upgradeContainer.transform.position.z);
            upgradeContainer.SetActive(true);
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, upgradeContainer.transform.localPosition.y, upgradeContainer.transform.localPosition.z));
            HOTween.To(upgradeContainer.transform, tweenTime, parms);
            upgradeUI.Start();
        }
        if (Settings.MenuCurrent == "Browser") {
            browserUI.enabled = true;
            browserContainer.transform.position = new Vector3(1920f, browserContainer.transform.position.y, browserContainer.transform.position.z);
            browserContainer.SetActive(true);
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, browserContainer.transform.localPosition.y, browserContainer.transform.localPosition.z));
            HOTween.To(browserContainer.transform, tweenTime, parms);
            browserUI.Start();
        }
		if (Settings.MenuCurrent == "Featured") {
			featuredUI.enabled = true;
			featuredContainer.transform.position = new Vector3(1920f, featuredContainer.transform.position.y, featuredContainer.transform.position.z);
			featuredContainer.SetActive(true);
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, featuredContainer.transform.localPosition.y, featuredContainer.transform.localPosition.z));
			HOTween.To(featuredContainer.transform, tweenTime, parms);
			featuredUI.Start();
		}
    }
    
    //moving menu state to new spot
    public IEnumerator UpdateMenu(string menu) {
        // Saved before MenuCurrent is overwritten below; the cleanup after the wait uses it to
        // find the outgoing screen.
        string current = Settings.MenuCurrent;
        //check state
        if (Settings.MenuCurrent == "Main") {
            menuUI.enabled = false;
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-2203.136f, menuContainer.transform.localPosition.y, menuContainer.transform.localPosition.z));
            HOTween.To(menuContainer.transform, tweenTime, parms);
        }
        if (Settings.MenuCurrent == "Options") {
            optionsUI.enabled = false;
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-2203.136f, optionsContainer.transform.localPosition.y, optionsContainer.transform.localPosition.z));
            HOTween.To(optionsContainer.transform, tweenTime, parms);
        }
        if (Settings.MenuCurrent == "Upgrade") {
            upgradeUI.enabled = false;
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-2203.136f, upgradeContainer.transform.localPosition.y, upgradeContainer.transform.localPosition.z));
            HOTween.To(upgradeContainer.transform, tweenTime, parms);
        }
        if (Settings.MenuCurrent == "Browser") {
            browserUI.enabled = false;
            TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-2203.136f, browserContainer.transform.localPosition.y, browserContainer.transform.localPosition.z));
            HOTween.To(browserContainer.transform, tweenTime, parms);
        }
		if (Settings.MenuCurrent == "Featured") {
			featuredUI.enabled = false;
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(-2203.136f, featuredContainer.transform.localPosition.y, featuredContainer.transform.localPosition.z));
			HOTween.To(featuredContainer.transform, tweenTime, parms);
		}
        //update state
        Settings.MenuCurrent = menu;
        // SlideIn reads the new MenuCurrent, so the incoming tween runs alongside the outgoing
        // one; both last tweenTime, which is why the wait below uses the same value.
        SlideIn();
        yield return new WaitForSeconds(tweenTime);
        //finish moving things
        if (current == "Main") {
            menuUI.enabled = false;
            menuContainer.SetActive(false);
            menuContainer.transform.position = new Vector3(0f, menuContainer.transform.position.y, menuContainer.transform.position.z);
            // Puts back the unpressed sprites that MenuUI's button handlers set when leaving the
            // main screen.
            menuUI.ResetButtons();
        }
        if (current == "Options") {
            optionsUI.enabled = false;
            optionsContainer.SetActive(false);
            optionsContainer.transform.position = new Vector3(0f, optionsContainer.transform.position.y, optionsContainer.transform.position.z);
        }
        if (current == "Upgrade") {
            upgradeUI.enabled = false;
            upgradeContainer.SetActive(false);
            upgradeContainer.transform.position = new Vector3(0f, upgradeContainer.transform.position.y, upgradeContainer.transform.position.z);
        }
        if (current == "Browser") {
            browserUI.enabled = false;
            browserContainer.SetActive(false);
            browserContainer.transform.position = new Vector3(0f, browserContainer.transform.position.y, browserContainer.transform.position.z);
        }
		if (current == "Featured") {
			featuredUI.enabled = false;
			featuredContainer.SetActive(false);
			featuredContainer.transform.position = new Vector3(0f, featuredContainer.transform.position.y, featuredContainer.transform.position.z);
		}
    }
}
