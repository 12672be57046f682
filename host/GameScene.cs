// Builds the scene's objects in code (placeholder until its builder is written).
using UnityEngine;

public static class GameScene {
	public static void Build() {
		Debug.Log("scene " + Engine.SceneName + " is not built yet");
	}
}
