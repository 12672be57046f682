/*
 * Stationary launcher that aims a pivot at the player's head and spawns arrows while a player who
 * is not resting is inside its trigger. Trigger enter and stay events set playerIsIn and call
 * UpdateGun, which rotates the pivot and starts a Fire coroutine. Fire spawns at most one arrow
 * per waitTime, gated by justFired.
 */
using UnityEngine;
using System.Collections;

public class ArrowGun : MonoBehaviour {

    public float fireForceLow = 20f;
    public float fireForceHigh = 20f;
    public GameObject pivot;
    public GameObject arrow;
    public GameObject firePoint;
    public AudioSource source;
    public AudioClip shoot;
    public float waitTime = 2f;

    private bool justFired;
    public bool playerIsIn;
    //wait initially so you see them all line up wait time/5
    private bool initialWait=true;

    public void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            if (BikeGameplay.playerGameObject.GetComponent<BikeGameplay>() && !BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().resting) {
                playerIsIn = true;
                UpdateGun();
            }
        }
    }

    public void OnTriggerStay2D(Collider2D other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            // Stay runs every physics step, so UpdateGun starts a new Fire coroutine each time;
            // justFired limits this to one arrow per wait.
            if (BikeGameplay.playerGameObject.GetComponent<BikeGameplay>() && !BikeGameplay.playerGameObject.GetComponent<BikeGameplay>().resting) {
                playerIsIn = true;
                UpdateGun();
            }
        }
    }

    public void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player")) {
            // UpdateGun does nothing when playerIsIn is false, so leaving only stops further
            // aiming and shots.
            playerIsIn = false;
            UpdateGun();
        }
    }

    public void Start() {
        //start firing
        StartCoroutine(Fire());
    }

    //update the angle its pointing in
    public void UpdateGun() {
        if (playerIsIn) {
            Vector3 vectorToTarget = BikeGameplay.playerHead.transform.position - pivot.transform.position;
            vectorToTarget.Normalize();
            float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
            // Subtracting 90 points the pivot's up axis at the head: a head straight above gives
            // atan2 of 90, so rotation 0 and up stays up.
            pivot.transform.rotation = Quaternion.Euler(0, 0, angle - 90f);
            StartCoroutine(Fire());
        }
    }

    //fires and waits before you can again
    public IEnumerator Fire() {
        // With the default waitTime of 2, this first wait lasts 0.4 seconds and fires nothing;
        // Fire calls made during it also only wait.
        if (initialWait) {
            yield return new WaitForSeconds(waitTime / 5f);
            initialWait = false;
        }
        else {
            if (!justFired) {
                justFired = true;
                GameObject arrowObj = (GameObject)Instantiate(arrow);
                arrowObj.transform.position = firePoint.transform.position;
                arrowObj.GetComponent<Rigidbody2D>().AddForce(pivot.transform.rotation * Vector3.up * Random.Range(fireForceLow, fireForceHigh));
                source.Play();
                yield return new WaitForSeconds(waitTime);
                justFired = false;
            }
        }
    }
}
