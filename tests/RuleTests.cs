/*
 * Checks the game rules end to end: each test builds a level through Play, starts the race and
 * steps frames with scripted input. Results are read from the bike, PlayerState, PlayerPrefs or
 * the texts GUI recorded. Changes to the spawner or prefs are made before Play.Race starts the
 * level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: sounds, coins, gears, wear, game-over reasons, wheelies, upgrades.</summary>
public class RuleTests
{
	[Fact]
	public void SkidSoundFollowsGrassUnderEitherTyre()
	{
		Play.Build();
		// The level's road is switched off and separate road and grass pieces are placed, so grass
		// sits under a tyre at the start.
		GameObject.FindWithTag("Road").SetActive(false);
		Level.Ground("Road", 0f, -100f, 0f);
		BoxCollider front = Level.Ground("Grass", 0f, 0f, 100f);
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		Play.Run(0.2f);
		Assert.True(bike.GrassSkidSound.volume > 0f);
		Assert.Equal(0f, bike.SkidSound.volume);
		// Retagging the same collider swaps the two sounds one frame later.
		front.tag = "Road";
		Engine.Frame();
		Assert.True(bike.SkidSound.volume > 0f);
		Assert.Equal(0f, bike.GrassSkidSound.volume);
	}

	[Fact]
	public void CoinsGrowWithTheSquareOfEachRecordAndAreSavedOnce()
	{
		// The three records give 250, 1000 and 250 coins, and the total of 1507 adds the 7 coins
		// of money.
		Play.Reset("track");
		(PlayerState.maxLeanAngle, PlayerState.topSpeed, PlayerState.wheelie, PlayerState.money) = (32f, 69f, 2.5f, 7);
		Assert.Equal((250, 1000, 250), (PlayerState.GetLeanAngleCoins(), PlayerState.GetTopSpeedCoins(), PlayerState.GetWheelieCoins()));
		Assert.Equal(1507, PlayerState.GetTotalCoins());
		(PlayerState.coinsAdded, PlayerState.totalCheckpoints) = (false, 3);
		// AddCoins adds the total to the saved 10, giving 1517. A second call returns the same sum
		// and the saved coins stay at 1517, while record_track stays 5.
		PlayerPrefs.SetInt("coins", 10);
		PlayerPrefs.SetInt("record_track", 5);
		Assert.Equal(1517, PlayerState.AddCoins());
		Assert.Equal(1517, PlayerState.AddCoins());
		Assert.Equal((1517, 5), (PlayerPrefs.GetInt("coins", 0), PlayerPrefs.GetInt("record_track", 0)));
	}

	[Fact]
	public void GearsShiftAtTheirEngineSpeedsAndTheRevLimitCutsTheThrottle()
	{
		Level level = Play.Build();
		// The variator is set on the first spawner object before the race. Its first ratio starts
		// at 2.5 and must fall below 1 under full throttle.
		level.spawner.objects[0].GetComponent<MyController>().HasVariator = true;
		Physics.gravity = Vector3.zero;
		GameObject.FindWithTag("Road").SetActive(false);
		MyController bike = Play.Race();
		Assert.Equal(2.5f, bike.GearRatios[0], 3);
		Input.axes["Vertical"] = 1f;
		bool cut = false;
		// 250 frames at full throttle must reach gear 5 and hit the rev limit at least once, which
		// shows as a zero throttle.
		for (int i = 0; i < 250; i++) {
			Engine.Frame();
			cut |= bike.throttle == 0f;
		}
		Assert.Equal(5, bike.CurrentGear);
		Assert.True(cut);
		Assert.True(bike.GearRatios[0] < 1f);
		// Full brake drops one gear within 0.2 s, then down to gear 0 within a further 1.2 s.
		Input.axes["Vertical"] = -1f;
		Play.Run(0.2f);
		Assert.Equal(4, bike.CurrentGear);
		Play.Run(1.2f);
		Assert.Equal(0, bike.CurrentGear);
	}

	[Fact]
	public void NoUpshiftWhileTheRearTyreSpins()
	{
		Play.Build();
		MyController bike = Play.Race();
		Input.axes["Vertical"] = 1f;
		// Once the engine reaches upshift speed, rear slip is over 0.4 and the gear is still 0
		// half a second later.
		while (bike.EngineRPM < bike.upShiftRPM) {
			Engine.Frame();
		}
		RRWheelHit hit;
		bike.rearWheel.GetGroundHit(out hit);
		Assert.True(hit.forwardSlip > 0.4f);
		Play.Run(0.5f);
		Assert.Equal(0, bike.CurrentGear);
	}

	[Fact]
	public void WornOutTyresLeaveFourDegreesAndAnEmptyBar()
	{
		Play.Build();
		MyController bike = Play.Race();
		// Twice the tyre life leaves a lean limit of 4 degrees and a zero-width tyre bar fill.
		bike.travelledDistance = 2f * bike.maxTyreMeters;
		Engine.Frame();
		Assert.Equal(4f, bike.MaxLeanAngle);
		Assert.Equal(0f, Play.TyreBar.rect.width);
	}

	/// <summary>
	/// Acts on the bike just after GO, then waits three seconds. A shown text must start with the
	/// reason and a newline; on failure, the message lists every shown text.
	/// </summary>
	private static void GameOver(string level, string reason, System.Action<MyController> end)
	{
		Play.Build(level);
		end(Play.Race());
		Play.Run(3.1f);
		Assert.True(Play.ShowsStart(reason + "\n"), Play.ShowsStart("GAME OVER") + " " + string.Join("|", GUI.shown.Select(s => s.text)));
	}

	[Fact]
	public void GameOverNamesABrokenBikeBeforeTimeOutBeforeAFall()
	{
		GameOver("city", "BIKE BROKE", bike => {
			bike.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, 0f, 11f) });
			PlayerState.gameTime = -1f;
		});
		GameOver("city", "OUT OF TIME", bike => {
			bike.controlLost = true;
			PlayerState.gameTime = -1f;
		});
		GameOver("city", "FELL OFF", bike => {
			// A speed of 9 keeps control, and a speed of 11 after control is lost still reads as a
			// fall.
			bike.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, 0f, 9f) });
			Assert.False(bike.controlLost);
			bike.controlLost = true;
			bike.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, 0f, 11f) });
		});
		GameOver("coast", "GAME OVER", bike => bike.transform.position = new Vector3(0f, 1.9f, 10f));
	}

	[Fact]
	public void OnlyWheeliesOverSevenTenthsWhileTheRaceIsOnSetTheRecord()
	{
		Play.Build();
		GameObject road = GameObject.FindWithTag("Road");
		Level.Ground("Road", 0f, -100f, 0f);
		MyController bike = Play.Race();
		// With the road off, 0.5 s shows no wheelie and the record stays 0, while 1 s shows one
		// and sets about 1. The record is checked 0.04 s after the road returns.
		foreach ((float seconds, float record) in new[] { (0.5f, 0f), (1f, 1f) }) {
			road.SetActive(false);
			Play.Run(seconds);
			Assert.Equal(seconds > 0.7f, Play.ShowsStart("Wheelie"));
			road.SetActive(true);
			Play.Run(0.04f);
			Assert.Equal(record, PlayerState.wheelie, 1);
		}
		// After control is lost, a longer wheelie of 1.5 s must leave the record at 1.
		bike.controlLost = true;
		road.SetActive(false);
		Play.Run(1.5f);
		road.SetActive(true);
		Play.Run(0.04f);
		Assert.Equal(1f, PlayerState.wheelie, 1);
	}

	[Fact]
	public void UpgradeLevelsLowerEachStatByTheLevelsMissing()
	{
		Level level = Play.Build();
		// Four copies fill the spawner so that selected index 3 exists.
		level.spawner.objects = Enumerable.Repeat(level.spawner.objects[0], 4).ToArray();
		PlayerPrefs.SetInt("selectedBike", 3);
		PlayerPrefs.SetString("bikePerformance3", "3\n1\n2\n0");
		MyController bike = Play.Race();
		Assert.Equal((70.5f, 45.5f, 2100f), (bike.EngineTorque, bike.MaxRPMTorque, bike.maxTyreMeters));
		Assert.Equal(0.28f, bike.LeanSpeed, 5);
		Assert.Equal(1.94f, bike.rearWheel.forwardFriction.multiplier, 5);
	}
}
