/*
 * A finish trigger that reports the win once when a player who is not resting touches it, playing
 * a sound and calling Gameplay.gameplay.Won.
 */
using UnityEngine;

public class FinishPad : MonoBehaviour {

	public AudioSource source;
	/// <summary>
	/// Latch so that repeated Enter and Stay callbacks fire the win sound and Won call only once.
	/// </summary>
	bool won;

	public void OnTriggerEnter2D(Collider2D other) {
		// Both Enter and Stay check this, so a player who arrives resting still wins once resting
		// clears while inside.
		if(other.gameObject.layer == LayerMask.NameToLayer("Player") && BikeGameplay.playerGameObject.GetComponent<BikeGameplay>() && !BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().resting) {
			Won();
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player") && BikeGameplay.playerGameObject.GetComponent<BikeGameplay>() && !BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().resting) {
			Won();
		}
	}

	void Won() {
		if(!won) {
			won = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				source.Play();
				Gameplay.gameplay.Won();
			}
		}
	}
}
