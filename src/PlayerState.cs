/*
 * Keeps match state in static fields shared by all scripts. These include a countdown that Update
 * lowers every frame, run records that MyController writes, and coins. ResetState restores the
 * starting values and calls every registered ResetGameListener. AddCoins banks the run's coins in
 * PlayerPrefs once per run.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp;

public class PlayerState: MonoBehaviour {
	public static int currentCheckpoint;
	public static int currentLap;
	public static float gameTime = 34;
	public static Vector3 startPos;
	public static Quaternion startRotation;
	public static int money;
	public static int totalCheckpoints;
	public static float wheelie;
	public static float stoppie;
	public static float topSpeed;
	public static float maxLeanAngle;
	public static bool coinsAdded;

	public static bool gameStarted;
	private static List<ResetGameListener> resetListeners; 

	private static int currentCoins;

	/// <summary>
	/// The listener list is created here, so AddResetListener and ResetState must not run before
	/// this Awake.
	/// </summary>
	void Awake () {
		resetListeners = new List<ResetGameListener>();
		ResetState ();
	}

    void Start()
    {   
    }

	public static void AddResetListener(ResetGameListener listener) {
		resetListeners.Add (listener);
	}

	public static void ExtendTime() {
		gameTime += 30f;
	}

	/// <summary>
	/// Each award grows with the square of the record: 1000 coins at 64°, 69 m/s or 5 s, and 250 at
	/// half of each.
	/// </summary>
	public static int GetLeanAngleCoins() {
		return (int)Mathf.Round(maxLeanAngle * maxLeanAngle / (64 * 64) * 1000f); 
	}

	public static int GetTopSpeedCoins() {
		return (int)Mathf.Round(topSpeed * topSpeed / (69 * 69) * 1000f);
	}

	public static int GetWheelieCoins() {
		return (int)Mathf.Round(wheelie * wheelie / (5 * 5) * 1000f);
	}

	public static int GetTotalCoins() {
		return money + GetLeanAngleCoins () + GetTopSpeedCoins () + GetWheelieCoins ();
	}

	/// <summary>
	/// coinsAdded keeps repeated calls from banking twice; later calls return the stored total. The
	/// level record keeps the largest totalCheckpoints.
	/// </summary>
	public static int AddCoins() {
		if (!coinsAdded) {
			currentCoins = PlayerPrefs.GetInt ("coins", 0) + GetTotalCoins ();
			PlayerPrefs.SetInt ("coins", currentCoins);

			int record = PlayerPrefs.GetInt ("record_" + Application.loadedLevelName, 0);
			if (totalCheckpoints > record) {
				PlayerPrefs.SetInt ("record_" + Application.loadedLevelName, totalCheckpoints);
			}
			coinsAdded = true;
		}
		return currentCoins;
	}

	public static void ResetState() {
		gameStarted = false;
		gameTime = 33.5f;
		coinsAdded = false;
		currentCheckpoint = 0;
		currentLap = 1;
		totalCheckpoints = 0;
		wheelie = 0f;
		stoppie = 0f;
		topSpeed = 0f;
		maxLeanAngle = 0f;
		money = 0;

		foreach (ResetGameListener listener in resetListeners) {
			listener.ResetTriggered();
		}
	}
    
    // Update is called once per frame
    void Update()
    {
		gameTime -= Time.deltaTime;
    }
}
