// The registry of scene builders that Application.LoadLevel switches between.
using UnityEngine;

public static class Scenes {
	public static void Register() {
		Engine.RegisterScene("Main Menu", MenuScene.Build);
		Engine.RegisterScene("ChangeCharacter", ChangeCharacterScene.Build);
		Engine.RegisterScene("Level Editor", EditorScene.Build);
		Engine.RegisterScene("Game", GameScene.Build);
	}
}
