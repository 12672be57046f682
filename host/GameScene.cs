// Builds the "Game" scene: the main camera with SmoothFollow2D, a background camera with
// CameraControl holding the three background panels, the Gameplay UI, the object prefabs LoadMap
// creates and the three riders (bike, scooter, wheelchair), inactive until SmoothFollow2D.Start
// picks one.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build makes two cameras, the Gameplay canvas and three riders, then hands the riders to
/// SmoothFollow2D. Hazard is called separately on each hazard prefab.
/// </summary>
public static class GameScene {
	/// <summary>
	/// Looked up on each use; Part puts every rider piece on this layer.
	/// </summary>
	static int Player => LayerMask.NameToLayer("Player");

	public static void Build() {
		GameObject cam = Make.Obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(SmoothFollow2D));
		cam.tag = "MainCamera";
		// Both cameras use size 8 at (0, 0, -10), and CameraControl on the background camera
		// follows the main one with damp time 0.1.
		cam.GetComponent<Camera>().orthographicSize = 8;
		cam.transform.position = new Vector3(0, 0, -10);

		GameObject back = Make.Obj("Background Camera", null, typeof(Camera), typeof(CameraControl));
		back.GetComponent<Camera>().orthographicSize = 8;
		back.transform.position = new Vector3(0, 0, -10);
		back.GetComponent<CameraControl>().target = cam.transform;
		back.GetComponent<CameraControl>().dampTime = 0.1f;

		GameObject ui = Make.Obj("Canvas");
		Gameplay g = ui.AddComponent<Gameplay>();
		g.backgroundParts = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			g.backgroundParts[i] = Make.Obj("Background " + i, back, typeof(SpriteRenderer));
			// The panels are spaced 19.19 apart along x, at 0, 19.19 and 38.38, at local z 20.
			g.backgroundParts[i].transform.localPosition = new Vector3(19.19f * i, 0, 20);
		}
		g.timerBox = Make.Obj("TimerBox", ui);
		g.time = Make.Add<Text>("Time", g.timerBox);
		g.pauseButton = Make.Obj("PauseButton", ui, typeof(Image));
		g.backToEditor = Make.Add<Image>("BackToEditor", ui);
		g.leftRotateImage = Make.Add<Image>("LeftRotate", ui);
		g.rightRotateImage = Make.Add<Image>("RightRotate", ui);
		g.leftArrowImage = Make.Add<Image>("LeftArrow", ui);
		g.rightArrowImage = Make.Add<Image>("RightArrow", ui);
		g.upColor = Color.white;
		g.downColor = new Color(0.5f, 0.5f, 0.5f, 1);
		// A Box starts hidden and carries a Heading Text showing its own name.
		g.pauseBox = Box("PauseBox", ui);
		g.rateImage = Make.Add<Image>("Rate", g.pauseBox);
		g.changeCharImage = Make.Add<Image>("ChangeCharacter", g.pauseBox);
		g.congratsContainer = Box("Congrats", ui);
		g.gameTime = Make.Add<Text>("GameTime", g.congratsContainer);
		g.rateImageFeatured = Make.Add<Image>("RateFeatured", g.congratsContainer);
		g.upgrade = Box("Upgrade", ui);
		g.offlineVideoAd = Box("OfflineVideoAd", ui);
		g.offlineVideoAdTimer = Make.Add<Text>("OfflineVideoTimer", g.offlineVideoAd);
		g.rateMenu = Box("RateMenu", ui);
		// The login, register and submit boxes sit inside RateMenu, so they show only while it is
		// active.
		g.mustLoginMenu = Box("MustLoginMenu", g.rateMenu);
		g.loginMenu = Box("LoginMenu", g.rateMenu);
		g.loginUsernameField = Make.Add<InputField>("LoginUsername", g.loginMenu);
		g.loginPasswordField = Make.Add<InputField>("LoginPassword", g.loginMenu);
		g.registerMenu = Box("RegisterMenu", g.rateMenu);
		g.registerUsernameField = Make.Add<InputField>("RegisterUsername", g.registerMenu);
		g.registerPasswordField = Make.Add<InputField>("RegisterPassword", g.registerMenu);
		g.submitMenu = Box("SubmitMenu", g.rateMenu);
		g.submitUsername = Make.Add<Text>("SubmitUsername", g.submitMenu);
		g.ratingField = Make.Add<InputField>("RatingField", g.submitMenu);
		g.submitDisplay = Box("SubmitDisplay", g.rateMenu);
		g.submitDisplayText = Make.Add<Text>("SubmitDisplayText", g.submitDisplay);
		g.objPrefabs = Prefabs.Objects();
		g.textPrefab = Prefabs.Text();

		// Every Blood call adds its renderer here. Each rider adds 12 (eight limb, two head, spike
		// and spurt), so g.blood ends with 36.
		List<ParticleSystemRenderer> blood = new List<ParticleSystemRenderer>();
		SmoothFollow2D follow = cam.GetComponent<SmoothFollow2D>();
		follow.gameplayScript = g;
		follow.bikeGameplay = Rider("Bike", blood);
		follow.bikeTarget = follow.bikeGameplay.transform;
		follow.scooterGameplay = Rider("Scooter", blood);
		follow.scooterTarget = follow.scooterGameplay.transform;
		follow.wheelchairGameplay = Rider("Wheelchair", blood);
		follow.wheelchairTarget = follow.wheelchairGameplay.transform;
		// Set only after all three riders are built, so it holds all of their blood.
		g.blood = blood.ToArray();
		// Fill runs last, so it gives placeholders only to fields still null and keeps those set
		// above.
		Make.Fill(g);
	}

	static GameObject Box(string name, GameObject parent) {
		GameObject go = Make.Obj(name, parent);
		Make.Add<Text>("Heading", go).text = name;
		go.SetActive(false);
		return go;
	}

	static GameObject Blood(string name, GameObject parent, List<ParticleSystemRenderer> blood) {
		GameObject go = Make.Obj(name, parent, typeof(SpriteRenderer), typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		// The renderer is listed before the object is made inactive.
		blood.Add(go.GetComponent<ParticleSystemRenderer>());
		go.SetActive(false);
		return go;
	}

	static GameObject Part(string name, GameObject parent, float x, float y, params System.Type[] components) {
		GameObject go = Make.Obj(name, parent, components);
		go.transform.localPosition = new Vector3(x, y, 0);
		// Callers change the layer afterwards where a piece needs another one, as the head does.
		go.layer = Player;
		return go;
	}

	// A rider: the body with the drive, the bike collider, wheels, the ground trigger, the guy's
	// pieces with their limb blood, and the head on its holder.
	static BikeGameplay Rider(string name, List<ParticleSystemRenderer> blood) {
		// The root sits at the world origin with no parent; its HingeJoint2D is joined to the
		// head's body further down.
		GameObject root = Part(name, null, 0, 0, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(Animation), typeof(BikeGameplay), typeof(VehicleSimpleControl));
		BikeGameplay b = root.GetComponent<BikeGameplay>();
		root.GetComponent<VehicleSimpleControl>().gameplay = b;
		b.playerRigidbody = root.GetComponent<Rigidbody2D>();
		b.guyAnimation = root.GetComponent<Animation>();
		b.rideClip = new AnimationClip { name = "Ride" };
		b.idleClip = new AnimationClip { name = "Idle" };
		b.maxAnimSpeed = 2;
		b.minAnimSpeed = -2;
		b.painSounds = new[] { new AudioClip() };
		// com is an empty point 0.2 below the root.
		b.com = Part("COM", root, 0, -0.2f);
		Part("BikeColliders", root, 0, 0, typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.8f);
		foreach (string wheel in new[] { "BackWheel_Bike_Sprite", "FrontWheel_Bike_Sprite" }) {
			// The first letter picks the side: BackWheel at x -0.9, FrontWheel at x 0.9, both 0.5
			// below the root.
			GameObject w = Part(wheel, root, wheel[0] == 'B' ? -0.9f : 0.9f, -0.5f, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(AudioSource), typeof(WheelSound));
			w.GetComponent<CircleCollider2D>().radius = 0.4f;
			// bonk is set to the wheel's own AudioSource.
			w.GetComponent<WheelSound>().bonk = w.GetComponent<AudioSource>();
		}
		// A trigger 3 by 1.6, placed 0.2 below the root, whose WithinGround refers back to this
		// rider's BikeGameplay.
		GameObject ground = Part("WithinGround", root, 0, -0.2f, typeof(BoxCollider2D), typeof(WithinGround));
		ground.GetComponent<BoxCollider2D>().isTrigger = true;
		ground.GetComponent<BoxCollider2D>().size = new Vector2(3, 1.6f);
		ground.GetComponent<WithinGround>().gameplay = b;

		// The guy's pieces form a hierarchy: elbows under arms and knees under legs, each offset
		// from its parent.
		b.playerGuy = Part("Guy", root, 0, 0.8f, typeof(PolygonCollider2D));
		b.shirtPiece = Part("Shirt", b.playerGuy, 0, 0);
		b.pants = Part("Pants", b.playerGuy, 0, -0.4f, typeof(PolygonCollider2D));
		b.pants.GetComponent<PolygonCollider2D>().enabled = false;
		b.frontArmPiece = Part("FrontArm", b.playerGuy, 0.3f, 0.2f);
		b.frontElbowPiece = Part("FrontElbow", b.frontArmPiece, 0.2f, -0.2f);
		b.backArmPiece = Part("BackArm", b.playerGuy, -0.3f, 0.2f);
		b.backElbowPiece = Part("BackElbow", b.backArmPiece, 0.2f, -0.2f);
		b.frontLegPiece = Part("FrontLeg", b.playerGuy, 0.2f, -0.6f);
		b.frontKneePiece = Part("FrontKnee", b.frontLegPiece, 0.2f, -0.3f);
		b.backLegPiece = Part("BackLeg", b.playerGuy, -0.2f, -0.6f);
		b.backKneePiece = Part("BackKnee", b.backLegPiece, 0.2f, -0.3f);
		// Each limb's blood is a child of its piece, so it moves with that piece.
		b.frontArmBlood = Blood("FrontArmBlood", b.frontArmPiece, blood);
		b.frontElbowBlood = Blood("FrontElbowBlood", b.frontElbowPiece, blood);
		b.backArmBlood = Blood("BackArmBlood", b.backArmPiece, blood);
		b.backElbowBlood = Blood("BackElbowBlood", b.backElbowPiece, blood);
		b.frontLegBlood = Blood("FrontLegBlood", b.frontLegPiece, blood);
		b.frontKneeBlood = Blood("FrontKneeBlood", b.frontKneePiece, blood);
		b.backLegBlood = Blood("BackLegBlood", b.backLegPiece, blood);
		b.backKneeBlood = Blood("BackKneeBlood", b.backKneePiece, blood);

		GameObject holder = Part("HeadHolder", root, 0.2f, 1.5f);
		b.headObj = Part("Head", holder, 0, 0, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Head));
		// The head leaves the Player layer that Part gave it and goes to ProjectileStick.
		b.headObj.layer = LayerMask.NameToLayer("ProjectileStick");
		b.headObj.GetComponent<CircleCollider2D>().isTrigger = true;
		b.headObj.GetComponent<CircleCollider2D>().radius = 0.3f;
		b.headObj.GetComponent<Head>().gamePlay = b;
		// The root's hinge connects to the head's rigidbody.
		root.GetComponent<HingeJoint2D>().connectedBody = b.headObj.GetComponent<Rigidbody2D>();
		b.headBloodEmitter = new[] { Blood("HeadBlood", b.headObj, blood), Blood("HeadBlood2", b.headObj, blood) };
		b.headBloodSpikeEmitter = Blood("HeadBloodSpike", holder, blood);
		b.headBloodSpurt = Blood("HeadBloodSpurt", holder, blood);
		// Fill runs while the rider is still active, after every field above is set.
		Make.Fill(b);
		root.SetActive(false);
		return b;
	}

	/// <summary>Wires the hazard on a prefab's child 0 (Prefabs calls it after adding the script):
	/// pushes strong enough to show, the arrow prefab, the firing point, glass shards, the spike tips.</summary>
	public static void Hazard(GameObject shape) {
		// Each check looks for one hazard script on the shape, so a shape with none is changed
		// only by the Deadly check.
		ArrowGun gun = shape.GetComponent<ArrowGun>();
		if (gun != null) {
			// The gun's own arrow is destroyed at once and replaced with a new arrow prefab.
			Object.DestroyImmediate(gun.arrow);
			gun.arrow = Arrow();
			// Reparented under the pivot and set 0.3 above it, so the fire point turns with the
			// pivot.
			gun.firePoint.transform.parent = gun.pivot.transform;
			gun.firePoint.transform.localPosition = new Vector3(0, 0.3f, 0);
			// Both ends of the fire force range are set to 500.
			gun.fireForceLow = gun.fireForceHigh = 500;
		}
		Landmine mine = shape.GetComponent<Landmine>();
		if (mine != null) {
			// The mine's blood object starts hidden.
			mine.blood.SetActive(false);
			mine.explodeForce = 100;
		}
		if (shape.GetComponent<Boost>() != null) shape.GetComponent<Boost>().boostForce = 300;
		if (shape.GetComponent<Fan>() != null) shape.GetComponent<Fan>().fanForce = 20;
		if (shape.GetComponent<BoostPlatform>() != null) shape.GetComponent<BoostPlatform>().jumpForce = 300;
		if (shape.GetComponent<WreckingBall>() != null) shape.GetComponent<WreckingBall>().rotateSpeed = 10;
		Glass glass = shape.GetComponent<Glass>();
		if (glass != null) {
			glass.shards = new GameObject[3];
			// Three shard objects, each with a SpriteRenderer, are added under the shape.
			for (int i = 0; i < 3; i++) glass.shards[i] = Make.Obj("Shard", shape, typeof(SpriteRenderer));
			glass.glassSmash = 4;
			glass.glassSmashMin = 30;
			glass.glassSmashMax = 90;
		}
		if (shape.tag == "Deadly") {
			// The spike tips: Head kills on a Deadly box whose offset is below -1; this one lies
			// across the top of the spikes, behind the shape for touches.
			GameObject tips = Make.Obj("Tips", shape, typeof(BoxCollider2D));
			tips.tag = "Deadly";
			tips.transform.localPosition = new Vector3(0, 0.65f, 0.1f);
			tips.transform.localScale = new Vector3(1, 0.25f, 1);
			tips.GetComponent<BoxCollider2D>().isTrigger = true;
			// In the tips' 0.25 y scale, the -1.1 offset is -0.275 in the shape's units, so the
			// box centre lies at about 0.65 - 0.275 = 0.375 above the shape's origin.
			tips.GetComponent<BoxCollider2D>().offset = new Vector2(0, -1.1f);
		}
	}

	/// <summary>
	/// The arrow is built as an ordinary object with a 1 by 0.2 trigger collider, its own sound
	/// source and hidden blood, then passed to Engine.MakePrefab, whose result is returned.
	/// </summary>
	static GameObject Arrow() {
		GameObject a = Make.Obj("Arrow", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(AudioSource), typeof(Arrow));
		a.GetComponent<BoxCollider2D>().isTrigger = true;
		a.GetComponent<BoxCollider2D>().size = new Vector2(1, 0.2f);
		Arrow arrow = a.GetComponent<Arrow>();
		arrow.source = a.GetComponent<AudioSource>();
		arrow.hitSounds = new[] { new AudioClip() };
		arrow.blood = Make.Obj("Blood", a, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
		arrow.blood.SetActive(false);
		return Engine.MakePrefab(a);
	}
}
