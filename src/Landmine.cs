/*
 * A proximity mine that blinks, beeps when the player enters, then explodes. It hurts and flings
 * the player only if they are still close at the moment of the blast. The trigger callbacks
 * resolve the player object the same way the other hazards do and start ExplodePlayer. The
 * exploded flag makes the coroutine run at most once. After the blast the mine shows smoke, hides
 * its sprite, and removes itself and the blood effect a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Landmine : MonoBehaviour {

	public Sprite landmine1;
	public Sprite landmine2;

	public SpriteRenderer sRenderer;

	public bool playerIsIn;
	public bool exploded;

	public ParticleSystem smokeParticles;

	public AudioSource source;
	public AudioClip beep;
	public AudioClip explode;

	public GameObject blood;

	public float animateTime = 0.2f;
	public float explodeForce = 1f;

	//Detection Zone
	float xDistance = 6f;
	float yDistance = 3f;


	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateExplode(BikeGameplay.playerGameObject);
			} else {
				UpdateExplode(other.gameObject);
			}
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateExplode(BikeGameplay.playerGameObject);
			} else {
				UpdateExplode(other.gameObject);
			}
		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = false;
			if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()) {
				UpdateExplode(BikeGameplay.playerGameObject);
			} else {
				UpdateExplode(other.gameObject);
			}
		}
	}

	public void UpdateExplode(GameObject other) {
		if(playerIsIn) {
			if(!exploded && other.GetComponent<Rigidbody2D>()) {
				StartCoroutine(ExplodePlayer(other));
			} else if(!exploded && other.name == "Bike_Sprite") {
				StartCoroutine(ExplodePlayer(other.gameObject.transform.parent.gameObject));
			} else if(!exploded && other.name == "BikeColliders") {
				StartCoroutine(ExplodePlayer(other.gameObject.transform.parent.parent.gameObject));
			}
		}
	}

	public IEnumerator ExplodePlayer(GameObject obj) {
		// Set before any wait so that Stay callbacks during the beep do not start a second
		// explosion.
		exploded = true;
		source.clip = beep;
		source.Play();
		// The 0.56 s beep gives the player time to get clear; the blast box is checked only after
		// it.
		yield return new WaitForSeconds(0.56f);
		source.clip = explode;
		source.Play();

		// Strict bounds: with the mine at (10,0), a player at (15.9, 2.9) is hit, while one at
		// (16,0) escapes.
		if(obj.transform.position.x > this.gameObject.transform.position.x - xDistance) {
			if(obj.transform.position.x < this.gameObject.transform.position.x + xDistance) {
				if(obj.transform.position.y > this.gameObject.transform.position.y - yDistance) {
					if(obj.transform.position.y < this.gameObject.transform.position.y + yDistance) {

						Gameplay.current.PainSound();
						// The impulse follows the player's own up axis, not the mine's, so a
						// tilted bike is thrown along its tilt.
						obj.GetComponent<Rigidbody2D>().AddForce(obj.transform.rotation * Vector3.up * explodeForce);
						// Random.Range(0,10) yields 0 to 9, so each limb check (> 2) passes 7
						// times in 10 and the head check (> 8) once in 10.
						int randomLLeg = Random.Range(0, 10);
						int randomLArm = Random.Range(0, 10);
						int randomRLeg = Random.Range(0, 10);
						int randomRArm = Random.Range(0, 10);
						int randomHead = Random.Range(0, 10);

						VehicleSimpleControl vC = obj.GetComponent<VehicleSimpleControl>();
						if(vC != null) {
							if(randomLLeg > 2) {
								// Random.Range(1,3) adds 1 or 2 pain, and CheckLimbPain runs after
								// each limb that was hit.
								vC.leftLegPain += Random.Range(1, 3);
								vC.CheckLimbPain();
							}
							if(randomLArm > 2) {
								vC.rightArmPain += Random.Range(1, 3);
								vC.CheckLimbPain();
							}
							if(randomRLeg > 2) {
								vC.rightLegPain += Random.Range(1, 3);
								vC.CheckLimbPain();
							}
							if(randomRArm > 2) {
								vC.leftArmPain += Random.Range(1, 3);
								vC.CheckLimbPain();
							}
							if(randomHead > 8) {
								vC.gameplay.headPenalties += 1;
							}
						}
						if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>() || obj.tag == "PlayerBody") {
							// The blood keeps its own height but takes the player's x, then rides
							// along as a child of the player.
							blood.transform.position = new Vector3(obj.transform.position.x, blood.transform.position.y, blood.transform.position.z);
							blood.transform.parent = obj.transform;
							blood.SetActive(true);
						}
					}					
				}
			}
		}

		// Emission was switched off in Start; turning it on here makes the smoke appear only at
		// the blast.
		smokeParticles.enableEmission = true;
		smokeParticles.Play();
		this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
		yield return new WaitForSeconds(1f);

		// Blood is destroyed even when it was never shown; then the mine's parent object goes too.
		DestroyImmediate(blood);
		DestroyImmediate(this.gameObject.transform.parent.gameObject);
	}

	public void Start() {
		smokeParticles.enableEmission = false;
		StartCoroutine(Animate());
	}

	public IEnumerator Animate() {
		while(true) {
			int count = 0;
			while(count < 2) {
				if(count == 0) {
					sRenderer.sprite = landmine1;
				}
				if(count == 1) {
					sRenderer.sprite = landmine2;
				}			

				yield return new WaitForSeconds(animateTime);
				count++;
			}
		}
	}
}
