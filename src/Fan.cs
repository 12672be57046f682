/*
 * A fan that pushes the player along its own local up axis on every trigger callback while the
 * player is inside, and loops a ping-pong sprite animation. Target resolution matches the other
 * hazards. The object is used directly if it has a Rigidbody2D, otherwise the code climbs from
 * "Bike_Sprite" or "BikeColliders" to the parent that holds one. Unlike a one-shot pad, it has no
 * cooldown, so the force keeps adding up for as long as the player stays in the stream.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fan : MonoBehaviour {

	public Sprite fan1;
	public Sprite fan2;
	public Sprite fan3;
	public Sprite fan4;

	public SpriteRenderer sRenderer;

	public float animateTime = 0.2f;
	public float fanForce = 1f;

	public bool playerIsIn;
	public bool boosting;

	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateFan(BikeGameplay.playerGameObject);
			} else {
				UpdateFan(other.gameObject);
			}
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateFan(BikeGameplay.playerGameObject);
			} else {
				UpdateFan(other.gameObject);
			}
		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = false;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateFan(BikeGameplay.playerGameObject);
			} else {
				UpdateFan(other.gameObject);
			}
		}
	}

	/// <summary>
	/// Called from each Enter and Stay, so force is applied once per physics step for as long as
	/// the player stays in the trigger.
	/// </summary>
	public void UpdateFan(GameObject other) {
		if(playerIsIn) {
			if(!boosting && other.GetComponent<Rigidbody2D>()) {
				BoostPlayer(other);
			} else if(!boosting && other.name == "Bike_Sprite") {
				BoostPlayer(other.gameObject.transform.parent.gameObject);
			} else if(!boosting && other.name == "BikeColliders") {
				BoostPlayer(other.gameObject.transform.parent.parent.gameObject);
			}
		}
	}

	public void BoostPlayer(GameObject other) {
		boosting = true;
		// The push is the fan's local up times fanForce; for a fan rotated 90°, up becomes (-1,0),
		// so it blows left.
		other.GetComponent<Rigidbody2D>().AddForce(gameObject.transform.rotation * Vector3.up * fanForce);
		boosting = false;
	}

	public void Start() {
		StartCoroutine(Animate());
	}

	public IEnumerator Animate() {
		while(true) {
			int count = 0;
			// Six frames play 1, 2, 3, 4, 3, 2, so the blades sweep forward and back without a
			// jump. At an animateTime of 0.2 one cycle takes 1.2 s.
			while(count < 6) {
				if(count == 0) {
					sRenderer.sprite = fan1;
				}
				if(count == 1) {
					sRenderer.sprite = fan2;
				}
				if(count == 2) {
					sRenderer.sprite = fan3;
				}
				if(count == 3) {
					sRenderer.sprite = fan4;
				}
				if(count == 4) {
					sRenderer.sprite = fan3;
				}
				if(count == 5) {
					sRenderer.sprite = fan2;
				}			

				yield return new WaitForSeconds(animateTime);
				count++;
			}
		}
	}
	
}
