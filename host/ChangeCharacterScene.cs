// Builds the "ChangeCharacter" scene: the camera and ChangeCharacter with the three riders on show
// (bike, scooter, wheelchair, in Settings.characterId order), each named by a Text.
using UnityEngine;
using UnityEngine.UI;

public static class ChangeCharacterScene {
	public static void Build() {
		GameObject cam = Make.Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		ChangeCharacter c = Make.Add<ChangeCharacter>("ChangeCharacter");
		string[] riders = { "Bike", "Scooter", "Wheelchair" };
		c.characters = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			c.characters[i] = Make.Obj(riders[i], c.gameObject, typeof(SpriteRenderer));
			Make.Add<Text>("Rider", c.characters[i]).text = riders[i];
		}
	}
}
