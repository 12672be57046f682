/*
 * Drives the bike rider each frame: it ties the ride animation and ride sound to horizontal speed,
 * scrolls a three-part looping background against the tracked object's movement, and counts head
 * impacts at bad angles. StartUp has to run first, because it sets the static playerGameObject and
 * xPosLast that BackgroundHandler reads. On the ninth counted impact, or after Head sets spiked,
 * the rider leaves the bike and RagdollAll turns the body pieces into hinged rigidbodies. The
 * resting and spiked flags, shared with Head, stop the ride animation and block further penalties
 * once either outcome has happened.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BikeGameplay : MonoBehaviour {

	/// <summary>
	/// Static so Head can reach it; it starts as this bike and is reassigned to playerGuy once the
	/// rider is ragdolled, so from then on the background follows the body.
	/// </summary>
	public static GameObject playerGameObject;
	public static GameObject playerHead;

	public Animation guyAnimation;

	public AnimationClip rideClip;
	public AnimationClip idleClip;

	public Rigidbody2D playerRigidbody;

	public float animationMultiplier = 5f;
	public float animSpeed;
	public float maxAnimSpeed;
	public float minAnimSpeed;

	public bool withinGround;
	public bool outOfBounds;

	public Image leftRotateImage;
	public Image rightRotateImage;
	public Image leftArrowImage;
	public Image rightArrowImage;
	public Color upColor;
	public Color downColor;

	public GameObject backgroundContainer;
	public GameObject cameraObject;

	private float xPosLast;
	public GameObject com;

	public GameObject headObj;

	private float backgroundSwitchPoint = 10.6f;
	public float backgroundScrollSpeed = 0.5f;

	public int headPenalties;
	/// <summary>
	/// CheckHeadTimer clears this for 0.65 seconds after each penalty, so one long contact cannot
	/// add a penalty every frame.
	/// </summary>
	private bool checkForHeadPenalities = true;
	private bool headIsGone;
	public bool resting;
	public bool spiked;

	/// <summary>
	/// Two open ranges of the head's local z rotation in degrees, 50 to 150 and 250 to 310, in
	/// which a touch counts as a penalty; for example z = 100 counts while z = 200 does not.
	/// </summary>
	public int headLower = 50;
	public int headHigher = 150;
	public int headUpLower = 250;
	public int headUpHigher = 310;

	public GameObject[] headBloodEmitter;
	public GameObject headBloodSpikeEmitter;
	public GameObject headBloodSpurt;
	public bool headTouching;

	public AudioSource rideSource;
	public AudioSource boneSource;
	public AudioSource bloodSource;
	public AudioSource painSource;

	public AudioClip[] painSounds;

	public float rideSoundMulti = 1f;

	// Bodypieces
	public GameObject playerGuy; // Main Guy


	public GameObject frontKnee;
	public GameObject frontKneeBlood;

	public GameObject frontLeg;
	public GameObject frontLegBlood;

	public GameObject backKnee;
	public GameObject backKneeBlood;

	public GameObject backLeg;
	public GameObject backLegBlood;

	public GameObject frontElbow;
	public GameObject frontElbowBlood;

	public GameObject frontArm;
	public GameObject frontArmBlood;

	public GameObject backElbow;
	public GameObject backElbowBlood;

	public GameObject backArm;
	public GameObject backArmBlood;

	public GameObject shirtPiece;

	public GameObject frontArmPiece;
	public GameObject frontElbowPiece;

	public GameObject backArmPiece;
	public GameObject backElbowPiece;

	public GameObject frontLegPiece;
	public GameObject frontKneePiece;

	public GameObject backLegPiece;
	public GameObject backKneePiece;

	public GameObject pants;

	public void StartUp(){
		playerGameObject = gameObject;
		playerHead = GameObject.Find ("Head");

		guyAnimation.clip = rideClip;

		xPosLast = gameObject.transform.position.x;

		// Only the x and y of the com marker's local position are copied into the 2D body, so
		// moving that child object in the scene shifts the bike's balance point.
		playerRigidbody.centerOfMass = new Vector2 (com.transform.localPosition.x, com.transform.localPosition.y);

		// Fix the sorting layer on head blood emitter
		SpriteRenderer sRenderer = headBloodEmitter [0].GetComponent<SpriteRenderer>();
		// Both head blood particle renderers take the sorting layer and order of the first
		// emitter's sprite, so the particles draw at that sprite's depth.
		headBloodEmitter [0].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = sRenderer.sortingLayerID;
		headBloodEmitter [0].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sRenderer.sortingOrder;

		headBloodEmitter [1].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = sRenderer.sortingLayerID;
		headBloodEmitter [1].GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = sRenderer.sortingOrder;
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so any index from 0 to
	/// painSounds.Length - 1 can be picked.
	/// </summary>
	public void PainSound(){
		painSource.clip = painSounds [Random.Range (0, painSounds.Length)];
		painSource.Play ();
	}

	// Main Update
	void Update() {

		// Animation Setup and Ride Audio Adjust - Anim speed is based on the speed you travel
		if (!resting && !spiked) {
			// Example: a velocity.x of 20 with the multiplier of 5 gives a speed of 4, which is
			// then clamped to the range from minAnimSpeed to maxAnimSpeed; rolling backwards gives
			// a negative speed unless the minimum forbids it.
			animSpeed = playerRigidbody.velocity.x / animationMultiplier;

			if (animSpeed > maxAnimSpeed)
				animSpeed = maxAnimSpeed;

			if (animSpeed < minAnimSpeed)
				animSpeed = minAnimSpeed;

			rideClip.wrapMode = WrapMode.Loop;
				
			// Adjust Ride Volume based on Anim Speed
			float rideVolume = animSpeed * rideSoundMulti;

			// Volume uses the magnitude, so an animSpeed of -2 with rideSoundMulti 1 still gives a
			// volume of 2.
			if (rideVolume < 0) {
				rideVolume = -rideVolume;
			}

			guyAnimation [rideClip.name].speed = animSpeed;
			guyAnimation.Play (rideClip.name);
			rideSource.volume = rideVolume;

		} else {
			// Once the rider is resting or spiked, the Animation component is stopped and
			// destroyed; a destroyed Unity object compares equal to null, so later frames skip
			// this block.
			if( guyAnimation != null){
				animSpeed = 0;

				rideClip.wrapMode = WrapMode.Once;
				guyAnimation.clip = null;
				guyAnimation.Stop();
				DestroyObject(guyAnimation);
				rideSource.volume = 0f;
			}

		}

		// Background Handler - Control Background and rotate it based on the position of the bike
		BackgroundHandler ();

		// Head Collide Detection for Penalties - Lots of Angle checking
		if (!headIsGone && checkForHeadPenalities && !spiked && headTouching) {

			// Reached only while the cooldown flag is set and headTouching, which the Head trigger
			// callbacks maintain, is true.
			if ((headObj.transform.localRotation.eulerAngles.z > headLower && headObj.transform.localRotation.eulerAngles.z < headHigher) || 
				(headObj.transform.localRotation.eulerAngles.z > headUpLower && headObj.transform.localRotation.eulerAngles.z < headUpHigher)) {

				++headPenalties;
				boneSource.Play();
				// Starts the cooldown, so the next penalty can come no sooner than 0.65 seconds
				// later.
				StartCoroutine(CheckHeadTimer());

			}

		}

		// Detect if player constantly hits the head but also play extra sounds
		if (!headIsGone && headPenalties > 8 && !spiked) {
			// Decapitation path, reached on the ninth penalty: the rider is unparented, its former
			// parent and all descendants move to the DontCollidePlayer layer, the camera follows
			// the shirt, and this object's hinge is disabled and destroyed while the head's parent
			// is moved beside the bike.
			bloodSource.Play ();
			Gameplay.current.PainSound ();

			GameObject parent = playerGuy.transform.parent.gameObject;
			playerGuy.transform.parent = null;

			ChangeLayer(parent, LayerMask.NameToLayer ("DontCollidePlayer"));

			Camera.main.GetComponent<SmoothFollow2D> ().target = shirtPiece.transform;

			playerGuy.GetComponent<PolygonCollider2D> ().enabled = false;

			GetComponent<HingeJoint2D> ().enabled = false;
			headObj.transform.parent.transform.parent = playerGameObject.transform.parent;
			headObj.GetComponent<Rigidbody2D> ().mass = 1f;
			headObj.GetComponent<Rigidbody2D> ().gravityScale = 1f;
			Destroy(gameObject.GetComponent<HingeJoint2D> ());
			headBloodEmitter [0].SetActive (true);
			headBloodEmitter [1].SetActive (true);

			// headIsGone keeps this branch and the penalty check from running again, and resting
			// stops the ride animation on the next frame.
			headIsGone = true;
			resting = true;

			// The bike body and both wheels drop to mass 0.25, and the tracked object becomes
			// playerGuy before RagdollAll, so background scrolling now follows the body.
			playerGameObject.GetComponent<Rigidbody2D>().mass = 0.25f;
			GameObject.Find ("BackWheel_Bike_Sprite").GetComponent<Rigidbody2D>().mass = 0.25f;
			GameObject.Find ("FrontWheel_Bike_Sprite").GetComponent<Rigidbody2D>().mass = 0.25f;

			playerGameObject = playerGuy;

			RagdollAll ();

			Gameplay.gameplay.StartCoroutine (Gameplay.gameplay.EndScreen ());

		}

		// Fire blood fountain from head when on ground
		if (resting && spiked && !headBloodSpikeEmitter.activeInHierarchy) {
			// Checking activeInHierarchy first means SetActive runs once and not every frame.
			headBloodSpikeEmitter.SetActive (true);
		}

		// Out of Bounds Control - what point the bike fully goes out of bounds
		if (!outOfBounds) {
			// Latched: once the bike's world y drops below -515, outOfBounds stays true even if
			// the bike comes back up.
			if (gameObject.transform.position.y < -515)
				outOfBounds = true;
		}
	}

	/// <summary>
	/// Recursively assigns the layer to g and every descendant; the LayerMask argument converts
	/// implicitly to the int layer index, which is why callers can pass a NameToLayer result.
	/// </summary>
	private void ChangeLayer(GameObject g, LayerMask mask){
		g.layer = mask;

		foreach (Transform trans in g.transform) {
			trans.gameObject.layer = mask;
			ChangeLayer (trans.gameObject, mask);
		}
	}

	/// <summary>
	/// Turns on the PolygonCollider2D of every descendant of g that has one, but not g's own
	/// collider.
	/// </summary>
	private void EnableCollider(GameObject g){
		foreach (Transform trans in g.transform) {
			if (trans.gameObject.GetComponent<PolygonCollider2D> ()) {
				trans.gameObject.GetComponent<PolygonCollider2D> ().enabled = true;
			}

			EnableCollider (trans.gameObject);
		}
	}

	// Wait between penalities without crashing
	private IEnumerator CheckHeadTimer(){
		checkForHeadPenalities = false;
		yield return new WaitForSeconds (0.65f);
		checkForHeadPenalities = true;
	}

	// Ragdoll Functions for the main piece of the Guy
	public void RagdollAll(){
		// Shirt

		RagdollPiece (shirtPiece, headObj, 0.516f, 0.564f, -0.319f, -0.239f);
		// The pants get no rigidbody of their own; parenting them to the shirt makes them move
		// with it while their collider is on.
		pants.transform.parent = shirtPiece.transform;
		pants.GetComponent<PolygonCollider2D>().enabled = true;

		// Each arm and leg hangs from the shirt, and each elbow or knee from its limb; parents are
		// set up before their children, so the connected body already has a Rigidbody2D when the
		// joint is made.
		RagdollPiece (frontArmPiece, shirtPiece, -0.0001f, 0.0372f, 0.2576f, 0.3093f);
		RagdollPiece (frontElbowPiece, frontArmPiece, 0f, 0f, 0.119f, -0.418f, -80.41f, 19.4f);

		RagdollPiece (backArmPiece, shirtPiece, 0f, 0f, 0.226f, 0.252f);
		RagdollPiece (backElbowPiece, backArmPiece, 0f, 0f, 0.12f, -0.418f, -74f, 29.8f);

		RagdollPiece (frontLegPiece, shirtPiece, -0.623f, 0.266f, -0.677f, -0.965f, -6.2f, 94.8f);
		RagdollPiece (frontKneePiece, frontLegPiece, 0.025f, -0.045f, 0.6616208f, -0.335f, 320f, 360f);

		RagdollPiece (backLegPiece, shirtPiece, -0.494f, 0.204f, -0.748f, -1.097f, -146.6f, 231f );
		RagdollPiece (backKneePiece, backLegPiece, 0.022f, -0.048f, 0.671f, -0.363f, 320f, 360 );

	}

	// Set up the rigidbody and joints to prepare for ragdoll
	public void RagdollPiece(GameObject piece, GameObject connect, float anchorLow, float anchorHigh, float connectedAnchorLow, float connectedAnchorHigh, float lowerClamp = 0, float higherClamp = 0){

		// A piece that already has a Rigidbody2D is skipped entirely, so a second call to
		// RagdollAll adds no duplicate bodies or joints.
		if (!piece.GetComponent<Rigidbody2D>()) {
			piece.AddComponent<Rigidbody2D> ().mass = 1f;

			// Unless spiked, the shirt gets a body but no hinge, so after decapitation the torso
			// falls free of the head; when spiked, it is pinned to the head.
			if (piece == shirtPiece && !spiked) {
				// This Ignores the shirt piece and doesn't attach it to the head
			} else {
				
				HingeJoint2D joint = piece.AddComponent<HingeJoint2D> ();
				joint.connectedBody = connect.GetComponent<Rigidbody2D> ();
				joint.anchor = new Vector2 (anchorLow, anchorHigh);
				joint.connectedAnchor = new Vector2 (connectedAnchorLow, connectedAnchorHigh);

				// Both clamps at zero, the default, leave the hinge unlimited; otherwise the
				// limits are in degrees, for example 320 to 360 for the front knee.
				if (lowerClamp != 0 || higherClamp != 0) {
					joint.useLimits = true;

					JointAngleLimits2D limits = new JointAngleLimits2D ();
					limits.min = lowerClamp;
					limits.max = higherClamp;

					joint.limits = limits;
				}
			}

			// The piece's children get their colliders enabled, so the new body collides with the
			// world.
			EnableCollider (piece);
		}
	}

	// Keep the background rotating.
	private void BackgroundHandler(){


		// Background parts shift opposite to the tracked object's x movement at
		// backgroundScrollSpeed; moving right by 2 at a speed of 0.5 moves every part 1 to the
		// left.
		if (playerGameObject.transform.localPosition.x > xPosLast) {

			float moveDif = playerGameObject.transform.localPosition.x - xPosLast;

			GameObject back1 = Gameplay.gameplay.backgroundParts [0];
			GameObject back2 = Gameplay.gameplay.backgroundParts [1];
			GameObject back3 = Gameplay.gameplay.backgroundParts [2]; 

			back1.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);
			back2.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);
			back3.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);

			// The parts sit 19.19 apart; when the middle part reaches 0, the former first part
			// jumps to 38.38 at the right end and the array is rotated to {back2, back3, back1},
			// keeping index order left to right.
			if (back2.transform.localPosition.x <= 0) {
				back2.transform.localPosition = new Vector3 (0, back2.transform.localPosition.y, back2.transform.localPosition.z);
				back1.transform.localPosition = new Vector3 (38.38f, back1.transform.localPosition.y, back1.transform.localPosition.z);
				back3.transform.localPosition = new Vector3 (19.19f, back3.transform.localPosition.y, back3.transform.localPosition.z);

				Gameplay.gameplay.backgroundParts = new GameObject[3]{ back2, back3, back1 };
			}



		} else if (playerGameObject.transform.localPosition.x < xPosLast) {


			// moveDif is negative here, so subtracting it moves the parts to the right.
			float moveDif = playerGameObject.transform.localPosition.x - xPosLast;

			GameObject back1 = Gameplay.gameplay.backgroundParts [0];
			GameObject back2 = Gameplay.gameplay.backgroundParts [1];
			GameObject back3 = Gameplay.gameplay.backgroundParts [2];

			back1.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);
			back2.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);
			back3.transform.localPosition -= new Vector3 (moveDif * backgroundScrollSpeed, 0, 0);

			// Mirror case: when the first part reaches 19.19, the former last part wraps to 0 on
			// the left and the array becomes {back3, back1, back2}.
			if (back1.transform.localPosition.x >= 19.19f) {
				back1.transform.localPosition = new Vector3 (19.19f, back1.transform.localPosition.y, back1.transform.localPosition.z);
				back2.transform.localPosition = new Vector3 (38.38f, back2.transform.localPosition.y, back2.transform.localPosition.z);
				back3.transform.localPosition = new Vector3 (0, back3.transform.localPosition.y, back3.transform.localPosition.z);

				Gameplay.gameplay.backgroundParts = new GameObject[3]{ back3, back1, back2 };
			}

		}

		// Stored every frame, so the next difference is measured from this frame's position.
		xPosLast = playerGameObject.transform.localPosition.x;
	}


}
