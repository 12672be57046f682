/*
 * Plays hand-written levels in the Game scene and checks what the scene builds and how its
 * hazards, buttons, camera and ad counters act on the rider. PlayIn writes a header, the object
 * records made by O and two rider records into LocalLevels/L1, sets LevelEditorUI's static level
 * fields and loads Game; G, Rider and Body then read the live Gameplay and rider from Gameplay's
 * statics. Time advances through Run and input through Press and Do, and most checks compare the
 * rider body's velocity, a sound's playCount or Time.timeScale after a fixed run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Game scene's jobs (play, ride, pause, hazards, head, camera, ads, characters) through
/// the host's builder, its buttons and the engine stand-in's physics step.</summary>
public class GameSceneTests : GameTest {
	/// <summary>
	/// Read from the statics on every access, so after a restart or a character change they give
	/// the new instances.
	/// </summary>
	static Gameplay G => Gameplay.gameplay;
	static BikeGameplay Rider => Gameplay.current;
	static Rigidbody2D Body => Rider.GetComponent<Rigidbody2D>();
	/// <summary>
	/// First child of the named object, where hazard scripts such as Landmine and Glass are looked
	/// up.
	/// </summary>
	static GameObject Shape(string name) => GameObject.Find(name).transform.GetChild(0).gameObject;

	// One object record as LevelEditorUI saves it.
	static string O(Shapes t, float x, float y = 0, int rot = 0, bool fix = true, bool sleep = false, int w = 4, int h = 4) =>
		FormattableString.Invariant($"{x}:{y}:0:{rot}:{fix}:True:RGBA(1, 0.5, 0, 1):{h}:1:RGBA(0, 0, 0, 1):{w}:{(int)t}:(0, 0):64:(0, 0):-1{(sleep ? 1 : 2)}0:");

	// Writes the level to LocalLevels (rider at 0,0 unless the last records say otherwise) and plays it.
	void PlayIn(string background, params string[] records) {
		Directory.CreateDirectory(Data + "/LocalLevels");
		// A last record starting with "@" supplies the rider records without the "@": "@-3:;1:"
		// gives "-3:;1:" and the rider starts at (-3, 1); otherwise the rider records are "0:;0:".
		string rider = records.Length > 0 && records[^1].StartsWith("@") ? records[^1].Substring(1) : "0:;0:";
		// Header, object records with any "@" record left out, then the rider records, all joined
		// by ';'.
		File.WriteAllText(Data + "/LocalLevels/L1", string.Join(";", new[] { "Title:T,Description:D,Playcount:0,Playable:0,Creator:You,Background:" + background }
			.Concat(records.Where(r => !r.StartsWith("@"))).Append(rider)));
		LevelEditorUI.localLevelName = "L1";
		// ??= keeps a Level a test set beforehand, as CharacterChangeRefusedWhenTheLevelFixesIt
		// does; otherwise a Level with this background is made.
		LevelEditorUI.currentLevel ??= new Level("L1", "T", "", 0, "D", 0, "You", background, false, "", "", false);
		// As a test play, the level shows the back-to-editor button, which several tests assert.
		LevelEditorUI.playIsTest = true;
		Load("Game");
	}

	void Play(params string[] records) => PlayIn("0", records);

	/// <summary>
	/// Inclusive range check: with the default tolerance 0.05, Near(6, 5.97) passes and Near(6,
	/// 5.9) fails.
	/// </summary>
	static void Near(float expected, float actual, float tolerance = 0.05f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

	[Fact]
	public void PlayBuildsTheLevelsObjectsSleepStateAndRiderAndRunsTheClock() {
		CommaDecimals();
		// A loose, sleeping 2 by 3 rectangle at (5, 2) turned 30 degrees, a boost at (10, 0), a
		// hand-written text record with type -1 ending in its text and colour, and the rider at
		// (-3, 1), on background "1".
		PlayIn("1", O(Shapes.Rectangle, 5, 2, 30, fix: false, sleep: true, w: 2, h: 3), O(Shapes.Boost, 10, 0),
			"1:2:0:0:True:False:RGBA(1, 1, 1, 1):1:1:RGBA(0, 0, 0, 1):1:-1:(0, 0):64:(0, 0):-120:Hello:RGBA(0, 0, 1, 1):", "@-3:;1:");
		GameObject rect = GameObject.Find("Rectangle");
		Assert.Equal(new Vector3(5, 2, 0), rect.transform.position);
		// Size and rotation sit on child 0 while the parent holds the position; child 1 is on the
		// Ground layer.
		Assert.Equal(new Vector3(2, 3, 1), rect.transform.GetChild(0).localScale);
		Near(30, rect.transform.GetChild(0).eulerAngles.z);
		Assert.Equal(new Color(1, 0.5f, 0, 1), rect.transform.GetChild(0).GetComponent<SpriteRenderer>().color);
		// A sleeping object starts kinematic and carries a Sleeping component.
		Assert.True(rect.GetComponent<Rigidbody2D>().isKinematic);
		Assert.NotNull(rect.GetComponent<Sleeping>());
		Assert.Equal(LayerMask.NameToLayer("Ground"), rect.transform.GetChild(1).gameObject.layer);
		Assert.Null(GameObject.Find("Boost").GetComponent<Rigidbody2D>());
		Assert.Equal("Hello", GameObject.Find("Text").GetComponent<TextMesh>().text);
		Assert.Equal("Bike", Rider.name);
		Assert.Equal(new Vector3(-3, 1, 0), Rider.transform.position);
		Assert.Same(G.duskGrassA, G.backgroundParts[0].GetComponent<SpriteRenderer>().sprite);
		Assert.True(G.backToEditor.gameObject.activeSelf);
		// Half a second with no input: the clock reads about 0.5 and the rider has no x velocity.
		Run(0.5f);
		Near(0.5f, G.gameTimePassed);
		Assert.Equal(0, Body.velocity.x);
	}

	/// <summary>
	/// Background "0" gives the grass sprites at full red; "51v102v0" gives whiteBack for all three
	/// parts with red 0.2, which is 51 / 255.
	/// </summary>
	[Theory]
	[InlineData("0", "grassA grassB grassC", 1f)]
	[InlineData("51v102v0", "whiteBack whiteBack whiteBack", 0.2f)]
	public void BackgroundThemeFollowsTheLevel(string background, string sprites, float red) {
		PlayIn(background);
		string[] names = sprites.Split(' ');
		for (int i = 0; i < 3; i++) {
			// names[i] is looked up by reflection as a public Gameplay field, and that sprite must
			// be the one the part shows.
			Assert.Same(typeof(Gameplay).GetField(names[i]).GetValue(G), G.backgroundParts[i].GetComponent<SpriteRenderer>().sprite);
			Near(red, G.backgroundParts[i].GetComponent<SpriteRenderer>().color.r, 0.01f);
		}
	}

	/// <summary>
	/// With no file in a normal play the game goes to Main Menu; with an unparseable file in a test
	/// play it goes back to Level Editor. Either way Settings.levelBytes ends null.
	/// </summary>
	[Theory]
	[InlineData(null, false, "Main Menu")]
	[InlineData("garbage", true, "Level Editor")]
	public void UnreadableLevelLeavesTheGame(string content, bool test, string scene) {
		Directory.CreateDirectory(Data + "/LocalLevels");
		if (content != null) File.WriteAllText(Data + "/LocalLevels/L1", content);
		LevelEditorUI.localLevelName = "L1";
		LevelEditorUI.currentLevel = new Level("L1", "T", "", 0, "D", 0, "You", "0", false, "", "", false);
		LevelEditorUI.playIsTest = test;
		Load("Game");
		Assert.Equal(scene, Engine.SceneName);
		Assert.Null(Settings.levelBytes);
	}

	[Fact]
	public void TouchButtonsDriveLeanAndTintTheRider() {
		Play();
		Press("Gameplay.TouchRightArrow", "true");
		// A second of holding the right arrow carries the rider past x 3, shows that arrow in
		// downColor and the left one in upColor, and starts the ride animation and sound.
		Run(1);
		Assert.True(Rider.transform.position.x > 3);
		Assert.Equal(G.downColor, G.rightArrowImage.color);
		Assert.Equal(G.upColor, G.leftArrowImage.color);
		Assert.True(Rider.animSpeed > 0 && Rider.rideSource.volume > 0);
		Press("Gameplay.TouchRightArrow", "false");
		float speed = Body.velocity.x;
		Press("Gameplay.TouchLeftRotate", "true");
		Run(0.5f);
		// Exact equality: leaning with the left rotate button for 0.5 s leaves the x velocity
		// unchanged while it tilts the rider to between 1 and 180 degrees.
		Assert.Equal(speed, Body.velocity.x);
		Assert.InRange(Rider.transform.eulerAngles.z, 1, 180);
		Assert.Equal(G.downColor, G.leftRotateImage.color);
	}

	[Fact]
	public void PauseResumeRestartAndBackToEditor() {
		Play(O(Shapes.Boost, 10, 0));
		Press("Gameplay.PressedPause");
		Assert.True(G.pauseBox.activeSelf);
		Assert.False(G.timerBox.activeSelf);
		// Pause slows time to 0.0001 rather than 0, and Resume puts it back to 1.
		Assert.Equal(0.0001f, Time.timeScale);
		Press("Gameplay.PressedResume");
		Assert.False(G.pauseBox.activeSelf);
		Assert.True(G.timerBox.activeSelf);
		Assert.Equal(1, Time.timeScale);
		// The level file is deleted before Restart, yet a new Gameplay is made and the boost is
		// rebuilt, so the restarted level is not read from that file.
		File.Delete(Data + "/LocalLevels/L1");
		Gameplay before = G;
		Press("Gameplay.PressedRestart");
		Run(0.1f);
		Assert.NotSame(before, G);
		Assert.NotNull(GameObject.Find("Boost"));
		Assert.True(G.backToEditor.gameObject.activeSelf);
		// Back to editor sets cameBackFromGame and clears Settings.levelBytes.
		Press("Gameplay.PressedBackToEditor");
		Assert.Equal("Level Editor", Engine.SceneName);
		Assert.True(LevelEditorUI.cameBackFromGame);
		Assert.Null(Settings.levelBytes);
	}

	/// <summary>
	/// Online play exits to the Main Menu's Browser page, a test play to the Level Editor and any
	/// other play to the Main Menu's Featured page; the flags are set after the level loads, and
	/// Restart runs before the exit.
	/// </summary>
	[Theory]
	[InlineData(true, false, "Main Menu", "Browser")]
	[InlineData(false, true, "Level Editor", null)]
	[InlineData(false, false, "Main Menu", "Featured")]
	public void ExitReturnsToWhereTheLevelWasOpened(bool online, bool test, string scene, string menu) {
		Play();
		LevelEditorUI.playIsOnline = online;
		LevelEditorUI.playIsTest = test;
		Press("Gameplay.PressedRestart");
		Run(0.1f);
		Press("Gameplay.ExitToMenu");
		Assert.Equal(scene, Engine.SceneName);
		if (menu != null) Assert.Equal(menu, Settings.MenuCurrent);
	}

	[Fact]
	public void OutOfBoundsPausesAndRefusesResume() {
		Play();
		Rider.transform.position = new Vector3(0, -600, 0);
		// 4.7 s after the rider is moved to y -600 it is flagged out of bounds and the pause box
		// opens; Resume is then refused and time stays at 0.0001.
		Run(4.7f);
		Assert.True(Rider.outOfBounds);
		Assert.True(G.pauseBox.activeSelf);
		Press("Gameplay.PressedResume");
		Assert.True(G.pauseBox.activeSelf);
		Assert.Equal(0.0001f, Time.timeScale);
	}

	[Fact]
	public void FinishPadStopsTheClockAndShowsTheTime() {
		Run(0.3f); // time spent before the level starts
		Play(O(Shapes.FinishingPad, 8, 0));
		Press("Gameplay.TouchRightArrow", "true");
		// Two seconds of driving reach the pad at x 8: its sound has played once and the clock has
		// stopped, so two more seconds leave the shown time unchanged.
		Run(2);
		string time = G.time.text;
		Assert.Equal(1, Shape("Finishing Pad").GetComponent<FinishPad>().source.playCount);
		Run(2);
		Assert.Equal(time, G.time.text);
		Assert.True(G.congratsContainer.activeSelf);
		Assert.Equal("Your time was: " + time, G.gameTime.text);
		// The shown time parses with a point and matches gameTimePassed within 0.01, so the 0.3 s
		// run before Play is not counted.
		Near(G.gameTimePassed, float.Parse(time, System.Globalization.CultureInfo.InvariantCulture), 0.01f);
	}

	/// <summary>
	/// At rotation 0 a speed of 1 gains 6 and a speed of 0.4 gains nothing; at rotation 180 a speed
	/// of 1 gains nothing and -1 gains -6. The second check, 0.5 s later, shows the push is not
	/// repeated.
	/// </summary>
	[Theory]
	[InlineData(0, 1f, 6f)]
	[InlineData(0, 0.4f, 0f)]
	[InlineData(180, 1f, 0f)]
	[InlineData(180, -1f, -6f)]
	public void BoostPushesOnlyAlongTheRidersWayAboveHalfSpeed(int rotation, float speed, float push) {
		Play(O(Shapes.Boost, 0, 0, rotation));
		Body.velocity = new Vector2(speed, 0);
		Run(0.1f);
		Near(speed + push, Body.velocity.x);
		Run(0.5f);
		Near(speed + push, Body.velocity.x);
	}

	[Fact]
	public void FanPushesUpWhileTheRiderStaysIn() {
		Play(O(Shapes.Fan, 0, 0));
		Run(0.1f);
		float first = Body.velocity.y;
		// Upward velocity must be positive after 0.1 s and larger after another 0.1 s, so the fan
		// keeps pushing.
		Run(0.1f);
		Assert.True(first > 0 && Body.velocity.y > first);
	}

	/// <summary>
	/// A rider left on the platform is launched to y velocity 6 after 0.7 s with the spring part at
	/// local y 0.31; a rider moved to x 20 after 0.1 s gets neither.
	/// </summary>
	[Theory]
	[InlineData(true, 6f, 0.31f)]
	[InlineData(false, 0f, 0f)]
	public void SpringPlatformLaunchesOnlyARiderWhoStays(bool stay, float launch, float spring) {
		Play(O(Shapes.BoostPlatform, 0, 0));
		Run(0.1f);
		if (!stay) Rider.transform.position = new Vector3(20, 0, 0);
		Run(0.6f);
		Near(launch, Body.velocity.y);
		Near(spring, Shape("Boost Platform").GetComponent<BoostPlatform>().springPart.transform.localPosition.y, 0.01f);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LandmineHurtsOnlyInsideItsBoxAndBreaksEachLimbOnce(bool stay) {
		Play(O(Shapes.Landmine, 0, 0));
		VehicleSimpleControl vc = Rider.GetComponent<VehicleSimpleControl>();
		// All four limbs start at pain 1; afterwards each limb shows blood exactly when its pain
		// has reached painLimit.
		vc.leftLegPain = vc.rightLegPain = vc.leftArmPain = vc.rightArmPain = 1;
		Landmine mine = Shape("Landmine").GetComponent<Landmine>();
		Run(0.3f);
		Assert.Same(mine.beep, mine.source.clip);
		// After 0.3 s the mine is beeping; a rider moved away at this point still sees it explode
		// 0.4 s later, but gets no blood, pain sound or push to y velocity 2.
		if (!stay) Rider.transform.position = new Vector3(20, 0, 0);
		Run(0.4f);
		Assert.Same(mine.explode, mine.source.clip);
		Assert.Equal(stay, mine.blood.activeSelf);
		Assert.Equal(stay ? 1 : 0, Rider.painSource.playCount);
		Near(stay ? 2f : 0f, Body.velocity.y);
		var limbs = new[] { (vc.leftLegPain, Rider.backLegBlood), (vc.rightLegPain, Rider.frontLegBlood), (vc.leftArmPain, Rider.backArmBlood), (vc.rightArmPain, Rider.frontArmBlood) };
		foreach (var (pain, blood) in limbs) Assert.Equal(pain >= vc.painLimit, blood.activeSelf);
		int broken = limbs.Count(l => l.Item1 >= vc.painLimit);
		// The bone sound plays once per broken limb, and calling CheckLimbPain again plays it no
		// more.
		Assert.Equal(broken, Rider.boneSource.playCount);
		vc.CheckLimbPain();
		Assert.Equal(broken, Rider.boneSource.playCount);
		// 1.1 s later the mine object is gone.
		Run(1.1f);
		Assert.Null(GameObject.Find("Landmine"));
	}

	/// <summary>
	/// Speed 5 in either direction smashes the glass and frees every shard with its own
	/// Rigidbody2D; speed 3 leaves it whole and the shards attached.
	/// </summary>
	[Theory]
	[InlineData(5f, true)]
	[InlineData(-5f, true)]
	[InlineData(3f, false)]
	public void GlassSmashesOnlyAboveItsSpeed(float speed, bool smashed) {
		Play(O(Shapes.Glass, 0, 0));
		GameObject[] shards = Shape("Glass").GetComponent<Glass>().shards;
		Body.velocity = new Vector2(speed, 0);
		Run(0.1f);
		Assert.Equal(smashed, GameObject.Find("Glass") == null);
		Assert.All(shards, s => Assert.Equal(smashed, s.transform.parent == null && s.GetComponent<Rigidbody2D>() != null));
	}

	[Fact]
	public void ArrowGunFiresOneArrowPerWaitThatSticksInTheHead() {
		Play(O(Shapes.ArrowGun, 0, 0));
		ArrowGun gun = Shape("Arrow Gun").GetComponent<ArrowGun>();
		// After 1 s one shot has been fired; its arrow is stuck beside the head with blood showing
		// and has added 2 head penalties.
		Run(1);
		Assert.Equal(1, gun.source.playCount);
		GameObject arrow = GameObject.Find("Arrow(Clone)");
		Assert.Same(Rider.headObj.transform.parent, arrow.transform.parent);
		Assert.True(arrow.GetComponent<Arrow>().blood.activeSelf);
		Assert.Equal(2, Rider.headPenalties);
		// No second shot 1.1 s later, but one by 0.5 s after that, 2.6 s into the run.
		Run(1.1f);
		Assert.Equal(1, gun.source.playCount);
		Run(0.5f);
		Assert.Equal(2, gun.source.playCount);
	}

	[Fact]
	public void WreckingBallKnocksTheRiderOncePerWait() {
		Play(O(Shapes.WreckingBall, 0, 0));
		Run(0.3f);
		// The rider is knocked to x velocity near 4 with one pain sound after 0.3 s, and one
		// second later the velocity is still near 4.
		Near(4, Body.velocity.x);
		Assert.Equal(1, Rider.painSource.playCount);
		Run(1);
		Near(4, Body.velocity.x);
	}

	[Fact]
	public void SpikesKillThroughTheHeadOnceAndHangTheBody() {
		// Two spikes at the same spot still give a single pain sound; the body hangs from the
		// kinematic head through a hinge, the camera follows the shirt piece, and 4.6 s later the
		// pause box opens.
		Play(O(Shapes.Spikes, 0, 0), O(Shapes.Spikes, 0, 0));
		Run(0.1f);
		Assert.True(Rider.spiked && Rider.resting);
		Assert.Equal(1, Rider.painSource.playCount);
		Assert.True(Rider.headObj.GetComponent<Rigidbody2D>().isKinematic);
		Assert.Null(Rider.playerGuy.transform.parent);
		Assert.Same(Rider.headObj.GetComponent<Rigidbody2D>(), Rider.playerGuy.GetComponent<HingeJoint2D>().connectedBody);
		Assert.Same(Rider.shirtPiece.transform, Camera.main.GetComponent<SmoothFollow2D>().target);
		Assert.True(Rider.headBloodSpikeEmitter.activeSelf);
		Run(4.6f);
		Assert.True(G.pauseBox.activeSelf);
	}

	[Theory]
	[InlineData(90, true)]
	[InlineData(0, false)]
	public void NineHeadKnocksRagdollTheRider(int angle, bool ragdoll) {
		// A 1 by 1 block just above the rider at (0.2, 1.5); with the head turned 90 degrees, six
		// seconds bring more than 8 head penalties and a ragdoll, and with it at 0 they bring
		// neither.
		Play(O(Shapes.Rectangle, 0.2f, 1.5f, w: 1, h: 1));
		Rider.headObj.transform.localRotation = Quaternion.Euler(0, 0, angle);
		Run(6);
		Assert.Equal(ragdoll, Rider.headPenalties > 8);
		Assert.Equal(ragdoll, Rider.resting);
		// The ragdoll removes the rider's hinge, gives the shirt piece a Rigidbody2D, starts the
		// head blood and moves the camera target to the shirt piece.
		Assert.Equal(ragdoll, Rider.GetComponent<HingeJoint2D>() == null);
		Assert.Equal(ragdoll, Rider.shirtPiece.GetComponent<Rigidbody2D>() != null);
		Assert.Equal(ragdoll, Rider.headBloodEmitter[0].activeSelf);
		Assert.Same(ragdoll ? Rider.shirtPiece.transform : Rider.transform, Camera.main.GetComponent<SmoothFollow2D>().target);
	}

	[Fact]
	public void SleepingObjectWakesWhenTheRiderTouchesIt() {
		Play(O(Shapes.Rectangle, 4, 0, fix: false, sleep: true, w: 1, h: 1), O(Shapes.Rectangle, 4, 20, fix: false, sleep: true, w: 1, h: 1));
		Press("Gameplay.TouchRightArrow", "true");
		Run(1.5f);
		// Only active rectangles are kept, in the engine's object order: the one at x 4 on the
		// rider's way wakes and is no longer kinematic, while the one at y 20 stays asleep.
		GameObject[] rects = Engine.AllObjects.Where(o => o.name == "Rectangle" && o.activeInHierarchy).ToArray();
		Assert.False(rects[0].GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(rects[1].GetComponent<Rigidbody2D>().isKinematic);
	}

	[Theory]
	[InlineData(1.5f, 1)]
	[InlineData(0.05f, 0)]
	public void WheelKnocksSoundAboveTheThreshold(float drive, int bonks) {
		Play(O(Shapes.Rectangle, 3.5f, -1, w: 1, h: 1));
		// Driving for 1.5 s makes the front wheel hit the block at (3.5, -1) hard enough for one
		// bonk; a 0.05 s push also gets the rider past x 4.5 but gives no bonk.
		Do("Gameplay.TouchRightArrow true", "wait " + drive, "Gameplay.TouchRightArrow false");
		Run(6);
		Assert.True(Rider.transform.position.x > 4.5f);
		Assert.Equal(bonks, GameObject.Find("FrontWheel_Bike_Sprite").GetComponent<WheelSound>().bonk.playCount);
	}

	[Fact]
	public void GroundFlagFollowsTheGroundUnderTheRider() {
		Play(O(Shapes.Rectangle, 0, -1, w: 4, h: 1));
		Run(0.1f);
		Assert.True(Rider.withinGround);
		// A trigger collider placed on the rider does not clear withinGround; only moving the
		// rider off the ground to x 20 does.
		GameObject other = Make.Obj("Other", null, typeof(BoxCollider2D));
		other.GetComponent<BoxCollider2D>().isTrigger = true;
		other.transform.position = Rider.transform.position;
		Run(0.1f);
		Assert.True(Rider.withinGround);
		Rider.transform.position = new Vector3(20, 0, 0);
		Run(0.1f);
		Assert.False(Rider.withinGround);
	}

	[Fact]
	public void CameraFollowsTheRiderAndTheBackgroundScrolls() {
		Play();
		Press("Gameplay.TouchRightArrow", "true");
		Run(1);
		float x = Rider.transform.position.x;
		Near(x, Camera.main.transform.position.x, 0.01f);
		// The camera x equals the rider's x, and the first background part moves half as far the
		// other way: a rider at x 8 puts it at -4.
		Near(-0.5f * x, G.backgroundParts[0].transform.localPosition.x, 0.01f);
	}

	/// <summary>
	/// At 20 plays since a video ad the upgrade box opens, time drops to 0.0001 and the counter
	/// rises by one, while 19 opens nothing. The interstitial count goes from 2 to 3 but from 9
	/// back to 1, and nextInter is 0 for 9 and positive for 2. An upgraded player sees no box and
	/// neither count changes.
	/// </summary>
	[Theory]
	[InlineData(20, 2, false, true, 3)]
	[InlineData(19, 9, false, false, 1)]
	[InlineData(20, 2, true, false, 2)]
	public void UpgradeBoxAfterTwentyPlaysAndInterstitialCount(int videoPlays, int interPlays, bool upgraded, bool box, int interAfter) {
		PlayerPrefs.SetInt("playsSinceVideoAd", videoPlays);
		PlayerPrefs.SetInt("playsSinceInterAd", interPlays);
		if (upgraded) {
			Soomla.Store.StoreInventory.GiveItem("upgrade1", 1);
			// The upgrade item is held only while the Main Menu loads and is taken back in finally
			// even if the load throws; the checks below show the upgraded state still holds in the
			// game.
			try { Load("Main Menu"); } finally { Soomla.Store.StoreInventory.GiveItem("upgrade1", -1); }
		}
		Play();
		Assert.Equal(box, G.upgrade.activeSelf);
		Assert.Equal(box ? 0.0001f : 1f, Time.timeScale);
		Assert.Equal(interAfter, PlayerPrefs.GetInt("playsSinceInterAd"));
		Assert.Equal(videoPlays + (upgraded ? 0 : 1), PlayerPrefs.GetInt("playsSinceVideoAd"));
		if (!upgraded) Assert.Equal(interPlays == 9 ? 0 : 1, Math.Sign(Settings.nextInter));
	}

	[Fact]
	public void UpgradeBoxVideoOfflineCountdownAndUpgrade() {
		PlayerPrefs.SetInt("playsSinceVideoAd", 20);
		Play();
		Press("Gameplay.PressedVideo");
		Assert.True(G.offlineVideoAd.activeSelf);
		// The offline video countdown starts at 15 and reads 14 after 1.5 s; when it ends it
		// closes both boxes, puts time back to 1 and resets the video counter to 0.
		Assert.Equal("15", G.offlineVideoAdTimer.text);
		Run(1.5f);
		Assert.Equal("14", G.offlineVideoAdTimer.text);
		Run(14);
		Assert.False(G.upgrade.activeSelf || G.offlineVideoAd.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(0, PlayerPrefs.GetInt("playsSinceVideoAd"));
		// The counter is set back to 20 before the restart, so the upgrade box is there for its
		// Upgrade button to be pressed.
		PlayerPrefs.SetInt("playsSinceVideoAd", 20);
		Press("Gameplay.PressedRestart");
		Run(0.1f);
		Press("Gameplay.PressedUpgrade");
		Assert.Equal("Main Menu", Engine.SceneName);
		Assert.Equal("Upgrade", Settings.MenuCurrent);
	}

	[Theory]
	[InlineData(1, "Scooter")]
	[InlineData(2, "Wheelchair")]
	public void ChosenCharacterRidesInTheGame(int next, string rider) {
		Play();
		Press("Gameplay.PressedChangeCharacter");
		Assert.Equal("ChangeCharacter", Engine.SceneName);
		// One Next press picks the Scooter and two the Wheelchair; after Check the game reloads
		// with that rider, the camera on it and only one of the three riders present.
		for (int i = 0; i < next; i++) Press("ChangeCharacter.PressedNext");
		Press("ChangeCharacter.PressedCheck");
		Assert.Equal("Game", Engine.SceneName);
		Run(0.1f);
		Assert.Equal(rider, Rider.name);
		Assert.Same(Rider.transform, Camera.main.GetComponent<SmoothFollow2D>().target);
		Assert.Single(new[] { "Bike", "Scooter", "Wheelchair" }, n => GameObject.Find(n) != null);
	}

	[Fact]
	public void CharacterChangeRefusedWhenTheLevelFixesIt() {
		// Set before Play, so PlayIn's ??= keeps this Level, whose sixth argument is 2; with it
		// the change-character button leaves the game on the Game scene.
		LevelEditorUI.currentLevel = new Level("L1", "T", "", 0, "D", 2, "You", "0", false, "", "", false);
		Play();
		Press("Gameplay.PressedChangeCharacter");
		Assert.Equal("Game", Engine.SceneName);
	}
}
