/*
 * A speed pad that slides through four sprites in a loop and pushes the player along its own
 * facing direction. The three trigger callbacks set playerIsIn and pass a target to UpdateBoost.
 * The target is the BikeGameplay.playerGameObject when it carries a BikeGameplay component, and
 * otherwise the collider's own object. UpdateBoost climbs to an object with a Rigidbody2D and
 * starts BoostPlayer. BoostPlayer holds the boosting flag for two seconds, so the repeated Stay
 * calls cannot stack impulses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boost : MonoBehaviour {

	public Sprite boost1;
	public Sprite boost2;
	public Sprite boost3;
	public Sprite boost4;

	public SpriteRenderer sRenderer;

	public float animateTime = 0.2f;
	public float boostForce = 1f;

	public bool playerIsIn;
	public bool boosting;

	public AudioSource boostSource;

	/// <summary>
	/// Enter, Stay and Exit all share this shape; Exit clears playerIsIn first, so the UpdateBoost
	/// call it makes starts nothing.
	/// </summary>
	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateBoost(BikeGameplay.playerGameObject);
			} else {
				UpdateBoost(other.gameObject);
			}
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;

			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateBoost(BikeGameplay.playerGameObject);
			} else {
				UpdateBoost(other.gameObject);
			}
		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = false;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateBoost(BikeGameplay.playerGameObject);
			} else {
				UpdateBoost(other.gameObject);
			}
		}
	}

	/// <summary>
	/// Starts a boost only while the player is inside and none is running. The target is the object
	/// itself if it has a Rigidbody2D, else its parent for "Bike_Sprite", else its grandparent for
	/// "BikeColliders".
	/// </summary>
	public void UpdateBoost(GameObject other) {
		if(playerIsIn) {
			if(!boosting && other.GetComponent<Rigidbody2D>()) {
				StartCoroutine(BoostPlayer(other));
			} else if(!boosting && other.name == "Bike_Sprite") {
				StartCoroutine(BoostPlayer(other.gameObject.transform.parent.gameObject));
			} else if(!boosting && other.name == "BikeColliders") {
				StartCoroutine(BoostPlayer(other.gameObject.transform.parent.parent.gameObject));
			}
		}
	}

	public IEnumerator BoostPlayer(GameObject other) {
		// The pad's local right axis, scaled by boostForce. At 0° rotation with boostForce 1 this
		// is (1,0,0); rotated 180° it is (-1,0,0).
		Vector3 forceToAdd = gameObject.transform.rotation * Vector3.right * boostForce;

		bool shouldBoost = false;
		// The player must already move the pad's way faster than 0.5: at 0° a velocity.x of 0.6
		// boosts, while 0.3 or -2 does nothing.
		if(forceToAdd.x > 0) {
			if(other.GetComponent<Rigidbody2D>().velocity.x > 0.5f) {
				shouldBoost = true;
			}
		}

		if(forceToAdd.x < 0) {
			if(other.GetComponent<Rigidbody2D>().velocity.x < -0.5f) {
				shouldBoost = true;
			}
		}

		if(shouldBoost) {
			boostSource.Play();
			// Set before the wait so that UpdateBoost refuses new boosts during the two-second
			// cooldown.
			boosting = true;
			if(other.GetComponent<Rigidbody2D>()) {
				other.GetComponent<Rigidbody2D>().AddForce(forceToAdd);
			}
			yield return new WaitForSeconds(2f);
			boosting = false;
		}
		yield return 0;
	}

	public void Start() {
		StartCoroutine(Animate());
	}

	/// <summary>
	/// Shows boost1 to boost4 for animateTime each and repeats forever; at 0.2 one cycle takes 0.8
	/// seconds.
	/// </summary>
	public IEnumerator Animate() {
		while(true) {
			int count = 0;
			while(count < 4) {
				if(count == 0) {
					sRenderer.sprite = boost1;
				}
				if(count == 1) {
					sRenderer.sprite = boost2;
				}
				if(count == 2) {
					sRenderer.sprite = boost3;
				}
				if(count == 3) {
					sRenderer.sprite = boost4;
				}	

				yield return new WaitForSeconds(animateTime);
				count++;
			}
		}
	}

}
