/*
 * A spring platform that launches the player along the platform's local up axis after a short
 * warning flicker. The trigger callbacks keep playerIsOn current and call UpdatePlatform.
 * UpdatePlatform resolves the target to an object with a Rigidbody2D and starts Detonate, but only
 * while neither flickering nor springing is set. Detonate runs in three steps: flicker, spring
 * tween, then impulse. It checks playerIsOn between steps and clears both flags when it gives up.
 * HOTween moves springPart's local position up and back to show the spring.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class BoostPlatform : MonoBehaviour {

	public float jumpForce = 10f;

	public bool playerIsOn;
	public bool flickering;

	public Sprite baseSprite;
	public Sprite baseSpriteActive;

	public bool springing;
	public GameObject springPart;

	public SpriteRenderer baseSpriteRenderer;
	public AudioSource source;

	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsOn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdatePlatform(BikeGameplay.playerGameObject);
			} else {
				UpdatePlatform(other.gameObject);
			}
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsOn = true;

			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdatePlatform(BikeGameplay.playerGameObject);
			} else {
				UpdatePlatform(other.gameObject);
			}

		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsOn = false;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdatePlatform(BikeGameplay.playerGameObject);
			} else {
				UpdatePlatform(other.gameObject);
			}
		}
	}

	/// <summary>
	/// When the player is off, this resets the base sprite, which undoes any flicker frame left
	/// behind by an aborted Detonate.
	/// </summary>
	public void UpdatePlatform(GameObject other) {
		if(playerIsOn) {
			// Both flags together block a second Detonate from the flicker phase through the end
			// of the spring's return.
			if(!flickering && !springing) {
				if(other.GetComponent<Rigidbody2D>()) {
					StartCoroutine(Detonate(other));
				} else if(other.name == "Bike_Sprite") {
					StartCoroutine(Detonate(other.gameObject.transform.parent.gameObject));
				} else if(other.name == "BikeColliders") {
					StartCoroutine(Detonate(other.gameObject.transform.parent.parent.gameObject));
				}

				
			}
		} else {
			baseSpriteRenderer.sprite = baseSprite;
		}
	}

	public IEnumerator Detonate(GameObject other) {
		flickering = true;
		bool flickerOn = false;
		// Seven toggles, 0.05 s apart, take 0.35 s. They alternate active, base, active, ending on
		// the active sprite at i = 6. Leaving the trigger at any step stops the launch.
		for(int i = 0; i < 7; i++) {
			if(!playerIsOn) {
				flickering = false;
				springing = false;
				yield break;
			}
			flickerOn = !flickerOn;
			if(flickerOn) {
				baseSpriteRenderer.sprite = baseSpriteActive;
			} else {
				baseSpriteRenderer.sprite = baseSprite;
			}

			yield return new WaitForSeconds(0.05f);
		}
		flickering = false;

		springing = true;
		// The spring part rises to local y 0.31 over 0.15 s. It returns to zero over 1 s after the
		// launch.
		TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0f, 0.31f, 0f));
		if(!playerIsOn) {
			flickering = false;
			springing = false;
			yield break;
		}
		HOTween.To(springPart.transform, 0.15f, parms);

		if(!playerIsOn) {
			flickering = false;
			springing = false;
			parms = new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f));
			HOTween.To(springPart.transform, 1f, parms);
			yield break;
		}
		source.Play();

		// The impulse is the platform's local up times jumpForce; an unrotated platform with
		// jumpForce 10 adds (0,10).
		other.GetComponent<Rigidbody2D>().AddForce(gameObject.transform.rotation * Vector3.up * jumpForce);
		yield return new WaitForSeconds(1f);

		parms = new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f));
		HOTween.To(springPart.transform, 1f, parms);

		// Cleared only after the one-second wait, so the platform cannot refire while the spring
		// is still up.
		springing = false;


	}
}
