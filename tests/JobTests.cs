/*
 * Drives the game scripts through the engine classes. Each test builds a scene with Level or by
 * hand, then feeds input through Input's host fields and button clicks. It steps frames and checks
 * the scripts' fields, PlayerState's statics, PlayerPrefs and the GUI.shown record. Time, Input,
 * PlayerPrefs and AudioListener are static and outlive a single test. Reflection reads two private
 * fields of the scripts: the haptic effect and the reset listener list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

/// <summary>One test for each job the scripts offer, through the scripts as a level joins them.</summary>
public class JobTests
{
	[Fact]
	public void MenuButtonsLoadTheLevelAtTheirIndex()
	{
		// Each pass rebuilds the menu and checks that the three names are all that is shown, in
		// order. It then clicks the i-th name and expects levels[i] loaded, so "City Streets"
		// loads "city".
		for (int i = 0; i < 3; i++) {
			Play.Reset("Menu");
			LevelChooser menu = Level.BuildMenu();
			Engine.Start();
			Engine.Frame();
			Assert.Equal(menu.levelname, GUI.shown.Select(s => s.text));
			Play.Click(menu.levelname[i]);
			Assert.Equal(menu.levels[i], Application.loadedLevelName);
		}
	}

	[Fact]
	public void LevelStartSpawnsTheSelectedBikeTurnedAndFollowedByTheCamera()
	{
		Level level = Play.Build();
		// A decoy tagged Player, inactive, at index 0. FindWithTag skips objects not in play, so
		// only the spawned copy can be found, and selectedBike 1 must pick index 1.
		var other = new GameObject("Other") { tag = "Player" };
		other.SetActive(false);
		level.spawner.objects = new[] { other, level.spawner.objects[0] };
		// Euler(0, 90, 0) turns forward (0, 0, 1) into right (1, 0, 0), which the heading check
		// below expects.
		level.spawner.spawnRotation = new Vector3(0f, 90f, 0f);
		PlayerPrefs.SetInt("selectedBike", 1);
		PlayerState.gameTime = 0f;
		Engine.Start();
		MyController bike = Play.Bike;
		Assert.Equal(1, bike.BikeType);
		Assert.NotSame(level.spawner.objects[1], bike.gameObject);
		Play.Near(Vector3.right, bike.transform.forward);
		Assert.Equal(level.spawner.spawnPosition, PlayerState.startPos);
		Assert.Equal(bike.transform.rotation, PlayerState.startRotation);
		Assert.Equal(33.5f, PlayerState.gameTime);
		Engine.Frame();
		// After one frame the camera sits one metre ahead of the bike and one metre above it,
		// measured along the bike's own axes.
		Play.Near(bike.transform.position + bike.transform.forward + bike.transform.up, level.camera.transform.position);
	}

	[Fact]
	public void CountdownHoldsTheBikeThenStartsTheRaceAtGo()
	{
		Play.Build();
		Engine.Start();
		// Sound starts muted and rises through the countdown: between 0.1 and 0.6 at 0.5 s, and
		// 0.7 at 1.5 s.
		Assert.Equal(0f, AudioListener.volume);
		Input.axes["Vertical"] = 1f;
		Input.axes["Horizontal"] = 1f;
		Play.Run(0.5f);
		MyController bike = Play.Bike;
		Assert.True(Play.Shows("3"));
		Assert.InRange(AudioListener.volume, 0.1f, 0.6f);
		// Until GO the bike is held at throttle 0, full brake and no lean, though both axes are at
		// 1.
		Assert.Equal((0f, 1f, 0f), (bike.throttle, bike.brake, bike.leanAngle));
		Play.Run(1f);
		Assert.True(Play.Shows("2"));
		Assert.Equal(0.7f, AudioListener.volume, 3);
		Play.Run(1f);
		Assert.True(Play.Shows("1"));
		Assert.False(PlayerState.gameStarted);
		Play.Run(0.6f);
		Assert.True(Play.Shows("GO"));
		Assert.True(PlayerState.gameStarted);
		Assert.Equal((1f, 0f), (bike.throttle, bike.brake));
	}

	[Fact]
	public void RidingAcceleratesThroughTheGearsAndBrakesToAStop()
	{
		Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(6f);
		float speed = bike.rigidbody.velocity.magnitude;
		Assert.True(bike.CurrentGear > 0);
		Assert.True(speed > 20f, "speed " + speed);
		Assert.InRange(PlayerState.topSpeed, speed - 0.5f, speed);
		var engine = bike.GetComponent<AudioSource>();
		// Pitch rises 0.00025 per rpm from 1 at 2000 rpm, with rpm floored at 1000, so 4000 rpm
		// gives 1.5 and idle gives 0.75. Volume goes from 0.6 at no throttle to 1 at full
		// throttle.
		Assert.Equal((Mathf.Max(bike.EngineRPM, 1000f) - 2000f) * 0.00025f + 1f, engine.pitch, 4);
		Assert.Equal(Mathf.Lerp(0.6f, 1f, bike.throttle), engine.volume, 4);
		Assert.True(bike.frontWheel.isGrounded && bike.rearWheel.isGrounded);
		Assert.InRange(bike.rearWheel.suspensionCompression, 0.01f, 0.2f);
		// A centre set while riding does not read as a jump in wheel speed.
		bike.rearWheel.center = Vector3.zero;
		Engine.Frame();
		bike.rearWheel.GetGroundHit(out RRWheelHit hit);
		Assert.InRange(hit.forwardSlip, -10f, 10f);
		Input.axes["Vertical"] = -1f;
		Play.Run(6f);
		// Six seconds of full brake bring the bike to rest: it then moves less than 5 cm in a
		// second and is back in gear 0.
		Vector3 stopped = bike.transform.position;
		Play.Run(1f);
		Assert.True((bike.transform.position - stopped).magnitude < 0.05f);
		Assert.Equal(0, bike.CurrentGear);
		// A wheel turning slowly in the air stops under the brake, not turning backwards.
		var body = new GameObject("Body");
		body.AddComponent<Rigidbody>();
		body.transform.position = new Vector3(0f, 50f, 0f);
		var axle = new GameObject("Axle");
		axle.transform.parent = body.transform;
		RRWheelCollider wheel = axle.AddComponent<RRWheelCollider>();
		Engine.Start();
		wheel.motorTorque = 125f;
		Engine.Frame();
		wheel.motorTorque = 0f;
		wheel.brakeTorque = 100f;
		Play.Run(0.1f);
		Assert.Equal(0f, wheel.rpm);
	}

	[Fact]
	public void HudShowsTimeCountsBarsAndSpeedometer()
	{
		Level level = Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(2f);
		Assert.True(Play.Shows(((int)System.Math.Round(PlayerState.gameTime)).ToString()));
		Assert.True(Play.Shows("Checkpoints: 0\nCoins: 0"));
		Assert.True(Play.Shows(string.Format("{0:F0}\n{1:F0}\n{2}", bike.rigidbody.velocity.magnitude * 3.6f, bike.leanAngle, bike.CurrentGear + 1)));
		Assert.True(Play.Shows("Speed\n\nAngle\n\nGear"));
		Assert.Contains(GUI.shown, s => s.style == level.camera.boxStyle && s.rect.width == 80f * bike.throttle);
		// Wear of 0, 0.5 and 0.8 of maxTyreMeters switches the tyre bar from boxStyle to yellow,
		// then to red.
		foreach ((float worn, GUIStyle style) in new[] { (0f, level.camera.boxStyle), (0.5f, level.camera.yellowBoxStyle), (0.8f, level.camera.redBoxStyle) }) {
			bike.travelledDistance = worn * bike.maxTyreMeters;
			Engine.Frame();
			Assert.Same(style, Play.TyreBar.style);
		}
		Input.axes["Vertical"] = -1f;
		Engine.Frame();
		Assert.Contains(GUI.shown, s => s.style == level.camera.redBoxStyle && s.rect.width == 80f);
	}

	private static TouchSenseIVTEffect Haptics(MyController bike)
	{
		return (TouchSenseIVTEffect)typeof(MyController).GetField("effectHigh", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bike);
	}

	[Fact]
	public void DesktopLeanTurnsTheBikeInsideTheLimit()
	{
		Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(3f);
		float heading = bike.transform.rotation.eulerAngles.y;
		Input.axes["Horizontal"] = 1f;
		Play.Run(3f);
		// Horizontal 1 holds the lean 3° inside MaxLeanAngle, on the negative side, without a
		// fall, while the heading turns by more than 5°.
		Assert.Equal(-(bike.MaxLeanAngle - 3f), bike.leanAngle, 3);
		Assert.False(bike.controlLost);
		Assert.True(bike.transform.rotation.eulerAngles.y > heading + 5f);
		Input.axes["Horizontal"] = 0f;
		Engine.Frame();
		Assert.InRange(PlayerState.maxLeanAngle, 30f, bike.MaxLeanAngle);
	}

	[Fact]
	public void DeviceTiltLeansTouchesDriveAndHapticsPulseAtTheLimit()
	{
		Play.Build();
		Application.platform = RuntimePlatform.Android;
		// An upright device, with gravity straight down its y axis, asks for no lean.
		Input.acceleration = new Vector3(0f, 1f, 0f);
		MyController bike = Play.Race();
		// Screen is 800 wide, so touches at x 600 and 700 fall in the right half and drive, and
		// 100 and 200 fall in the left half and brake. A touch at 400 does neither.
		Input.touches.Add(new Touch { position = new Vector2 { x = 600f, y = 100f } });
		Play.Run(0.5f);
		Assert.Equal((1f, 0f), (bike.throttle, bike.brake));
		Input.touches.Add(new Touch { position = new Vector2 { x = 700f, y = 100f } });
		Engine.Frame();
		Assert.Equal((1f, 0f), (bike.throttle, bike.brake));
		Input.touches.Clear();
		Input.touches.Add(new Touch { position = new Vector2 { x = 200f, y = 100f } });
		Input.touches.Add(new Touch { position = new Vector2 { x = 100f, y = 100f } });
		Engine.Frame();
		Assert.Equal((0f, 1f), (bike.throttle, bike.brake));
		Input.touches.RemoveAt(1);
		Input.touches.Add(new Touch { position = new Vector2 { x = 600f, y = 100f } });
		Play.Run(0.5f);
		Assert.Equal((1f, 1f), (bike.throttle, bike.brake));
		Input.touches.Clear();
		Input.touches.Add(new Touch { position = new Vector2 { x = 400f, y = 100f } });
		Play.Run(0.5f);
		Assert.Equal((0f, 0f), (bike.throttle, bike.brake));
		Input.touches.Clear();
		// A tilt of 43.5° from upright sits just under the roughly 45° limit that 57.29578 ×
		// atan(1) gives on road. The tyres stay at their limit without a fall, and the haptic
		// pulse plays until the pause.
		Input.acceleration = new Vector3(Mathf.Sin(43.5f * Mathf.Deg2Rad), Mathf.Cos(43.5f * Mathf.Deg2Rad), 0f);
		Play.Run(3f);
		Assert.True(bike.AreTyresOnLimit() && !bike.controlLost);
		Assert.True(Haptics(bike).isPlaying);
		Assert.True(Play.Shows(string.Format("\n{0:F0}", bike.leanAngle)));
		Play.Click("Pause");
		Engine.Frame();
		Assert.False(Haptics(bike).isPlaying);
		Play.Click("Continue");
		// (1, 0.5) tilts about 63° from upright, well past the limit, so control is lost.
		Input.acceleration = new Vector3(1f, 0.5f, 0f);
		Play.Run(1f);
		Assert.True(bike.controlLost);
	}

	[Fact]
	public void GripFollowsTheGroundTagUnderTheTyres()
	{
		Play.Build();
		GameObject road = GameObject.FindWithTag("Road");
		MyController bike = Play.Race();
		// Grip multiplier by ground tag, read the next frame from the wheels' friction.
		foreach ((string tag, float grip) in new[] { ("Road", 1.0f), ("Wet Road", 0.8f), ("Wet", 0.5f), ("Grass", 0.6f) }) {
			road.tag = tag;
			Engine.Frame();
			Assert.Equal(grip, bike.frontWheel.forwardFriction.multiplier, 4);
			Assert.Equal(grip, bike.rearWheel.sidewaysFriction.multiplier, 4);
			// The lean limit is atan(grip) in degrees, scaled by the unworn fraction: grip 0.5 on
			// new tyres gives 26.57°.
			Assert.Equal(57.29578f * Mathf.Atan(grip) * (1f - bike.travelledDistance / bike.maxTyreMeters), bike.MaxLeanAngle, 3);
		}
	}

	[Fact]
	public void TyresWearWithDistanceAndAreRenewedAtTheTyreReset()
	{
		Level level = Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(4f);
		// Four seconds of riding wear 1 to 10 percent off the tyres. The limit and the 200-wide
		// tyre bar scale with what is left: at 0.95 they become 42.75° and 190.
		float wear = 1f - bike.travelledDistance / bike.maxTyreMeters;
		Assert.InRange(wear, 0.9f, 0.99f);
		Assert.Equal(57.29578f * Mathf.Atan(1f) * wear, bike.MaxLeanAngle, 3);
		Assert.Equal(200f * wear, Play.TyreBar.rect.width, 2);
		// The pit trigger sets travelled distance to 0 at once, and the limit is back near 45° one
		// frame later.
		level.tyreReset.gameObject.SendMessage("OnTriggerEnter", bike.GetComponent<SphereCollider>());
		Assert.Equal(0f, bike.travelledDistance);
		Engine.Frame();
		Assert.True(bike.MaxLeanAngle > 44.9f);
	}

	[Fact]
	public void WheelieIsTimedShownAndRecorded()
	{
		Play.Build();
		// The road is swapped for one that ends at z 0, where the bike spawns, so the front wheel,
		// 0.7 m ahead, has no ground under it.
		GameObject.FindWithTag("Road").SetActive(false);
		Level.Ground("Road", 0f, -100f, 0f);
		MyController bike = Play.Race();
		Play.Run(0.4f);
		Assert.True(bike.wheelie);
		Assert.True(Play.Shows("Wheelie: " + bike.GetCurrentWheelieSeconds().ToString("n1") + "s"));
		// Ground ahead is added. One 0.04 s step lands the front wheel, ends the wheelie and
		// stores its length of about 3.5 s.
		Level.Ground("Road", 0f, 0f, 100f);
		Play.Run(0.04f);
		Assert.False(bike.wheelie);
		Assert.Equal(bike.GetCurrentWheelieSeconds(), PlayerState.wheelie);
		Assert.InRange(PlayerState.wheelie, 3.4f, 3.6f);
		// The wheelie message stays up for about 2 s after landing: it is shown at 1.9 s and gone
		// by 2.1 s.
		Play.Run(1.9f);
		Assert.True(Play.ShowsStart("Wheelie: 3.5s"));
		Play.Run(0.2f);
		Assert.False(Play.ShowsStart("Wheelie"));
	}

	[Fact]
	public void AFallEndsTheRunWithItsCoinsThenPlayAgainOrExit()
	{
		Play.Build();
		MyController bike = Play.Race();
		PlayerState.totalCheckpoints = 2;
		PlayerState.money = 5;
		PlayerPrefs.SetInt("coins", 100);
		// RightShift drops the rider, and 3.5 s later the run is over with time stopped.
		Input.keysDown.Add("RightShift");
		Play.Run(3.5f);
		int total = PlayerState.GetTotalCoins();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(Play.ShowsStart("FELL OFF\nCheckpoints: 2 +5 coins\n"));
		Assert.True(Play.ShowsStart("Total: " + total + " coins") || GUI.shown.Any(s => s.text.EndsWith("\nTotal: " + total + " coins")));
		Play.Run(1f);
		// The run's total is added to the 100 saved coins, and the two checkpoints become the
		// record for city.
		Assert.True(Play.Shows("Coins: " + (100 + total)));
		Assert.Equal(100 + total, PlayerPrefs.GetInt("coins", 0));
		Assert.Equal(2, PlayerPrefs.GetInt("record_city", 0));
		Play.Click("Play Again");
		Assert.False(bike.controlLost);
		Assert.Equal(PlayerState.startPos, bike.transform.position);
		Engine.Frame();
		Assert.True(Play.Shows("3"));
		Input.keysDown.Add("RightShift");
		Play.Run(3.5f);
		Play.Click("Exit to Main Menu");
		Assert.Equal("BikeSelection", Application.loadedLevelName);
		Assert.Equal(1f, Time.timeScale);
		Level.Build("city");
		Play.Race();
		Assert.True(Play.Shows("GO") && PlayerState.gameStarted);
	}

	[Fact]
	public void PauseMenuStopsContinuesRestartsMutesAndQuits()
	{
		Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(1f);
		Play.Click("Pause");
		Vector3 at = bike.transform.position;
		float time = PlayerState.gameTime;
		Play.Run(1f);
		// With timeScale 0, Engine.Frame makes deltaTime 0 and skips FixedUpdate and physics, so
		// neither the position nor the game time moves.
		Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
		Assert.Equal((at, time), (bike.transform.position, PlayerState.gameTime));
		// Mute is stored as Sounds 0 and outlives the level. After Quit and a new level, the pause
		// menu offers Unmute, and Continue keeps the volume at 0.
		Play.Click("Mute");
		Assert.Equal(0, PlayerPrefs.GetInt("Sounds", 1));
		Play.Click("Continue");
		Play.Run(0.5f);
		Assert.Equal((1f, 0f), (Time.timeScale, AudioListener.volume));
		Assert.NotEqual(at, bike.transform.position);
		Play.Click("Pause");
		Play.Click("Restart");
		Assert.Equal(PlayerState.startPos, bike.transform.position);
		Engine.Frame();
		Assert.True(Play.Shows("3"));
		Play.Click("Pause");
		Play.Click("Quit");
		Assert.Equal("BikeSelection", Application.loadedLevelName);
		Level.Build("city");
		Engine.Start();
		Play.Click("Pause");
		Assert.True(Play.Shows("Unmute"));
	}

	[Fact]
	public void FullUpgradesGiveTheBikeItsFullStats()
	{
		Play.Build();
		PlayerPrefs.SetString("bikePerformance0", "6\n3\n5\n4");
		MyController bike = Play.Race();
		Assert.Equal((75f, 50f, 2500f), (bike.EngineTorque, bike.MaxRPMTorque, bike.maxTyreMeters));
		Assert.Equal(0.2f, bike.LeanSpeed, 5);
		Assert.Equal(1.1f, bike.rearWheel.forwardFriction.multiplier, 5);
	}

	private class Listener : ResetGameListener
	{
		public int calls;

		public void ResetTriggered()
		{
			calls++;
		}
	}

	[Fact]
	public void ExtendTimeAddsThirtySecondsAndResetCallsEveryListener()
	{
		Level level = Play.Build();
		Engine.Start();
		PlayerState.ExtendTime();
		// ExtendTime adds 30 s to the starting 33.5 s. ResetState brings it back to 33.5 and calls
		// the registered listener once.
		Assert.Equal(63.5f, PlayerState.gameTime);
		var listener = new Listener();
		PlayerState.AddResetListener(listener);
		PlayerState.ResetState();
		Assert.Equal((1, 33.5f), (listener.calls, PlayerState.gameTime));
		var listeners = (List<ResetGameListener>)typeof(PlayerState).GetField("resetListeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Assert.Contains(level.tyreReset, listeners);
	}

	[Fact]
	public void SpaceOrThreeFingersToggleFpsAndRightShiftDropsTheRider()
	{
		Play.Build();
		MyController bike = Play.Race();
		Input.keysDown.Add("space");
		Play.Run(1f);
		// Space turns the FPS readout on. Each frame lasts 0.02 s, so it reads 1 / 0.02 = 50.
		Assert.True(Play.Shows("Checkpoints: 0\nCoins: 0\n\nFPS: 50 "));
		Play.Click("Pause");
		Play.Click("Continue");
		Play.Run(0.6f);
		Assert.Matches(@"FPS: \d+ $", GUI.shown.First(s => s.text.StartsWith("Checkpoints")).text);
		// Three touches at once switch the readout off again.
		for (int i = 0; i < 3; i++) {
			Input.touches.Add(new Touch());
		}
		Play.Run(0.5f);
		Assert.False(bike.showFPS);
		Input.touches.Clear();
		Input.keysDown.Add("RightShift");
		Engine.Frame();
		Assert.True(bike.controlLost);
	}

	[Fact]
	public void CentreOfMassFollowsTheChosenTransform()
	{
		Play.Reset("test");
		var body = new GameObject("Body");
		body.AddComponent<Rigidbody>();
		FlipTestScript flip = body.AddComponent<FlipTestScript>();
		flip.centerOfMass = new GameObject("Balance").transform;
		flip.centerOfMass.parent = body.transform;
		flip.centerOfMass.localPosition = new Vector3(0f, -0.3f, 0.2f);
		Engine.Start();
		Engine.Frame();
		Assert.Equal(flip.centerOfMass.localPosition, body.rigidbody.centerOfMass);
	}

	[Fact]
	public void WheelModelSitsOnTheGroundTurnsAndLeavesSlipMarks()
	{
		Play.Reset("test");
		Level.Ground("Road", 0f, -10f, 10f);
		var axle = new GameObject("Axle");
		axle.transform.position = new Vector3(0f, 0.4f, 0f);
		WheelCollider collider = axle.AddComponent<WheelCollider>();
		collider.radius = 0.3f;
		collider.suspensionDistance = 0.2f;
		collider.rpm = 100f;
		collider.steerAngle = 30f;
		var slip = new GameObject("Slip") { tag = "Slip" };
		slip.SetActive(false);
		WheelAlignment wheel = new GameObject("Wheel").AddComponent<WheelAlignment>();
		wheel.CorrespondingCollider = collider;
		wheel.SlipPrefab = slip;
		Engine.Start();
		Engine.Frame();
		// Axle 0.4 m up, ground top at 0, radius 0.3: the model rests with its centre at 0.3,
		// touching the ground.
		Play.Near(new Vector3(0f, 0.3f, 0f), wheel.transform.position);
		Assert.Equal(30f, wheel.transform.rotation.eulerAngles.y, 3);
		// 100 rpm is 600° per second, so a 0.02 s frame turns the model 12°.
		Assert.Equal(12f, wheel.RotationValue, 4);
		Assert.Null(GameObject.FindWithTag("Slip"));
		// With the axle 5 m up, the model hangs at full travel, 5 − 0.2 = 4.8, and a sideways slip
		// of 2 leaves a mark at the hit point.
		collider.groundHit = new WheelHit { point = new Vector3(1f, 0f, 2f), sidewaysSlip = 2f };
		axle.transform.position = new Vector3(0f, 5f, 0f);
		Engine.Frame();
		Play.Near(new Vector3(0f, 4.8f, 0f), wheel.transform.position);
		Play.Near(new Vector3(1f, 0f, 2f), GameObject.FindWithTag("Slip").transform.position);
	}

	[Fact]
	public void SpringSettingsAreNeverNegativeAndTargetStaysInRange()
	{
		// Both spring types clamp spring and damper to 0 from below and keep the target position
		// within 0..1.
		var spring = new RRJointSpring { spring = -1f, damper = -2f, targetPosition = 1.5f };
		Assert.Equal((0f, 0f, 1f), (spring.spring, spring.damper, spring.targetPosition));
		spring.targetPosition = -0.5f;
		Assert.Equal(0f, spring.targetPosition);
		var source = new JointSpringSource { Spring = -1f, Damper = -2f, TargetPosition = 1.5f };
		Assert.Equal((0f, 0f, 1f), (source.Spring, source.Damper, source.TargetPosition));
		source.TargetPosition = -0.5f;
		Assert.Equal(0f, source.TargetPosition);
	}
}
