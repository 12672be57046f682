/*
 * Builds a paged list of playable levels and shows the details of the selected one. On start, a
 * coroutine gathers levels from three sources in a fixed order: Base64 files under SavedLevels,
 * featured entries from the server (or the cached Settings.featuredLevels), and plain-text files
 * under LocalLevels. LoadLevels fills six panels for the current page, and UpdateMeta fills the
 * detail texts and sets the alpha of the panels and buttons. Button handlers change the page or
 * slot and redraw through those two methods. Play starts the Game scene, first downloading and
 * caching an online level's data if no local copy exists.
 */
using UnityEngine;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class FeaturedLevelManager : MonoBehaviour
{
	public Text levelName;
	public Text playableCharacter;
	public Text playCountText;
	public Text creator;
	public Text description;
	public Text[] panelText;
	public Image prevButton;
	public Image nextButton;
	public Image playButton;
	/// <summary>
	/// Zero-based page index; each page holds six levels, so page 2 starts at loadedLevels index
	/// 12.
	/// </summary>
	public int featuredLevelManagerPage = 0;
	/// <summary>
	/// Panel slot (0 to 5) on the current page, not an index into loadedLevels; add
	/// featuredLevelManagerPage * 6 to get that.
	/// </summary>
	private int selectedLevel = 0;
	public GameObject fetchingLevels;
	public GameObject noInternet;
	public Image[] levelPanels;
	public Sprite offlineLevelPanel;
	public Sprite onlineLevelPanel;
	public GameObject downloadingLevelData;
	public Text downloadingLevelDataText;
	public Text rating;
	public MenuHandler menuHandler;

	/// <summary>
	/// Ends up ordered as saved levels, then featured server levels, then local levels, and that
	/// order decides which page and slot each level lands on.
	/// </summary>
	private List<Level> loadedLevels = new List<Level>();

	public void Start()
	{
		LoadAllLevels();
	}

	private void LoadAllLevels()
	{
		// Starts from an empty list so a second load does not duplicate entries.
		loadedLevels = new List<Level>();
		StartCoroutine(GrabOnline());
	}

	public void PressedExitInternet()
	{
		noInternet.SetActive(false);
	}

	public IEnumerator GrabOnline()
	{
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/SavedLevels/");
		FileInfo[] info = dir.GetFiles("*.*");

		List<FileInfo> fileInfoList = new List<FileInfo>();

		for (int i = 0; i < info.Length; i++)
		{
			if (!info [i].Name.StartsWith(".")) //ignores hidden files.
			{
				fileInfoList.Add(info [i]);
			}
		}

		info = fileInfoList.ToArray();

		foreach(FileInfo fInf in info)
		{
			// Saved level files are Base64 text of an ASCII body whose sections are separated by
			// ';'. The first section is a comma-separated header of Key:Value pairs in fixed
			// positions.
			byte[] levelBytes = Convert.FromBase64String(File.ReadAllText(fInf.FullName));
			string levelText = Encoding.ASCII.GetString(levelBytes);
			string[] lines = levelText.Split(';');

			string levelData = lines[0];
			string[] levelDataSplit = levelData.Split(',');
			string levelTitle = levelDataSplit[0].Split(':')[1];
			string description = levelDataSplit[1].Split(':')[1];
			int pCount = int.Parse(levelDataSplit[2].Split(':')[1]);
			int pCharacter = int.Parse(levelDataSplit[3].Split(':')[1]);
			string creator = levelDataSplit[4].Split(':')[1];
			string backgroundId = levelDataSplit[5].Split(':')[1];
			string version = "0";
			// A header with only six fields gets version "0".
			if (levelDataSplit.Length > 6)
			{
				version = levelDataSplit[6].Split(':')[1];
			}
			Level aLevel = new Level(fInf.Name, levelTitle, Application.persistentDataPath + "/SavedLevels/" + fInf.Name, pCount, description, pCharacter, creator, backgroundId, true, string.Empty, string.Empty, true, string.Empty);
			aLevel.SetVersion(version);
			loadedLevels.Add(aLevel);

			List<Level> levelsToRemove = new List<Level>();
			// A level that now has a saved file is dropped from the featured cache, so it appears
			// once, as a saved level. The matches are collected first because removing from a list
			// while iterating it with foreach throws.
			foreach(Level level in Settings.featuredLevels)
			{
				if (level.localName == fInf.Name)
				{
					levelsToRemove.Add(level);
				}
			}
			foreach(Level level in levelsToRemove)
			{
				Settings.featuredLevels.Remove(level);
			}
		}

		// The server is asked only once per session while online. Later loads reuse
		// Settings.featuredLevels through the else branch.
		if (!Settings.fetchedFeatured && !Settings.offlineMode)
		{
			fetchingLevels.SetActive(true);
			WWWForm form = new WWWForm(); // here you create a new form connection
			form.AddField( "dummy", 0); // add your parameters to the form
			WWW download = new WWW(Settings.host + "account/grabfeaturednew.pl", form);

			yield return download;

			// If another run already stored the featured list while this request was pending, this
			// coroutine stops here and leaves the panels as they are.
			if (Settings.fetchedFeatured)
				yield break;

			if(!string.IsNullOrEmpty(download.error)) {
				// The offline warning is shown at most once per session.
				if (!Settings.displayedInternetWarning)
				{
					Settings.displayedInternetWarning = true;
					noInternet.SetActive(true);
				}
			}
			else {
				Settings.fetchedFeatured = true;
				// The cache is cleared before parsing, so the duplicate check below only finds
				// entries added earlier in this same response.
				Settings.featuredLevels.Clear();

				string levels = download.text;
				// Each response line is one level. List.Remove drops only the first empty string,
				// such as the one left by a trailing newline.
				List<string> levelSplit = levels.Split("\n"[0]).ToList();
				levelSplit.Remove(string.Empty);

				foreach(string levelString in levelSplit)
				{
					// Field 6 is the level's unique name and is matched against localName. Field 8
					// is passed to SetVersion, and field 7 keeps only its text before the first
					// space.
					string[] levelStringSplit = levelString.Split(',');

					bool contains = false;
					Level theLevel = null;
					foreach(Level aLevel in Settings.featuredLevels)
					{
						if (aLevel.localName == levelStringSplit[6])
						{
							contains = true;
							theLevel = aLevel;
						}
					}

					// This loop runs after the featured loop, so a match among saved levels wins
					// and theLevel is the saved object.
					foreach(Level aLevel in loadedLevels)
					{
						if (aLevel.localName == levelStringSplit[6])
						{
							contains = true;
							theLevel = aLevel;
						}
					}

					if (!contains)
					{
						Level newLevel = new Level(levelStringSplit[6], levelStringSplit[0], string.Empty, int.Parse(levelStringSplit[5]), levelStringSplit[2], int.Parse(levelStringSplit[4]), levelStringSplit[1], "0", true, levelStringSplit[3], levelStringSplit[7].Split(' ')[0], true, levelStringSplit[9]);
						newLevel.SetVersion(levelStringSplit[8]);
						Settings.featuredLevels.Add(newLevel);
					}
					else
					{
						if (theLevel != null)
						{
							// Built only to carry the server's values. Its fields are copied onto
							// the existing object below, so that object stays in whichever list
							// holds it.
							Level updateLevel = new Level(levelStringSplit[6], levelStringSplit[0], string.Empty, int.Parse(levelStringSplit[5]), levelStringSplit[2], int.Parse(levelStringSplit[4]), levelStringSplit[1], "0", true, levelStringSplit[3], levelStringSplit[7].Split(' ')[0], true, string.Empty);
							updateLevel.SetVersion(levelStringSplit[8]);

							string path = Application.persistentDataPath + "/SavedLevels/" + updateLevel.localName;
							// The name comes from the server, so the file is read only when the
							// path stays inside SavedLevels.
							if (IsInsideFolder(Application.persistentDataPath + "/SavedLevels/", path) && File.Exists(path))
							{
								byte[] levelBytes = Convert.FromBase64String(File.ReadAllText(path));
								string levelText = Encoding.ASCII.GetString(levelBytes);
								string[] lines = levelText.Split(';');

								string levelData = lines[0];
								string[] levelDataSplit = levelData.Split(',');
								if (levelDataSplit.Length >= 7)
								{
									// Field 6 of the stored header reads "Version:x", so the
									// prefix is stripped before comparing with the server value.
									string version = levelDataSplit[6];
									version = version.Replace("Version:", string.Empty);
									// A saved copy whose Version differs from the server's is
									// deleted and the level is listed as featured again. The next
									// play then finds no file and downloads it again.
									if (version != updateLevel.version)
									{
										File.Delete(path);
										loadedLevels.Remove(theLevel);
										Settings.featuredLevels.Add(theLevel);
									}
								}
							}

							theLevel.description = updateLevel.description;
							theLevel.name = updateLevel.name;
							theLevel.playCount = updateLevel.playCount;
							theLevel.rating = updateLevel.rating;
							theLevel.version = updateLevel.version;
						}
					}
				}
			}
			fetchingLevels.SetActive(false);
		}
		else {
			// Shows the saved levels right away. The full list is redrawn again at the end of this
			// method.
			LoadLevels();
			UpdateMeta();
		}

		// Featured levels are appended after the saved ones, in server order.
		foreach (Level level in Settings.featuredLevels)
		{
			loadedLevels.Add(level);
		}

		DirectoryInfo localDir = new DirectoryInfo(Application.persistentDataPath + "/LocalLevels/");
		FileInfo[] localInfo = localDir.GetFiles("*.*");
		
		List<FileInfo> localFileInfoList = new List<FileInfo>();
		
		for (int i = 0; i < localInfo.Length; i++)
		{
			if (!localInfo[i].Name.StartsWith(".")) //ignores hidden files.
			{
				localFileInfoList.Add(localInfo[i]);
			}
		}
		
		localInfo = localFileInfoList.ToArray();
		
		foreach(FileInfo fInf in localInfo)
		{
			// Local level files are read as raw ASCII, not Base64, and get no version.
			byte[] levelBytes = File.ReadAllBytes(fInf.FullName);
			string levelText = Encoding.ASCII.GetString(levelBytes);
			string[] lines = levelText.Split(';');
			
			string levelData = lines[0];
			string[] levelDataSplit = levelData.Split(',');
			string levelTitle = levelDataSplit[0].Split(':')[1];
			string description = levelDataSplit[1].Split(':')[1];
			int pCount = int.Parse(levelDataSplit[2].Split(':')[1]);
			int pCharacter = int.Parse(levelDataSplit[3].Split(':')[1]);
			string creator = levelDataSplit[4].Split(':')[1];
			string backgroundId = levelDataSplit[5].Split(':')[1];
			// Passes false where the saved and featured levels pass true, and its path points into
			// LocalLevels.
			loadedLevels.Add(new Level(fInf.Name, levelTitle, Application.persistentDataPath + "/LocalLevels/" + fInf.Name, pCount, description, pCharacter, creator, backgroundId, false, string.Empty, string.Empty, false, string.Empty));
		}
		LoadLevels();
		UpdateMeta();
	}

	private void UpdateMeta()
	{
		// Absolute index check. For example, page 2, slot 3 gives index 15, which is shown only
		// when at least 16 levels are loaded. Otherwise every text is cleared and Play is dimmed.
		if (loadedLevels.Count > selectedLevel + featuredLevelManagerPage * 6)
		{
			Level displayLevel = loadedLevels.ElementAt(selectedLevel + featuredLevelManagerPage * 6);
			levelName.text = displayLevel.name;
			int id = displayLevel.playableCharacter;
			// Only id 1 has a label. Every other value shows "Undefined".
			if (id == 1)
			{
				playableCharacter.text = "Playable Character: Any";
			}
			else
			{
				playableCharacter.text = "Playable Character: Undefined";
			}
			if (displayLevel.playCount != 1)
			{
				// The format adds thousands separators, so 12345 shows as "12,345". Only a count
				// of exactly 1 uses the singular form.
				playCountText.text = "Played " + displayLevel.playCount.ToString("#,##0") + " times";
			}
			else if (displayLevel.playCount == 1)
			{
				playCountText.text = "Played " + displayLevel.playCount + " time";
			}
			creator.text = "By: <color=#3487c9>" + displayLevel.creator + "</color>";
			description.text = displayLevel.description;

			// Play count and rating are shown only for featured levels.
			if (displayLevel.featured)
			{
				playCountText.gameObject.SetActive(true); 
				rating.text = "Rating: <color=#FF7E7AFF>" + displayLevel.rating + "</color>";
				rating.gameObject.SetActive(true);
			}
			else 
			{ 
				rating.gameObject.SetActive(false);
				playCountText.gameObject.SetActive(false);
			}
			
			// All panels are dimmed to 0.4 alpha first, then the selected slot is raised to full
			// alpha.
			for (int i = 0; i < panelText.Length; i++)
			{
				panelText[i].gameObject.transform.parent.GetComponent<Image>().color = new Color(panelText[i].gameObject.transform.parent.GetComponent<Image>().color.r, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.g, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.b, 0.4f);
			}
			panelText[selectedLevel].gameObject.transform.parent.GetComponent<Image>().color = new Color(panelText[selectedLevel].gameObject.transform.parent.GetComponent<Image>().color.r, panelText[selectedLevel].gameObject.transform.parent.GetComponent<Image>().color.g, panelText[selectedLevel].gameObject.transform.parent.GetComponent<Image>().color.b, 1.0f);
			
			// The Play button's alpha doubles as its enabled flag, which PressedPlay checks.
			playButton.color = new Color(playButton.color.r, playButton.color.g, playButton.color.b, 1.0f);
		}
		else
		{
			levelName.text = string.Empty;
			playableCharacter.text = string.Empty;
			playCountText.text = string.Empty;
			creator.text = string.Empty;
			description.text = string.Empty;
			rating.text = string.Empty;
			for (int i = 0; i < panelText.Length; i++)
			{
				panelText[i].gameObject.transform.parent.GetComponent<Image>().color = new Color(panelText[i].gameObject.transform.parent.GetComponent<Image>().color.r, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.g, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.b, 0.4f);
			}
			playButton.color = new Color(playButton.color.r, playButton.color.g, playButton.color.b, 0.3f);
		}
		
		prevButton.color = new Color(prevButton.color.r, prevButton.color.g, prevButton.color.b, 0.3f);
		nextButton.color = new Color(nextButton.color.r, nextButton.color.g, nextButton.color.b, 0.3f);
		
		// A next page exists when more than six levels remain from this page's start. For example,
		// 13 levels on page 1 leaves 7, so Next lights up.
		if (loadedLevels.Count - featuredLevelManagerPage * 6 > 6)
		{
			nextButton.color = new Color(nextButton.color.r, nextButton.color.g, nextButton.color.b, 1.0f);
		}
		if (featuredLevelManagerPage > 0)
		{
			prevButton.color = new Color(prevButton.color.r, prevButton.color.g, prevButton.color.b, 1.0f);
		}
	}

	private void LoadLevels()
	{
		// Number of levels from this page's start, clamped below to 0 to 6 panels. For example, 14
		// levels on page 2 fills 2 panels.
		int limit = loadedLevels.Count();
		int offset = featuredLevelManagerPage * 6;
		limit -= offset;

		// Every panel is reset to blank text, dim alpha and the offline sprite, so slots past the
		// end of the list stay empty.
		for (int i = 0; i < panelText.Length; i++)
		{
			panelText[i].text = string.Empty;
			panelText[i].gameObject.transform.parent.GetComponent<Image>().color = new Color(panelText[i].gameObject.transform.parent.GetComponent<Image>().color.r, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.g, panelText[i].gameObject.transform.parent.GetComponent<Image>().color.b, 0.4f);
		}
		for (int i = 0; i < levelPanels.Length; i++)
		{
			levelPanels[i].sprite = offlineLevelPanel;
		}
		for (int i = 0; i < Mathf.Clamp(limit, 0, 6); i++)
		{
			panelText[i].text = loadedLevels.ElementAt(i + offset).name;
			if (loadedLevels.ElementAt(i + offset).online) {
				levelPanels[i].sprite = onlineLevelPanel;
			}
		}
	}

	public void PressedBackToMenu()
	{
		Settings.GetSeamless().ClickSound();
		menuHandler.StartCoroutine(menuHandler.UpdateMenu("Main"));
	}

	public void PressedLevelBrowser()
	{
		Settings.GetSeamless().ClickSound();
		menuHandler.StartCoroutine(menuHandler.UpdateMenu("Browser"));
	}

	public void PressedPlay()
	{
		// An alpha below 1 means UpdateMeta found no level in the selected slot.
		if (playButton.color.a != 1.0f)
			return;

		Settings.GetSeamless().ClickSound();
		LevelEditorUI.playIsTest = false;
		LevelEditorUI.playIsOnline = false;
		LevelEditorUI.localLevelName = loadedLevels.ElementAt(selectedLevel + featuredLevelManagerPage * 6).localName;
		LevelEditorUI.currentLevel = loadedLevels.ElementAt(selectedLevel + featuredLevelManagerPage * 6);
		// Online levels may need their data downloaded first. Other levels open the Game scene
		// directly.
		if (LevelEditorUI.currentLevel.online)
		{
			StartCoroutine(GetLevelData());
		}
		else
		{
			Application.LoadLevel("Game");
		}
	}

	public IEnumerator GetLevelData()
	{
		// && binds tighter than ||, so this reads: featured with no SavedLevels file, or not
		// featured with no TempLevels file. Featured levels are cached under SavedLevels and other
		// online levels under TempLevels.
		if (LevelEditorUI.currentLevel.featured && !File.Exists(Application.persistentDataPath + "/SavedLevels/" + LevelEditorUI.localLevelName) || !LevelEditorUI.currentLevel.featured && !File.Exists(Application.persistentDataPath + "/TempLevels/" + LevelEditorUI.localLevelName))
		{
			downloadingLevelData.SetActive(true);
			downloadingLevelDataText.text = "Downloading Level Data...";

			WWWForm form = new WWWForm(); // here you create a new form connection
			// The unique name is the key the server uses to look up the level body.
			form.AddField("unique", LevelEditorUI.localLevelName);
			WWW download = new WWW(Settings.host + "account/getlevel.pl", form);
			
			yield return download;
			
			if(!string.IsNullOrEmpty(download.error)) {
				downloadingLevelDataText.text = "Error downloading level data.";
				// Leaves the error visible for 1.5 seconds before hiding the overlay. The menu
				// stays where it is.
				yield return new WaitForSeconds(1.5f);
				downloadingLevelData.SetActive(false);
			}
			else {
				try
				{
					downloadingLevelData.SetActive(false);
					string byteString = download.text;
					byte[] levelBytes = Convert.FromBase64String(byteString);
					string levelText = Encoding.ASCII.GetString(levelBytes);
					string[] lines = levelText.Split(';');
					// The downloaded header supplies only the background id. The rest of the
					// header is rebuilt from the selected level, including a Version field, so
					// GrabOnline's version check can compare it later.
					LevelEditorUI.currentLevel.backgroundId = lines[0].Split(',')[5].Split(':')[1];
					lines[0] = "Title:" + LevelEditorUI.currentLevel.name + ",Description:" + LevelEditorUI.currentLevel.description + ",Playcount:" + LevelEditorUI.currentLevel.playCount + ",Playable:" + LevelEditorUI.currentLevel.playableCharacter + ",Creator:" + LevelEditorUI.currentLevel.creator + ",Background:" + LevelEditorUI.currentLevel.backgroundId + ",Version:" + LevelEditorUI.currentLevel.version;

					string allLines = string.Empty;
					int i = 0;
					// Joins the sections back with ';' between them and none after the last, which
					// gives the same result as string.Join.
					foreach(string s in lines)
					{
						allLines += s;
						if (i != lines.Length - 1)
						{
							allLines += ";";
						}
						i++;
					}

					byte[] DataBytes = Encoding.ASCII.GetBytes(allLines);
					byteString = Convert.ToBase64String(DataBytes);
					string path = string.Empty;
					string folder = string.Empty;
					if (LevelEditorUI.currentLevel.featured)
					{
						folder = Application.persistentDataPath + "/SavedLevels/";
						path = folder + LevelEditorUI.localLevelName;
					}
					else if (!LevelEditorUI.currentLevel.featured)
					{
						folder = Application.persistentDataPath + "/TempLevels/";
						path = folder + LevelEditorUI.localLevelName;
					}
					// localLevelName can come from the server, so a name that resolves outside the
					// target folder throws. The catch below then logs it and returns to the main
					// menu instead of writing the file.
					if (!IsInsideFolder(folder, path))
					{
						throw new IOException("Invalid level name: " + LevelEditorUI.localLevelName);
					}
					File.WriteAllText(path, byteString);
					Application.LoadLevel("Game");
				}
				catch (Exception ex)
				{
					Debug.Log(ex.Message);
					menuHandler.StartCoroutine(menuHandler.UpdateMenu("Main"));
				}
			}
		}
		else
		{
			// A copy is already cached, so the scene loads without downloading anything.
			yield return 0;
			Application.LoadLevel("Game");
		}
	}

	private static bool IsInsideFolder(string folder, string path)
	{
		// Normalizes the folder to end in exactly one separator, so a sibling folder like
		// "SavedLevels2" does not pass the prefix test. The length check rejects the folder
		// itself, and a name such as "../x" resolves outside the folder and fails.
		string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		string fullPath = Path.GetFullPath(path);
		return fullPath.Length > fullFolder.Length && fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
	}

	public void PressedPrev()
	{
		// These guards match the dimming rules in UpdateMeta, so a dimmed Prev or Next button does
		// nothing.
		if (featuredLevelManagerPage == 0)
			return;

		Settings.GetSeamless().ClickSound();
		featuredLevelManagerPage--;
		LoadLevels();
		UpdateMeta();
	}

	public void PressedNext()
	{
		if (loadedLevels.Count - featuredLevelManagerPage * 6 <= 6)
			return;
		
		Settings.GetSeamless().ClickSound();
		featuredLevelManagerPage++;
		LoadLevels();
		UpdateMeta();
	}

	public void PressedLevelPanel(int id)
	{
		Settings.GetSeamless().ClickSound();
		// The slot is kept when the page changes, so after paging the same slot position on the
		// new page is selected.
		selectedLevel = id;
		LoadLevels();
		UpdateMeta();
	}
}
