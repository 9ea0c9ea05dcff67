/*
 * Drives the in-race camera and the on-screen HUD for the object tagged Player. Start finds that
 * object and its MyController, and Update then places this transform at a fixed offset in the
 * player's local frame while averaging a frame rate. OnGUI runs a countdown behind a fade from
 * black, sets PlayerState.gameStarted when the countdown ends, draws the tyre, throttle, brake,
 * speed, lean and gear readouts, and handles pause, restart and quit. When the controller reports
 * lost control or an invalid position, or PlayerState.gameTime drops below zero, it fades to
 * black, lowers the volume and shows the game-over menu. Pausing and the end of a fade-out both
 * work by setting Time.timeScale to zero.
 */
using UnityEngine;
using System;


public class FollowPlayer : MonoBehaviour 
{
	/// <summary>
	/// True while the pause menu is shown; OnGUI offers the Pause button only when this is false,
	/// and the pause menu's mute toggle takes that button's place.
	/// </summary>
	private bool paused = false;	

	/// <summary>
	/// Mirrors the Sounds preference, where 0 means muted; the fade and resume paths check it
	/// before setting AudioListener.volume.
	/// </summary>
	private bool muted = false;
	
	/// <summary>
	/// Seconds of frames averaged before formatedFPS is refreshed.
	/// </summary>
	public float updateInterval = 0.5F;

	/// <summary>
	/// accum sums each frame's instantaneous rate and frames counts the samples; at 60 frames per
	/// second over 0.5 s, accum reaches about 1800 over 30 frames, giving 60.
	/// </summary>
	private float accum;
	private int frames;
	private float timeleft;
	private string formatedFPS;

	/// <summary>
	/// Offsets along the player's forward and up axes; these defaults apply only until GetPlayer
	/// copies the controller's values.
	/// </summary>
	private float CameraPositionForward = 1.0f;
	private float CameraPositionUpward = 1.0f;
	private string muteButtonText = "Mute";

	private GameObject  currentPlayer;
	private MyController controller;

	public Font font;

	/// <summary>
	/// Rebuilt on each OnGUI pass that gets past the end-condition check; the game-over menu is
	/// drawn before that point, so it uses the style from the last HUD pass.
	/// </summary>
	private GUIStyle myButtonStyle = null;

	private int scaledFontSize;

	void Awake()
	{
		// Sounds defaults to 1 when the key is absent, so a first run starts unmuted.
		if (PlayerPrefs.GetInt ("Sounds", 1) == 1) 
		{
				muteButtonText = "Mute";
				muted = false;
		}
		else
		{
				muteButtonText = "Unmute";	
				muted = true;
		}

		// Volume starts at zero whatever the preference; FadeIn raises it as the opening overlay
		// clears.
		AudioListener.volume = 0;
    }
	
	
	void Start () 
	{
        // Calculate a font size
        scaledFontSize = (int)(0.05f*(Screen.height - 480.0f) + 20.0f);

		// The formula gives 20 at a 480-pixel screen height and grows by 1 per 20 pixels, so 1080
		// gives 50; heights below 200 would give less than 6, so the size is floored at 6.
		scaledFontSize = Mathf.Max (scaledFontSize, 6);

        timeleft = updateInterval;

		// Full-screen texture drawn under GUI.color by FadeIn and FadeOut, with the tint supplying
		// the black and the opacity.
		fadeOutTexture = new Texture2D(Screen.width, Screen.height);
		
		// Looked up only here, as nothing else in this class calls GetPlayer; with no object
		// tagged Player, Update and OnGUI return early on every pass.
		GetPlayer();
	}
	
	void GetPlayer()
	{
		currentPlayer = GameObject.FindWithTag("Player");
		
		if(currentPlayer != null)
		{
            // Assumes the tagged object carries MyController; its camera offsets replace the
            // defaults.
            controller = currentPlayer.GetComponent<MyController>();

			CameraPositionForward = controller.CameraPositionForward;
			CameraPositionUpward = controller.CameraPositionUpward;
		}	
	}

	// Update is called once per frame
	void Update () 
	{
		// Advanced before the player check and scaled by Time.timeScale, so the countdown stands
		// still while paused.
		timeForFadeIn += Time.deltaTime;

		if (currentPlayer == null)
		{
			return;
		}
		
		
		// The camera copies the player's pose, then moves along the player's own forward and up
		// axes so the offset turns with the bike; forward 1 and upward 1 put it one unit ahead of
		// and one above the player in the bike's frame.
		transform.position = currentPlayer.transform.position;
		transform.rotation = currentPlayer.transform.rotation;
		
		transform.position = transform.position + (CameraPositionForward) * currentPlayer.transform.forward;
		transform.position = transform.position + CameraPositionUpward * currentPlayer.transform.up;
		
		// Rotate works in local space by default, tilting the view 12 degrees about the camera's
		// own x axis after the offset is applied.
		transform.Rotate(new Vector3(12,0,0));


       
        timeleft -= Time.deltaTime;
        // Each frame adds timeScale/deltaTime; the guard avoids dividing by zero when deltaTime is
        // zero, as it is while timeScale is zero.
        accum += Time.deltaTime > 0.0f ? Time.timeScale / Time.deltaTime : 0.0f;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // frames is at least 1 here because it is incremented before this check.
            float fps = accum / frames;
            formatedFPS = System.String.Format("FPS: {0:F0} ", fps);
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
	}

    /// <summary>
    /// The four box styles are used as assigned, though boxShadowStyle's font size is overwritten
    /// on each HUD pass; customGuiStyle is replaced on each HUD pass.
    /// </summary>
    public GUIStyle customGuiStyle;
    public GUIStyle boxStyle;
    public GUIStyle redBoxStyle;
    public GUIStyle yellowBoxStyle;
    public GUIStyle boxShadowStyle;

	/// <summary>
	/// Length of the opening sequence in seconds: a countdown for the first fadeLength - 1 seconds,
	/// then GO until fadeLength.
	/// </summary>
	private float fadeLength = 4.0f;
	
    /// <summary>
    /// Fade-out overlay opacity from 0 to 1; it rises only while the end conditions in OnGUI hold.
    /// </summary>
    private float alpha = 0.0f;
    /// <summary>
    /// Seconds of scaled time since the scene started or since the last RestartFadeIn.
    /// </summary>
    public float timeForFadeIn = 0.0f;
    private float fadeSpeed = 0.3f;
	
    /// <summary>
    /// alphaIn is the opening overlay's opacity, starting at 1 and lowered by fadeInSpeed times the
    /// frame time on each FadeIn call.
    /// </summary>
    private float fadeInSpeed = 0.2f;
    private float alphaIn = 1.0f;
	
	
    private Texture2D fadeOutTexture;

	/// <summary>
	/// Full volume level that resume and both fades scale against.
	/// </summary>
	private float volumeSetting = 0.7f;

	void OnGUI()
	{
		if (currentPlayer == null)
		{
			return;
		}
		
        // Any end condition skips the HUD; FadeOut draws the overlay and, once it is dark enough,
        // the game-over menu.
        if(controller.controlLost || PlayerState.gameTime < 0.0f || !controller.IsPositionValid())
        {
			FadeOut();
			
            return;
        }
		
		// Styles are rebuilt on each pass to follow scaledFontSize and font; counter text is twice
		// the base size and timer text three times.
		myButtonStyle = new GUIStyle(GUI.skin.button);
        myButtonStyle.fontSize = scaledFontSize;
		myButtonStyle.font = font;
		
        customGuiStyle = new GUIStyle();
        customGuiStyle.fontSize = scaledFontSize;
		customGuiStyle.font = font;

        GUIStyle counterStyle = new GUIStyle();
        counterStyle.fontSize = scaledFontSize * 2;
        counterStyle.font = font;
        counterStyle.alignment = TextAnchor.MiddleCenter;

		GUIStyle timerStyle = new GUIStyle();
        timerStyle.fontSize = scaledFontSize * 3;
		timerStyle.font = font;
        timerStyle.alignment = TextAnchor.MiddleCenter;
		
		// The Pause button sits at the top right, a tenth of the screen wide and a seventh tall,
		// and is drawn only when not paused, so a click enters the paused state: haptics and time
		// stop and the sound goes silent.
		if (!paused && GUI.Button(new Rect(Screen.width - Screen.width/10 - 25, 25, Screen.width / 10, Screen.height / 7), "Pause", myButtonStyle))
        {
            if (paused)
            {
				controller.HapticsPaused = false;
                Time.timeScale = 1.0F;
				setAudio ();
            }
            else
            {
				controller.HapticsPaused = true;
                Time.timeScale = 0.0f;
                AudioListener.volume = 0.0f;
            }
            paused = !paused;
        }
		
		// With fadeLength 4 the countdown runs while timeForFadeIn is under 3; at 1.5 s it shows
		// floor(2.5) = 2, so it steps 3, 2, 1 while gameStarted stays false.
		if (timeForFadeIn < fadeLength - 1.0f) 
		{
			PlayerState.gameStarted = false;

            if(!paused)
            {
				// Each label is drawn twice, black and then white 3 pixels up and left, which
				// gives the text a drop shadow.
				timerStyle.normal.textColor = Color.black;
			    GUI.Label (new Rect (0,0, Screen.width,Screen.height), ((int)Math.Floor(fadeLength - timeForFadeIn)).ToString(), timerStyle);
			    timerStyle.normal.textColor = Color.white;
			    GUI.Label (new Rect (-3,-3, Screen.width,Screen.height), ((int)Math.Floor(fadeLength - timeForFadeIn)).ToString(), timerStyle);
            }
			// FadeIn is called only in this window, so the opening overlay stops being drawn once
			// the countdown ends.
			FadeIn();
		
		}
		else if (timeForFadeIn < fadeLength)
		{
            if(!paused)
			{
			    
				timerStyle.normal.textColor = Color.black;
			    GUI.Label (new Rect (0,0, Screen.width,Screen.height), "GO", timerStyle);
			    timerStyle.normal.textColor = Color.white;
			    GUI.Label (new Rect (-3,-3, Screen.width,Screen.height), "GO", timerStyle);
            }
            // Set on each pass between 3 and 4 seconds and left true afterwards because neither
            // branch runs later; a restart returns to the countdown branch, which clears it.
            PlayerState.gameStarted = true;
		}

        if(paused)
        {
            RenderPauseMenu();
        }

        // The HUD below is skipped during the countdown and while paused.
        if(!PlayerState.gameStarted || paused) 
		{
			return;
		}

        // Remaining tyre life as a fraction, floored at 0 so the bar never gets a negative width;
        // 500 of 1000 metres travelled gives 0.5, a half-length yellow bar, while values above 0.6
        // use boxStyle and values of 0.3 or less use redBoxStyle.
        float tyreValue = 1.0f - controller.travelledDistance / controller.maxTyreMeters;

        tyreValue = Mathf.Max(0.0f, tyreValue);

        int backgroundWidth = Screen.width / 4;

        if (tyreValue > 0.6f)
        {
            GUI.Box(new Rect(25, 25, tyreValue * backgroundWidth, scaledFontSize), string.Empty, boxStyle);
        }
        else if (tyreValue > 0.3f)
        {
            GUI.Box(new Rect(25, 25, tyreValue * backgroundWidth, scaledFontSize), string.Empty, yellowBoxStyle);
        }
        else
        {
            GUI.Box(new Rect(25, 25, tyreValue * backgroundWidth, scaledFontSize), string.Empty, redBoxStyle);
        }

        boxShadowStyle.fontSize = (int)(scaledFontSize * 0.85F);

        // Full-width box drawn over the fill as the bar's frame and label.
        GUI.Box(new Rect(25, 25, backgroundWidth, scaledFontSize), " Tyres", boxShadowStyle);

        // Wheelie time appears only when the controller both asks for it and reports the wheelie
        // as valid, in green over a black shadow in the upper half of the screen.
        if (controller.DisplayWheelieValue())
        {
            
            if (controller.IsWheelieValid())
            {
                counterStyle.normal.textColor = Color.black;
                GUI.Label(new Rect(0, 0, Screen.width, Screen.height / 2), "Wheelie: " + controller.GetCurrentWheelieSeconds().ToString("n1") + "s", counterStyle);
                counterStyle.normal.textColor = Color.green;
                GUI.Label(new Rect(-3, -3, Screen.width, Screen.height / 2), "Wheelie: " + controller.GetCurrentWheelieSeconds().ToString("n1") + "s", counterStyle);
            }
        }

        // Checkpoint and coin totals, with the averaged FPS appended when the controller's showFPS
        // is set.
        string addedText = string.Format("Checkpoints: {0}\nCoins: {1}", PlayerState.totalCheckpoints, PlayerState.money);
        int widthForBar = Screen.width / 10;

        int heightForBar = scaledFontSize / 2;

        if (controller.showFPS)
        {
            addedText += "\n\n" + formatedFPS;
        }

        customGuiStyle.normal.textColor = Color.black;
        counterStyle.normal.textColor = Color.black;
        GUI.Label(new Rect(25, 25 + scaledFontSize * 1.5F, backgroundWidth, scaledFontSize), addedText, customGuiStyle);
        // Remaining game time, rounded to whole seconds and centred in a 100-pixel strip at the
        // top.
        GUI.Label(new Rect(0, 0, Screen.width, 100), ((int)Math.Round(PlayerState.gameTime)).ToString(), counterStyle);

        customGuiStyle.normal.textColor = Color.green;
        counterStyle.normal.textColor = Color.green;
        GUI.Label(new Rect(25 - 2, 25 - 2 + scaledFontSize * 1.5F, backgroundWidth, scaledFontSize), addedText, customGuiStyle);
        GUI.Label(new Rect(0 - 3, 0 - 3, Screen.width, 100), ((int)Math.Round(PlayerState.gameTime)).ToString(), counterStyle);

        // Throttle and brake bars grow leftwards from 25 pixels inside the right edge, below the
        // Pause button, with a length of the value times a tenth of the screen width; values at or
        // below 0.01 draw nothing.
        if (controller.throttle > 0.01F)
        {
            GUI.Box(new Rect(Screen.width - 25 - controller.throttle * widthForBar, 25 + Screen.height / 7 + 10, controller.throttle * widthForBar, heightForBar), string.Empty, boxStyle);
            GUI.Box(new Rect(Screen.width - 25 - controller.throttle * widthForBar, 25 + Screen.height / 7 + 10, controller.throttle * widthForBar, heightForBar), string.Empty, boxShadowStyle);
        }
        if (controller.brake > 0.01F)
        {
            GUI.Box(new Rect(Screen.width - 25 - controller.brake * widthForBar, 25 + heightForBar + Screen.height / 7 + 10, controller.brake * widthForBar, heightForBar), string.Empty, redBoxStyle);
            GUI.Box(new Rect(Screen.width - 25 - controller.brake * widthForBar, 25 + heightForBar + Screen.height / 7 + 10, controller.brake * widthForBar, heightForBar), string.Empty, boxShadowStyle);
        }


        customGuiStyle.normal.textColor = Color.black;
        // Speed in metres per second times 3.6 gives km/h; the gear is shown as CurrentGear + 1,
        // so 0 displays as 1.
        string speedometerText = string.Format("{0:F0}\n{1:F0}\n{2}", controller.rigidbody.velocity.magnitude * 3.6f, controller.leanAngle, controller.CurrentGear + 1);

        GUI.Box(new Rect(Screen.width - 25 - widthForBar / 1.75F, 25 + heightForBar*2 + Screen.height / 7 + 15, widthForBar, heightForBar), speedometerText, customGuiStyle);

        customGuiStyle.normal.textColor = Color.green;
        GUI.Box(new Rect(Screen.width - 25 - widthForBar / 1.75F - 2, 25 + heightForBar*2 + Screen.height / 7 + 15 - 2, widthForBar, heightForBar), speedometerText, customGuiStyle);
        // When the tyres are at their limit, the lean angle is drawn again in red on the same
        // line, over the green value.
        if (controller.AreTyresOnLimit())
        {
            string limitText = string.Format("\n{0:F0}", controller.leanAngle);
            customGuiStyle.normal.textColor = Color.red;
            GUI.Box(new Rect(Screen.width - 25 - widthForBar / 1.75F - 2, 25 + heightForBar * 2 + Screen.height / 7 + 15 - 2, widthForBar, heightForBar), limitText, customGuiStyle);
        }


        // The headings use half the font size and sit left of the values, with blank lines between
        // them to space them against the larger numbers.
        customGuiStyle.fontSize = scaledFontSize / 2;
        customGuiStyle.normal.textColor = Color.black;
        GUI.Box(new Rect(Screen.width - 25 - widthForBar, 25 + heightForBar*2 + Screen.height / 7 + 15, widthForBar, heightForBar), "Speed\n" + "\n" + "Angle\n" + "\n" + "Gear", customGuiStyle);
        customGuiStyle.normal.textColor = Color.green;
        GUI.Box(new Rect(Screen.width - 25 - widthForBar - 2, 25 + heightForBar*2 + Screen.height / 7 + 15 - 2, widthForBar, heightForBar), "Speed\n" + "\n" + "Angle\n" + "\n" + "Gear", customGuiStyle);

    }

    private void renderDebugMenu()
    {
        float weightMultiplier = (float)Math.Tan(controller.leanAngle * Mathf.Deg2Rad);

        string debugLabel = "Speed: " + controller.rigidbody.velocity.magnitude*3.6f + "\n";
        debugLabel+=formatedFPS+"\n";

        debugLabel += "Lean Angle: " + controller.leanAngle + "\n";

        debugLabel += "Max Lean Angle: " + controller.MaxLeanAngle + "\n";

        debugLabel += "Force(Weight multiplier): " + weightMultiplier + "\n";
        debugLabel += "Motor Torque: " + controller.rearWheel.motorTorque + "\n";
        debugLabel += "Brake Torque: " + controller.rearWheel.brakeTorque + "\n";
        debugLabel += "RPM: " + controller.EngineRPM + "\n";
        debugLabel += "Gear: " + (controller.CurrentGear + 1) + "\n";
        debugLabel += "Rotational: " + controller.rotationalSpeed + "\n";
        debugLabel += "Front Wheel RPM: " + controller.frontWheel.rpm + "\n";
        debugLabel += "Rear Wheel RPM: " + controller.rearWheel.rpm + "\n";

        
        RRWheelHit hit;
        
        controller.frontWheel.GetGroundHit(out hit);

        debugLabel+="Front Force: "+hit.force+"\n";

        float frontSlip = hit.forwardSlip;
        
        controller.rearWheel.GetGroundHit(out hit);

        debugLabel += "Rear Force: " + hit.force + "\n";

        debugLabel += "Front Compression: " + controller.frontWheel.suspensionCompression + "\n";

        debugLabel += "Rear Compression: " + controller.rearWheel.suspensionCompression + "\n";

        debugLabel += "Front Slip: " + frontSlip + "\n";
        debugLabel += "Rear Slip: " + hit.forwardSlip + "\n";
        debugLabel += "Rear Slip (Actual): " + hit.debugForwardSlip + "\n";
        debugLabel += "Slip Angle: " + hit.sidewaysSlip + "\n";
        debugLabel += "Slip Angle (Actual): " + hit.debugSidewaysSlip + "\n";
        debugLabel += "Angular velocity: " + controller.rigidbody.angularVelocity;
        

        GUI.Label(new Rect(25, 2*(Screen.height / 7), 100, 50), debugLabel, customGuiStyle);
    }

    /// <summary>
    /// Applies volumeSetting, or zero when muted; the pause menu's Continue button calls it.
    /// </summary>
    private void setAudio()
    {
        AudioListener.volume = volumeSetting;
        if (muted)
        {
            AudioListener.volume = 0.0f;
        }
        else
        {
            AudioListener.volume = volumeSetting;
        }
    }

	void RenderGameOverMenu()
    {
        // Called on each OnGUI pass once the fade-out alpha reaches 0.9.
        int earnedCoins = PlayerState.AddCoins();

        int widthButton = Screen.width / 4;
        int heightButton = Screen.height / 7;
		
		string message;
			
        // Messages go in priority order: a broken bike with lost control, then time running out,
        // then lost control alone; anything else, such as an invalid position, reads GAME OVER.
        if (controller.controlLost && controller.bikeBroke)
		{
			message = "BIKE BROKE";
		}
		else if(PlayerState.gameTime < 0.0f)
		{
			message = "OUT OF TIME";
		}
		else if(controller.controlLost)
		{
			message = "FELL OFF";
		}
		else
		{
			message = "GAME OVER";
		}

        message += "\nCheckpoints: " + PlayerState.totalCheckpoints + " +" + PlayerState.money + " coins";
        message += "\nMax Lean Angle: " + PlayerState.maxLeanAngle.ToString("n0") + "° +" + PlayerState.GetLeanAngleCoins() + " coins";
        message += "\nTop Speed: " + (PlayerState.topSpeed * 3.6f).ToString("n0") + " km/h +" + PlayerState.GetTopSpeedCoins() + " coins";
        message += "\nLongest Wheelie: " + PlayerState.wheelie.ToString("n1") + "s +" + PlayerState.GetWheelieCoins() + " coins";
        message += "\nTotal: " + PlayerState.GetTotalCoins() + " coins" ;

        GUIStyle messageStyle = new GUIStyle();
        messageStyle.fontSize = scaledFontSize;
        messageStyle.font = font;
        messageStyle.normal.textColor = new Color(1F, 0.92F, 0.016F, 0.95F);

        GUI.Label(new Rect(5, 5, Screen.width / 2, Screen.height / 2), "Coins: " + earnedCoins, messageStyle);

        messageStyle.alignment = TextAnchor.MiddleCenter;

        messageStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(0, 0, Screen.width, Screen.height), message, messageStyle); 

		// Play Again clears the fade-out alpha and restores time before ResetPlayer, then restarts
		// the countdown.
		if(GUI.Button(new Rect(3*widthButton, 6*heightButton, widthButton, heightButton), "Play Again", myButtonStyle))
		{
			alpha = 0.0f;
			Time.timeScale = 1.0F;
			controller.ResetPlayer();
			paused = false;
			RestartFadeIn();
		}
		if(GUI.Button(new Rect(0, 6*heightButton, widthButton, heightButton), "Exit to Main Menu", myButtonStyle))
		{
			alpha = 0.0f;
			Time.timeScale = 1.0F;
			paused = false;
			// Time.timeScale is global and carries over into the loaded scene, so it is set back
			// to 1 before leaving.
			Application.LoadLevel("BikeSelection");
		}
    }

    void FadeOut()
    {
        // alpha rises by fadeSpeed times the frame time on each call and is clamped to 0..1;
        // volume follows as (1 - alpha) times volumeSetting, so alpha 0.5 gives 0.35.
        alpha += fadeSpeed * Time.deltaTime;
        alpha = Mathf.Clamp01(alpha);
		
        // GUI.color is saved and restored so the black tint does not carry into later GUI calls on
        // this pass.
        Color originalGuiColor = GUI.color;

        GUI.color = new Color(0.0f, 0.0f, 0.0f, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture, ScaleMode.StretchToFill, false);
		
		if(muted)
		{
			AudioListener.volume = 0;
		}
		else
		{
        	AudioListener.volume = (1.0f - alpha) * volumeSetting;
		}
        GUI.color = originalGuiColor;

        // The game-over menu appears from 0.9; at 0.999 time and haptics stop, after which
        // deltaTime is zero and alpha no longer changes.
        if(alpha >= 0.9f)
        {
            RenderGameOverMenu();   
        }
		if(alpha >= 0.999f)
        {
            Time.timeScale = 0.0f;
            controller.HapticsPaused = true;
        }
    }
	
	/// <summary>
	/// After this, OnGUI clears gameStarted on the next pass because timeForFadeIn is below the
	/// countdown limit again.
	/// </summary>
	void RestartFadeIn()
	{
		alphaIn = 1.0f;
		timeForFadeIn = 0.0f;
	}
	
	void FadeIn()
	{
      	alphaIn -= fadeInSpeed * Time.deltaTime;
       	alphaIn = Mathf.Clamp01(alphaIn);
		
       	Color originalGuiColor = GUI.color;

       	GUI.color = new Color(0.0f, 0.0f, 0.0f, alphaIn);
       	GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture, ScaleMode.StretchToFill, false);
		
		if(muted || paused)
		{
			AudioListener.volume = 0;
		}
		else
		{
        	// Volume reaches full once the overlay has lost a quarter of its opacity: alphaIn 0.9
        	// gives 0.4 × 0.7 = 0.28, and 0.75 or lower gives 0.7.
        	AudioListener.volume = Mathf.Clamp01(4.0f - 4.0f * alphaIn) * volumeSetting;
		}
        GUI.color = originalGuiColor;
	}

    /// <summary>
    /// Three buttons in the middle third of the screen at rows 1, 3 and 5 of seven, plus a mute
    /// toggle in the Pause button's place.
    /// </summary>
    void RenderPauseMenu()
    {
        int xPosition = 1 * Screen.width / 3;
        int buttonWidth = Screen.width / 3;
        int buttonHeight = Screen.height / 7;

        if (GUI.Button(
			new Rect(xPosition, 1*buttonHeight, buttonWidth, buttonHeight), "Continue", myButtonStyle))
        {
            // Continue resumes time and haptics and restores the volume through setAudio.
            controller.HapticsPaused = false;
            Time.timeScale = 1.0F;
			paused = false;
            setAudio();
        }

        if (GUI.Button(new Rect(xPosition, 3*buttonHeight, buttonWidth, buttonHeight), "Restart", myButtonStyle))
        {
            // Restart resets the player and replays the countdown and the fade from black.
            controller.ResetPlayer();
            Time.timeScale = 1.0F;
            paused = false;
			RestartFadeIn();
        }

        if (GUI.Button(new Rect(xPosition, 5 * buttonHeight, buttonWidth, buttonHeight), "Quit", myButtonStyle))
        {
			Time.timeScale = 1.0F;
			paused = false;
            Application.LoadLevel("BikeSelection");
        }
		
		// The toggle saves the Sounds preference immediately; the new volume is applied when play
		// resumes.
		if (GUI.Button(new Rect(Screen.width - Screen.width/10 - 25, 25, Screen.width / 10, Screen.height / 7), muteButtonText, myButtonStyle))
        {
            if (muted)
            {
				muteButtonText = "Mute";
                muted = false;
                PlayerPrefs.SetInt("Sounds", 1);
            }
            else
            {
				muteButtonText = "Unmute";
                muted = true;
                PlayerPrefs.SetInt("Sounds", 0);
            }
        }
    }
}
