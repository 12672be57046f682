/*
 * An options screen that mirrors the static Settings into a volume slider and two tick images. It
 * writes every change back to Settings, the audio listener and PlayerPrefs. Each button handler
 * changes Settings first and then calls UpdateAll, which both redraws the screen and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class Options : MonoBehaviour {

	public Slider slider;

	public Image bloodTick;
	public Image offlineTick;

	public Sprite ticked;
	public Sprite unticked;

	public void Start() {
		slider.minValue = 0f;
		slider.maxValue = 1f;
		// The slider must be filled from Settings before UpdateAll, which reads it back; otherwise
		// the stored volume would be overwritten.
		slider.value = Settings.volume;

		UpdateAll();
	}

	public void UpdateAll() {
		bloodTick.sprite = (Settings.blood ? ticked : unticked);
		offlineTick.sprite = (Settings.offlineMode ? ticked : unticked);

		Settings.volume = slider.value;
		AudioListener.volume = Settings.volume;

		// Booleans are stored as 1 or 0 under "Blood" and "Offline", and the volume as a float in
		// 0 to 1.
		PlayerPrefs.SetFloat("Volume", Settings.volume);
		PlayerPrefs.SetInt("Blood", (Settings.blood ? 1 : 0));
		PlayerPrefs.SetInt("Offline", (Settings.offlineMode ? 1 : 0));
	}

	public void PressedBlood() {
		Settings.GetSeamless().ClickSound();
		Settings.blood = !Settings.blood;
		UpdateAll();
	}

	public void PressedOffline() {
		Settings.GetSeamless().ClickSound();
		Settings.offlineMode = !Settings.offlineMode;
		UpdateAll();	
	}

	/// <summary>
	/// Saves the slider value one last time, then has the MenuHandler on this object switch to the
	/// "Main" menu.
	/// </summary>
	public void PressedBackToMenu() {
		UpdateAll();
		Settings.GetSeamless().ClickSound();
		this.gameObject.GetComponent<MenuHandler>().StartCoroutine(this.gameObject.GetComponent<MenuHandler>().UpdateMenu("Main"));
	}

}
