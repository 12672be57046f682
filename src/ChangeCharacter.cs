/*
 * Shows one character at a time, chosen by the stored character id, lets the next and previous
 * buttons cycle through them with wrap-around, then loads the Game scene.
 */
using UnityEngine;

public class ChangeCharacter : MonoBehaviour
{
    public GameObject[] characters;
    // Use this for initialization
    void Start()
    {
        DisplayCharacter();
    }

    void DisplayCharacter()
    {
        foreach (GameObject item in characters)
        {
            item.SetActive(false);
        }
        
        // Settings.characterId must be a valid index into characters, or this throws.
        characters[Settings.characterId].SetActive(true);
    }

    public void PressedNext()
    {
        Settings.characterId++;
        if (Settings.characterId < 0)
        {
            Settings.characterId = characters.Length-1;
        }
        // With 3 characters, id 2 plus one becomes 3 and wraps to 0.
        if (Settings.characterId > characters.Length-1)
        {
            Settings.characterId = 0;
        }
        DisplayCharacter();
    }
    public void PressedPrevious()
    {
        Settings.characterId--;
        if (Settings.characterId < 0)
        {
            Settings.characterId = characters.Length-1;
        }
        if (Settings.characterId > characters.Length-1)
        {
            Settings.characterId = 0;
        }
        DisplayCharacter();
    }

    public void PressedCheck()
    {
        Application.LoadLevel("Game");
    }
}
