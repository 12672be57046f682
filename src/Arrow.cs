/*
 * Arrow projectile that, on spawn, turns toward the player's head with a random offset and
 * destroys itself after three seconds unless it has stuck by then. Touching a collider on the
 * ProjectileStick layer sets stuck, freezes its Rigidbody2D and shows blood. A head hit also adds
 * damage to headPenalties, and the arrow is parented to the struck part so it moves with the
 * player.
 */
using UnityEngine;
using System.Collections;

public class Arrow : MonoBehaviour {

    /// <summary>
    /// Set once on the first qualifying contact; it blocks both trigger handlers and stops
    /// Disappear from destroying the arrow.
    /// </summary>
    private bool stuck;
    public int damage = 2;
    public GameObject blood;
    //sounds for hitting head and chest
    public AudioClip[] hitSounds;
    public AudioSource source;

    public void Start(){
        if (!Settings.blood) {
            // Only the renderer is turned off, so the blood object still activates on a hit but
            // draws nothing.
            blood.GetComponent<ParticleSystemRenderer>().enabled = false;
        }
        source.clip = hitSounds[Random.Range(0, hitSounds.Length)];
        //points it at the player
        Vector3 vectorToTarget = BikeGameplay.playerHead.transform.position - transform.position;
        vectorToTarget.Normalize();
        float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
        // The int overload of Random.Range excludes its maximum, so the offset is 200 to 239
        // degrees; a head straight to the right (angle 0) gives a z rotation between 200 and 239.
        transform.rotation = Quaternion.Euler(0, 0, angle + Random.Range(200, 240));
        //disappears after 3 seconds if not stuck
        StartCoroutine(Disappear());
    }

    public IEnumerator Disappear() {
        yield return new WaitForSeconds(3f);
        if (!stuck) {
            Object.Destroy(this.gameObject);
        }
    }

    //if it hits the layer then make it stick to the part
    public void OnTriggerEnter2D(Collider2D other){
        if (stuck) {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("ProjectileStick")) {
            source.Play();
            Gameplay.current.PainSound();
            stuck = true;
            this.gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
            blood.SetActive(true);
            // Head hits add damage (2 by default) and attach to the head's parent; any other part
            // attaches to the shirt piece.
            if (other.gameObject.name == "Head") {
                if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()){
                    BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().headPenalties+=damage;
                }
                this.gameObject.transform.parent = other.gameObject.transform.parent;
            }
            else {
                this.gameObject.transform.parent = Gameplay.current.shirtPiece.transform;
            }
        }
    }
    
    //if you try to go through it while its hitting, let the same thing happen
    public void OnTriggerStay2D(Collider2D other) {
        if (stuck) {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("ProjectileStick")) {
            stuck = true;
            this.gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
            blood.SetActive(true);
            if (other.gameObject.name == "Head") {
                if(BikeGameplay.playerGameObject.GetComponent<BikeGameplay>()){
                    BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().headPenalties+=damage;
                }
                this.gameObject.transform.parent = other.gameObject.transform.parent;
            }
            else {
                this.gameObject.transform.parent = Gameplay.current.shirtPiece.transform;
            }
        }
    }
}
