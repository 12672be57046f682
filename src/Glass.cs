/*
 * A breakable pane that shatters when the player moves through it fast enough on either axis. Its
 * shards get detached and thrown, and then the pane's parent object is removed.
 */
using UnityEngine;

public class Glass : MonoBehaviour {

	bool playerIsIn;

	public GameObject[] shards;

	bool smashed;

	public float glassSmash;
	public float glassSmashMin;
	public float glassSmashMax;

	public AudioSource source;

	public void OnTriggerEnter2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			UpdateGlass();
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = true;
			UpdateGlass();
		}
	}

	public void OnTriggerExit2D(Collider2D other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("Player")) {
			playerIsIn = false;
			UpdateGlass();
		}
	}

	void UpdateGlass() {
		if(playerIsIn && BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>()) {
			// Any velocity component beyond ±glassSmash breaks the pane; with glassSmash 5, a
			// velocity of (-6,0) or (0,5.5) qualifies, while (4,4) does not.
			if(BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>().velocity.x > glassSmash
			|| BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>().velocity.x < -glassSmash
			|| BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>().velocity.y > glassSmash
			|| BikeGameplay.playerGameObject.GetComponent<Rigidbody2D>().velocity.y < -glassSmash) {
				if(!smashed) {
					Break();
				}
			}
		}
	}

	void Break() {
		smashed = true;
		source.Play();
		foreach(GameObject s in shards) {
			// Unparenting first keeps the shards alive when CleanUp destroys the parent.
			s.transform.parent = null;
			Rigidbody2D r = s.AddComponent<Rigidbody2D>();
			// Each shard gets a random push: x in [glassSmashMin, glassSmashMax] and y in a third
			// of that range, so min 30 and max 90 give y between 10 and 30.
			r.AddForce(new Vector2(Random.Range(glassSmashMin, glassSmashMax), Random.Range(glassSmashMin/3f, glassSmashMax/3f)));
		}
		CleanUp();
	}

	void CleanUp() {
		for(int i = 0; i < shards.Length; i++) {
			// Shards vanish 4 s later; the pane's parent is destroyed at the end of this frame.
			Destroy(shards[i], 4f);
		}
		Destroy(this.gameObject.transform.parent.gameObject);
	}
}
