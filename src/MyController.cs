/*
 * Drives a physics-based motorbike built from a Rigidbody and two RRWheelCollider wheels. Each
 * fixed step does the following in order. It levels the roll and reads touch, accelerometer or
 * desktop axes into lean, throttle and brake. It turns rear-wheel rpm into engine rpm, gear
 * changes, and motor and brake torque. It sets tyre friction and the lean limit from ground tags
 * and tyre wear. Finally it rolls the body to the lean angle and yaws it as in a banked turn.
 * Records such as top speed, longest wheelie and deepest lean go into the static PlayerState, and
 * ResetPlayer returns everything to the stored start pose.
 */
using System;
using System.Linq;
using UnityEngine;

public class MyController : MonoBehaviour
{
	/// <summary>
	/// When set, FixedUpdate keeps reshaping GearRatios[0] from engine rpm, so first gear acts as a
	/// continuously variable ratio.
	/// </summary>
	public bool HasVariator;
	public float VariatorStartRatio = 2.5f;
	public float VariatorEndRatio = 0.87f;
	public float leanAngle;
	public float MaxLeanAngle = 64f;
	public RRWheelCollider frontWheel;
	public RRWheelCollider rearWheel;
	/// <summary>
	/// Indexed by CurrentGear. Both the rpm taken from the rear wheel and the torque sent to it are
	/// multiplied by the selected entry, primaryRatio and finalDriveRatio.
	/// </summary>
	public float[] GearRatios = new float[]{ 2.266f, 1.631f, 1.3f, 1.09f, 0.96f, 0.885f };
	public float upShiftRPM = 10000f;
	public float ShiftTime = 0.25f;
	public float revLimit = 11000f;
	public float throttleCutTime = 0.1f;
	public float downShiftRPM = 3500f;
	public float idleRPM = 2000f;
	public float SoundRPM = 2000f;
	public float SoundRPMMin = 1000f;
	public float SoundRPMFactor = 0.25f;
	public float SoundMax = 1f;
	public float SoundMin = 0.6f;
	public float EngineTorque = 75f;
	public float MaxRPMTorque = 50f;
	public float EngineBraking = 0.1f;
	public float primaryRatio = 2f;
	public float finalDriveRatio = 2.6f;
	public int CurrentGear;
	public float throttle;
	public float brake;
	public float EngineRPM;
	/// <summary>
	/// Time.time of the last gear change. For ShiftTime afterwards no further shift is taken and
	/// rear motor torque is zero.
	/// </summary>
	private float GearWasShifted;
	/// <summary>
	/// Time.time at which rpm last exceeded revLimit. Throttle is forced to zero while less than
	/// throttleCutTime has passed since then.
	/// </summary>
	private float throttleWasCut;
	public float MaxFrontBrakeTorque = 700f;
	public float MaxRearBrakeTorque = 400f;
	public bool controlLost;
	public bool bikeBroke;
	public bool hapticsEnabled = true;
	public float CameraPositionForward = 1f;
	public float CameraPositionUpward = 1f;
	private TouchSenseEffectBundle effectBundle;
	private int previousTouchCount;
	/// <summary>
	/// throttleTriggered and throttleOffTriggered hold the time a press or release began, with zero
	/// meaning none is in progress. throttleBeginLerpValue is the throttle at that moment and is
	/// where the ramp starts.
	/// </summary>
	private float throttleTriggered;
	private float throttleOffTriggered;
	private float throttleBeginLerpValue;
	private TouchSenseIVTEffect effectHigh;
	/// <summary>
	/// Lerp weight for smoothing the lean angle. Start recomputes it as the fixed 1/60 interval
	/// divided by LeanSpeed.
	/// </summary>
	private float LowPassFilterFactor = 0.1666f;
	public float LeanSpeed = 0.2f;
	/// <summary>
	/// Metres travelled so far. CheckTyreGrip uses this to shrink MaxLeanAngle toward zero as it
	/// nears maxTyreMeters.
	/// </summary>
	public float travelledDistance;
	public float maxTyreMeters = 2500f;
	private static float AccelerometerUpdateInterval = 1.0f / 60.0f;
	public bool wheelie;
	public float wheelieStartDistance;
	public float wheelieStartTime;
	public float wheelieStopTime;
	public float stoppieStartDistance;
	public Transform centerOfMass;
	public AudioSource GearChangeSound;
	public AudioSource SkidSound;
	public AudioSource GrassSkidSound;
	public bool HapticsPaused;
	public float rotationalSpeed;
	public bool showFPS;
	/// <summary>
	/// Rows are BikeType and columns are the surface index from GetGripArrayIndexFromTag: 0 Road, 1
	/// Wet Road, 2 untagged or other, 3 Wet. The entry becomes the tyre friction multiplier.
	/// </summary>
	private float[,] frictionFactors = new [,] {
		{ 1.1f, 0.9f, 0.7f, 0.6f, 0.2f, 0.1f },
		{ 1.0f, 0.9f, 0.9f, 0.8f, 0.2f, 0.1f },
		{ 1.35f, 1.0f, 0.7f, 0.6f, 0.2f, 0.1f },
		{ 2.0f, 0.8f, 0.6f, 0.5f, 0.2f, 0.1f },
	};
	/// <summary>
	/// Rows are BikeType. Columns give the top upgrade level for engine torque, lean speed, grip
	/// and tyre life, in the order CalculatedBikeStats reads the saved levels.
	/// </summary>
	private int[,] maxPerformanceLevels = new int[,] {
		{    	6,     	3,     		5,			4		},
		{    	6,     	3,     		5,			4		},
		{    	6,     	3,     		5,			4		},
		{    	6,     	3,     		5,			4		}
	};
	/// <summary>
	/// How much each missing upgrade level costs, per column of maxPerformanceLevels.
	/// </summary>
	private float[,] performanceFactors = new float[,] {
		{    	0.5f,     	0.04f,     	0.02f,  100		},
		{    	0.5f,     	0.04f,     	0.02f,  100		},
		{    	1.0f,     	0.04f,     	0.02f,  100		},
		{    	1.5f,     	0.04f,     	0.02f,  100		}
	};
	public int BikeType;
	/// <summary>
	/// Added to every tyre friction multiplier. It is zero or negative and comes from the grip
	/// upgrade level.
	/// </summary>
	private float frictionPenalty;
	private bool rearWheelInGround;
	private bool frontWheelInGround;

	/// <summary>
	/// Reads the saved upgrade levels for the current BikeType as four newline-separated numbers,
	/// then shifts each stat by the levels still missing times its factor. With no saved entry and
	/// BikeType 0, all levels are 0. EngineTorque drops by 6 × 0.5 = 3 to 72 and MaxRPMTorque to
	/// 47. LeanSpeed rises by 3 × 0.04 to 0.32 and maxTyreMeters drops by 4 × 100 to 2100.
	/// frictionPenalty becomes -5 × 0.02 = -0.1. It adjusts the current field values, so a second
	/// call would shift them again.
	/// </summary>
	private void CalculatedBikeStats()
	{
		string performanceStr = PlayerPrefs.GetString("bikePerformance" + System.Convert.ToString(BikeType), "0\n0\n0\n0");
		string[] perfTokens = performanceStr.Split(new char[] { '\n' });

		EngineTorque -= (maxPerformanceLevels[BikeType, 0] - float.Parse(perfTokens[0])) * performanceFactors[BikeType, 0];
		MaxRPMTorque -= (maxPerformanceLevels[BikeType, 0] - float.Parse(perfTokens[0])) * performanceFactors[BikeType, 0];

		LeanSpeed += (maxPerformanceLevels[BikeType, 1] - float.Parse(perfTokens[1])) * performanceFactors[BikeType, 1];

		maxTyreMeters -= (maxPerformanceLevels[BikeType, 3] - float.Parse(perfTokens[3])) * performanceFactors[BikeType, 3];

		frictionPenalty = -(maxPerformanceLevels[BikeType, 2] - float.Parse(perfTokens[2])) * performanceFactors[BikeType, 2];
	}
    
	private void Start()
	{
		this.EngineRPM = 0f;
		this.throttle = 0f;
		this.brake = 0f;
				
		BikeType = PlayerPrefs.GetInt("selectedBike", 0);
		// Must come after BikeType is read, since every table lookup in it is indexed by BikeType.
		CalculatedBikeStats();

		// Must follow CalculatedBikeStats because it uses the adjusted LeanSpeed. With 0.32 the
		// factor is about 0.052, and a larger LeanSpeed makes the lean follow input more slowly.
		LowPassFilterFactor = AccelerometerUpdateInterval / LeanSpeed;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if (centerOfMass != null) {
			this.GetComponent<Rigidbody>().centerOfMass = centerOfMass.localPosition;
		}
		// haptics are only supported on Android.
		if (Application.platform != RuntimePlatform.Android) {
			hapticsEnabled = false;
		} 
		if (hapticsEnabled) {
			// If the effect bundle cannot be created, haptics are switched off so PlayHaptics
			// never uses the effect.
			try {
				effectBundle = new TouchSenseEffectBundle("pulses");
				effectHigh = effectBundle.getEffect("High");
			} catch (Exception e) {
				Debug.Log (e.ToString());
				hapticsEnabled = false;
			}
		}
	}
    
    private void ShiftGears()
    {
		// Gear changes are spaced at least ShiftTime apart.
		if (Time.time - GearWasShifted < ShiftTime) {
            return;
        }
		if (EngineRPM >= this.upShiftRPM) {
			// An upshift is held back in top gear and while the grounded rear tyre's forward slip
			// is above 0.4. A downshift happens at or below downShiftRPM, down to gear 0.
			bool canShift = true;
			if (rearWheel.isGrounded) {
				RRWheelHit groundHit;
				rearWheel.GetGroundHit(out groundHit);
				if (groundHit.forwardSlip > 0.4) {
					canShift = false;
				}
			}
			if ((CurrentGear < this.GearRatios.Length - 1) && canShift) {
				CurrentGear++;
				GearChangeSound.Play();
				GearWasShifted = Time.time;
			}
        } else if (EngineRPM <= this.downShiftRPM) {
            if (CurrentGear > 0) {
                CurrentGear--;
				GearChangeSound.Play();
				GearWasShifted = Time.time;
            }
        }
    }
    
    private int CheckInputState()
    {
        int inputState= 0;
        for (int i = 0; i < Input.touchCount; i++)
        {
            // A right-half touch sets 1 and a left-half touch sets 2, however many fingers, so 3
            // means both. A touch exactly on the middle sets nothing.
            if (Input.GetTouch(i).position.x > Screen.width / 2.0f) {
                inputState = inputState | 1;
            }
            if (Input.GetTouch(i).position.x < Screen.width / 2.0f) {
                inputState = inputState | 2;
            }
        }
        
        return inputState;
    }
    
    private void Update()
    {
		PlayHaptics();
    }
    
    void OnCollisionEnter(Collision collision)
    {
		// Only impacts faster than 10 m/s count. bikeBroke is set only when this impact is what
		// takes control away, not when control was already lost.
		if (collision.relativeVelocity.magnitude > 10.0f) {
			if (!controlLost) {
				bikeBroke = true;
			}
			controlLost = true;
		}
    }
    
    /// <summary>
    /// Gates top-speed records in FixedUpdate.
    /// </summary>
    public bool IsPositionValid() {
        // bike is on a different plane. after a crash.
        if (transform.position.y < -0.01f) {
            return false;
        }
        // bike is falling down from the ramp.
        if (Application.loadedLevelName == "coast") {
            if (transform.position.y < 1.99f) {
                return false;
            }
        }
        return true;
    }
    
    
    private void FixedUpdate()
    {
        // Top speed is only recorded while the run is live and IsPositionValid accepts the bike's
        // position.
        if (gameOn()) {
			if (GetComponent<Rigidbody>().velocity.magnitude > PlayerState.topSpeed && IsPositionValid() == true) {
                PlayerState.topSpeed = GetComponent<Rigidbody>().velocity.magnitude;
            }
        }
		// Distance is added from speed every step, before the start and after a crash too, so tyre
		// wear builds up the whole time.
		travelledDistance = travelledDistance + GetComponent<Rigidbody>().velocity.magnitude * Time.deltaTime;
        
        if (HasVariator) {
            // Moves GearRatios[0] halfway toward a target that falls linearly from
            // VariatorStartRatio at idleRPM to VariatorEndRatio at revLimit. At 2000 rpm with the
            // ratio at 2.266 it becomes (2.5 + 2.266) / 2 = 2.383. Repeated steps at a steady rpm
            // converge on the target.
            GearRatios[0] = (((VariatorEndRatio - VariatorStartRatio) / (revLimit - idleRPM)) * (EngineRPM - idleRPM) + VariatorStartRatio + GearRatios[0]) / 2.0f;
        }

        // level the roll before the lean angle is applied.
		if (!controlLost) {
			// CheckLeanAngle later rotates about z by leanAngle. Zeroing z first makes the roll
			// equal leanAngle each step instead of adding up.
			transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, 0f);
		}

		// The order matters. Input sets throttle and brake, CalculateTyreTorques turns them into
		// wheel torque, CheckTyreGrip sets MaxLeanAngle, and CheckLeanAngle then tests leanAngle
		// against that new limit.
		HandlePlayerInput();
		CalculateTyreTorques();
		CheckTyreGrip();
		CheckLeanAngle();
		UpdateSounds();

		// restrict rotation to the pitch axis and drop sideways velocity.
        if (!controlLost) {
			// sideVector is the bike's lateral axis, the only axis angular velocity may keep.
			var sideVector = Vector3.Cross(transform.forward, transform.up).normalized;
			var verticalVector = Vector3.Project(GetComponent<Rigidbody>().velocity, transform.up);
			var forwardVector = Vector3.Project(GetComponent<Rigidbody>().velocity, transform.forward);
			GetComponent<Rigidbody>().angularVelocity = Vector3.Project(GetComponent<Rigidbody>().angularVelocity, sideVector);            
            GetComponent<Rigidbody>().velocity = verticalVector + forwardVector;
        }

		if (frontWheel.isGrounded && rearWheel.isGrounded && !controlLost) {
			float speed = GetComponent<Rigidbody>().velocity.magnitude;
			// No yaw is applied below 0.5 m/s or within ±0.5° of upright, which also keeps the
			// division by speed away from zero.
			if (speed > 0.5f) {
				if (leanAngle >= 0.5f || leanAngle <= -0.5f) {
					// Yaw rate of a balanced turn, g·tan(lean)/speed, capped at half the speed
					// either way. At 30° and 10 m/s it is 9.81 × 0.577 / 10 ≈ 0.57 rad/s, under
					// the cap of 5. It is then applied as a negated yaw in degrees.
					rotationalSpeed = Physics.gravity.magnitude * (float)Math.Tan (leanAngle * Mathf.Deg2Rad) / speed;
					if (rotationalSpeed > 0f) {
						rotationalSpeed = Mathf.Min (speed / 2f, rotationalSpeed);
					}
					if (rotationalSpeed < 0f) {
						rotationalSpeed = Mathf.Max (-speed / 2f, rotationalSpeed);
					}
					transform.Rotate (new Vector3 (0f, -rotationalSpeed * Time.deltaTime * Mathf.Rad2Deg, 0f));
				}
			}
		}

		// stop the bike if it doesn't move.
		if (brake > 0f) {
			if (GetComponent<Rigidbody>().velocity.magnitude < 1.25) {
				frontWheel.setToRest();
				rearWheel.setToRest();
			}
		}

		HandleResetInput ();
		// Stored after HandleResetInput so the next step can tell a change in finger count from
		// fingers still held.
		this.previousTouchCount = Input.touchCount;
    }

    private void UpdateSounds()
    {
        // Pitch is 1 at SoundRPM and rises by SoundRPMFactor per 1000 rpm, with rpm floored at
        // SoundRPMMin. So 10000 rpm gives 8000 × 0.00025 + 1 = 3, and anything below 1000 rpm
        // gives 0.75. Volume goes from SoundMin at closed throttle to SoundMax at full.
        this.GetComponent<AudioSource>().pitch = (Mathf.Max(EngineRPM, SoundRPMMin) - SoundRPM) * (SoundRPMFactor / 1000f) + 1f;
        this.GetComponent<AudioSource>().volume = Mathf.Lerp(SoundMin, SoundMax, throttle);
    }
    
    /// <summary>
    /// The run counts as live until control is lost or the PlayerState countdown goes below zero.
    /// </summary>
    private bool gameOn() {
        if (controlLost || PlayerState.gameTime < 0f) {
            return false;
        }
        return true;
    }
    
    
    private void CalculateTyreTorques()
    {
        // Engine rpm follows the rear wheel through the whole gear train. For example, 300 wheel
        // rpm in first gear gives 300 × 2.266 × 2 × 2.6 ≈ 3535.
        EngineRPM = rearWheel.rpm * GearRatios[CurrentGear] * (primaryRatio * finalDriveRatio);
        if (EngineRPM > revLimit) {
            throttleWasCut = Time.time;
        }
        bool isZeroGear = false;
        // In first gear the engine never reads below idle. The flag then zeroes the torque unless
        // throttle is at least 0.01.
        if (EngineRPM < idleRPM && CurrentGear == 0) {
            EngineRPM = idleRPM;
            isZeroGear = true;
        }
        if (Time.time - throttleWasCut < throttleCutTime) { 
            throttle = 0f;
        }
        // Shifting happens after the rpm is known and before torque is computed, so torque uses
        // the new gear. A fresh shift also zeroes the torque below through GearWasShifted.
        ShiftGears();
        float currentTorque = 0f;
		// Torque rises linearly from 0 at 0 rpm to EngineTorque at half of upShiftRPM, then runs
		// linearly toward MaxRPMTorque at upShiftRPM. With the defaults, 7500 rpm gives (50 − 75)
		// / 5000 × 2500 + 75 = 62.5.
		if (EngineRPM <= upShiftRPM / 2f) {
			currentTorque = (EngineRPM / (upShiftRPM / 2f)) * EngineTorque;
		} else {
			float threshold = upShiftRPM/2f;
			currentTorque = ((MaxRPMTorque - EngineTorque) / (upShiftRPM - threshold) * (EngineRPM - threshold)) + EngineTorque;
		}
        float brakingTorque = -currentTorque * EngineBraking;
		// Throttle blends geared drive torque with engine braking. Engine braking is a negative
		// fraction EngineBraking of the ungeared torque, so at throttle 0 the wheel gets only
		// that.
		float torque = ((currentTorque * GearRatios[CurrentGear]) * (primaryRatio * finalDriveRatio)) * throttle + (1f - throttle) * brakingTorque;
        if ((isZeroGear && (throttle < 0.01f)) || (Time.time - GearWasShifted < ShiftTime)) {
            torque = 0f;
        }
        
		// Brake input scales directly into each wheel's maximum brake torque, apart from any
		// engine torque.
		frontWheel.brakeTorque = MaxFrontBrakeTorque * brake;
		rearWheel.brakeTorque = MaxRearBrakeTorque * brake;
		rearWheel.motorTorque = torque;  
    }

    private void PlayHaptics()
    {
		// Runs once per frame from Update, while the physics runs in FixedUpdate. The effect plays
		// while the lean is near the limit and haptics are not paused.
		if (hapticsEnabled == true) {
			if (AreTyresOnLimit() == true && HapticsPaused == false) {
				effectHigh.play();
			} else {
				effectHigh.stop();
			}
		}
    }
    
    public bool AreTyresOnLimit() {
        // On the limit means within 3 degrees of MaxLeanAngle. CheckLeanAngle only takes control
        // away once the lean passes MaxLeanAngle itself.
        if (Math.Abs(leanAngle) > MaxLeanAngle - 3.0f) {
            return true;
        }
        return false;
    }
    
    private int GetGripArrayIndexFromTag(string tag)
    {
        // Maps a ground tag to a column of frictionFactors. An empty tag falls to the default
        // column 2.
        switch (tag) 
            {
                case "Road": return 0;
                case "Wet Road": return 1;
                case "Wet": return 3;
                case "Untagged":
                default:  return 2;
            }
    }
    
    private bool IsInGrass(string tag)
    {
        // Every surface other than Road and Wet Road, including untagged ones, counts as grass for
        // the skid sound.
        switch (tag) 
            {
                case "Road": return false;
                case "Wet Road":  return false;
                default:  return true;
            }
    }
    
    private void CheckTyreGrip()
    {
        string tyreTag = string.Empty;
		frontWheelInGround = false;
		rearWheelInGround = false;
        RRWheelHit tyreHit;
        float forwardSlip = 0f;
        bool isTyreInGrass = false;
        
        if (controlLost) {
            frontWheel.disableForce = true;
            rearWheel.disableForce = true;
        }

		// If the hit has no collider, the tag stays empty and the multiplier comes from column 2.
		frontWheelInGround = frontWheel.GetGroundHit(out tyreHit);
        if (tyreHit.collider != null) {
            tyreTag = tyreHit.collider.tag;
            forwardSlip = Math.Abs(tyreHit.forwardSlip);
            isTyreInGrass = IsInGrass(tyreTag);
        }
        float tyreMultiplier = frictionFactors[BikeType, GetGripArrayIndexFromTag(tyreTag)] + frictionPenalty;
        frontWheel.forwardFriction.multiplier = tyreMultiplier;
        frontWheel.sidewaysFriction.multiplier = tyreMultiplier;

		rearWheelInGround = rearWheel.GetGroundHit(out tyreHit);
        // Cleared so a rear hit without a collider does not reuse the front wheel's tag.
        tyreTag = string.Empty;
        if (tyreHit.collider != null) {
            tyreTag = tyreHit.collider.tag;
            // forwardSlip keeps the larger absolute slip of the two wheels, and grass is reported
            // if either wheel is on it.
            forwardSlip = Math.Max(forwardSlip, Math.Abs(tyreHit.forwardSlip));
            if (!isTyreInGrass) {
                isTyreInGrass = IsInGrass(tyreTag);
            }
        }
        float rearTyreMultiplier = frictionFactors[BikeType, GetGripArrayIndexFromTag(tyreTag)] + frictionPenalty;
        rearWheel.forwardFriction.multiplier = rearTyreMultiplier;
        rearWheel.sidewaysFriction.multiplier = rearTyreMultiplier;
        
        // The lean limit is the friction angle of the grippier tyre, scaled down linearly with
        // tyre wear and floored at 4°. For BikeType 0 on Road, 1.1 − 0.1 = 1.0 gives atan(1) =
        // 45°, which is 22.5° halfway through 2100 tyre metres. Past maxTyreMeters the scaled
        // value goes negative and the floor applies.
        MaxLeanAngle = Mathf.Rad2Deg * Mathf.Atan(Mathf.Max(tyreMultiplier, rearTyreMultiplier)) * (1f - travelledDistance / maxTyreMeters);
        MaxLeanAngle = Mathf.Max(MaxLeanAngle, 4f);

        float skidVolume = 0f;
        float skidSoundTreshold = 0.2f;
        // Skid volume follows the larger slip capped at 1, eased by SmoothStep and scaled by 0.2.
        // Only the sound for the current surface plays and the other is muted. Pitch uses the
        // weaker tyre's multiplier and reaches 1 at 0.9 on grass and at 1.6 on road.
        if (SkidSound && forwardSlip > 0f) {
            skidVolume = Math.Min(forwardSlip, 1f);
        }
        
        if (isTyreInGrass) {
            float skidPitch = Mathf.Min(tyreMultiplier, rearTyreMultiplier);
            skidPitch = Mathf.Min(1f, skidPitch / 0.9f);
            GrassSkidSound.pitch = Mathf.SmoothStep(0f, 1f, skidPitch);
            GrassSkidSound.volume = Mathf.SmoothStep(0f, 1f, skidVolume) * skidSoundTreshold;
            SkidSound.volume = 0f;
        } else {
            float skidPitch = Mathf.Min(tyreMultiplier, rearTyreMultiplier);
            skidPitch = Mathf.Min(1f, skidPitch / 1.6f);
            SkidSound.pitch = Mathf.SmoothStep(0f, 1f, skidPitch);
            SkidSound.volume = Mathf.SmoothStep(0f, 1f, skidVolume) * skidSoundTreshold;
            GrassSkidSound.volume = 0f;
        }
        
		// A wheelie begins when the front leaves the ground while the rear is down, and ends when
		// the rear leaves or the front lands. Its length is recorded only if the run is live, it
		// lasted over 0.7 s, and it beats PlayerState.wheelie.
		if (!frontWheelInGround && rearWheelInGround && !wheelie) {
            wheelieStartDistance = travelledDistance;
            wheelie = true;
			wheelieStartTime = Time.time;
			wheelieStopTime = 0f;
        }
        if (wheelie) {
			if (!rearWheelInGround || frontWheelInGround) {
                wheelie = false;
				wheelieStopTime = Time.time;

				// wheelie is already false here, so IsWheelieValid measures stop time minus start
				// time.
				if (gameOn() && IsWheelieValid() && PlayerState.wheelie < (wheelieStopTime - wheelieStartTime)) {
					PlayerState.wheelie = wheelieStopTime - wheelieStartTime;
                }
            }
        }
    }
    
	public bool IsWheelieValid() {
		if (GetCurrentWheelieSeconds () > 0.7f) {
			return true;
		}
		return false;
	}
    
	public bool DisplayWheelieValue() {
		if (wheelie) {
			return true;
		}
		// After a wheelie ends, its value stays visible for 2 seconds. wheelieStopTime is 0 while
		// one is running, so this test fails then.
		if (wheelieStartTime < wheelieStopTime && Time.time < wheelieStopTime + 2.0f) {
			return true;
		}
		return false;

	}

	/// <summary>
	/// During a wheelie this returns the time so far; afterwards it returns the length of the last
	/// one.
	/// </summary>
	public float GetCurrentWheelieSeconds() {
		if (wheelie) {
			return Time.time - wheelieStartTime;
        }
		return wheelieStopTime - wheelieStartTime;
 	}
    
    private void CheckLeanAngle() {
        // In the editor the lean is clamped to 3° inside the limit, so leaning alone never passes
        // MaxLeanAngle there. On every other platform the lean is not clamped.
        if (Application.platform == RuntimePlatform.WindowsEditor) {
            if (leanAngle > 0f && leanAngle > MaxLeanAngle  - 3.0f) {
                leanAngle = MaxLeanAngle - 3.0f;
            }
            if (leanAngle < 0f && Mathf.Abs(leanAngle) > MaxLeanAngle  - 3.0f) {
                leanAngle = -MaxLeanAngle + 3.0f;
            }
        }
        
		if (!controlLost) {
			// Rolls the body by leanAngle about its forward axis, on top of the roll FixedUpdate
			// zeroed earlier this step.
			transform.Rotate (new Vector3(0f, 0f, leanAngle));
		}

        // Once set, controlLost stays true until ResetPlayer, and the centre of mass moves to the
        // body's local origin.
        if (!controlLost && Mathf.Abs(leanAngle) > MaxLeanAngle) {
            controlLost = true;
            
            if (centerOfMass != null) {
                this.GetComponent<Rigidbody>().centerOfMass = Vector3.zero;
            }
        }
    }
    
    private void HandlePlayerInput()
    {
		// Before the start the bike is held upright with full brake.
		if (PlayerState.gameStarted == false) {
			leanAngle = 0f;
			brake = 1.0f;
			return;
		}
		float previousLeanAngle = leanAngle;
		float throttleLerpRate = 4.0f;

        if (Application.platform != RuntimePlatform.WindowsEditor) {
			// Lean in degrees from the device tilt, atan(x / y) of the accelerometer, smoothed
			// with LowPassFilterFactor.
			float value = Mathf.Rad2Deg * Mathf.Atan((Input.acceleration.x / Input.acceleration.y));
			leanAngle = Mathf.Lerp(leanAngle, value, LowPassFilterFactor);

            // Throttle ramps by Lerp over 1 / throttleLerpRate = 0.25 s, starting from its value
            // when the press or release began. Lerp clamps, so it stays at the target afterwards.
            // Brake is all or nothing.
            switch (CheckInputState() ) {
                    default:
                          // release.
                          if (throttleOffTriggered == 0f) {
                              throttleOffTriggered = Time.time;
                              throttleBeginLerpValue = throttle;
                          }
                          throttleTriggered = 0f;
						throttle = Mathf.Lerp(throttleBeginLerpValue, 0f, throttleLerpRate * (Time.time - throttleOffTriggered));
                          brake = 0f; 
                          break;
                          
                    case 1:      
                          // right throttle
                          if (throttleTriggered == 0f) {
                              throttleTriggered = Time.time;
                              throttleBeginLerpValue = throttle;
                          }
                          throttleOffTriggered = 0f;
						throttle = Mathf.Lerp(throttleBeginLerpValue, 1f, throttleLerpRate * (Time.time - throttleTriggered));
                          brake = 0f; 
                          break;
                          
                    case 2:
                          // left brake
                          throttleTriggered = 0f;
                          throttleOffTriggered = 0f;
                          throttle = 0f;
                          this.brake = 1f;  
                          
                          break;
                          
                    case 3:
                          // throttle & brake:
                          if (throttleTriggered == 0f) {
                              throttleTriggered = Time.time;
                              throttleBeginLerpValue = throttle;
                          }
                          throttleOffTriggered = 0f;
						throttle = Mathf.Lerp(throttleBeginLerpValue, 1f, throttleLerpRate * (Time.time - throttleTriggered));
                          brake = 1f; 
                          break;
            } 
        } else {
            // test on desktop
			float lean = -Input.GetAxis("Horizontal") * 64f;
			leanAngle = Mathf.Lerp(leanAngle, lean, LowPassFilterFactor);
            throttle = Input.GetAxis("Vertical") > 0f ? Input.GetAxis("Vertical") : 0f;
            brake = Input.GetAxis("Vertical") < 0f ? 1f: 0f;
        }

        if (gameOn()) {
            // The deepest lean is recorded on the step where the lean starts to fall back, using
            // the previous, larger value.
            if (Mathf.Abs(previousLeanAngle) > Mathf.Abs(leanAngle) && Mathf.Abs(previousLeanAngle) > PlayerState.maxLeanAngle) {
                PlayerState.maxLeanAngle = Mathf.Abs(previousLeanAngle);
            }
        }

    }
    
    /// <summary>
    /// Called after the bike is moved to its start pose, so each wheel's stored previous position
    /// is cleared along with its state.
    /// </summary>
    private void ResetTyres() {
        frontWheel.resetPreviousPosition();
        rearWheel.resetPreviousPosition();
        frontWheel.enableNormalState();
        rearWheel.enableNormalState();
    }

	private void HandleResetInput() {
		// Finger counts trigger only on the step the count changes, so holding three fingers
		// toggles the FPS display once. RightShift takes control away.
		if (Input.GetKeyDown ("space") || (Input.touchCount == 3 && Input.touchCount != previousTouchCount)) {
			showFPS = !showFPS;
		} else if (Input.GetKeyDown("return") || (Input.touchCount >= 4 && Input.touchCount != previousTouchCount)) {
		} else if (Input.GetKeyDown (KeyCode.RightShift)) {
			// while playing
			controlLost = true;
		}
	}
    
    public void ResetPlayer() {
        // ResetState runs first, clearing the stats and calling its listeners. Then the bike is
        // moved back to the start pose stored in PlayerState.
        PlayerState.ResetState();
		HapticsPaused = false;
		GetComponent<Rigidbody>().angularVelocity = new Vector3(0f, 0f, 0f);
		GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
        if (centerOfMass != null) {
            this.GetComponent<Rigidbody>().centerOfMass = this.centerOfMass.localPosition;
        }
        this.EngineRPM = 0f;
        this.throttle = 0f;
        this.brake = 0f;
        this.CurrentGear = 0;
        this.travelledDistance = 0f;
        this.controlLost = false;
        this.bikeBroke = false;
		this.leanAngle = 0f;
        transform.position = PlayerState.startPos;
		transform.rotation = PlayerState.startRotation;
        ResetTyres();
    }
}
