/*
 * Plays one run: clicks the first menu entry, builds the level that click loaded, holds full
 * throttle, steers at 0.5 from 10 to 11 s of game time and presses RightShift through second 14.
 * It prints one status line a second until the game-over exit loads BikeSelection.
 */
using System;
using System.Linq;
using UnityEngine;

// Does the engine's part: builds the menu and the chosen level, runs frames, feeds input, clicks
// and prints what the screen shows. The scripts in src/ do all the computing.
static string ShownText()
{
	string text = string.Join(" | ", GUI.shown.Select(s => s.text.Replace('\n', ' ').Trim()).Where(t => t != "").Distinct());
	int tyres = GUI.shown.FindIndex(s => s.text == " Tyres");
	// The entry just before " Tyres" is taken as the filled bar and the label's width as the whole
	// bar: widths 150 and 200 print as 75 percent.
	return tyres > 0 ? string.Format("{0} ({1:P0})", text, GUI.shown[tyres - 1].rect.width / GUI.shown[tyres].rect.width) : text;
}

LevelChooser menu = Level.BuildMenu();
Engine.Start();
Engine.Frame();
Console.WriteLine("Menu: " + ShownText());
GUI.click = menu.levelname[0];
Engine.Frame();
Console.WriteLine("Level loaded: " + Application.loadedLevelName);

// Built only after the click, because LoadLevel empties the scene.
Level level = Level.Build(Application.loadedLevelName);
Engine.Start();
GameObject bike = GameObject.FindWithTag("Player");
Console.WriteLine("Bike spawned at " + bike.transform.position);

Input.axes["Vertical"] = 1f;
bool pitPassed = false;
for (int second = 0; Application.loadedLevelName != "BikeSelection";) {
	Input.axes["Horizontal"] = Time.time > 10f && Time.time < 11f ? 0.5f : 0f;
	if (second == 14) {
		Input.keysDown.Add("RightShift");
	}
	if (!pitPassed && bike.transform.position.z > level.tyreReset.transform.position.z) {
		pitPassed = true;
		level.tyreReset.gameObject.SendMessage("OnTriggerEnter", bike.GetComponent<SphereCollider>());
	}
	Engine.Frame();
	if (GUI.shown.Any(s => s.text == "Exit to Main Menu")) {
		Console.WriteLine("Game over: " + ShownText());
		GUI.click = "Exit to Main Menu";
		Engine.Frame();
		Console.WriteLine("Level loaded: " + Application.loadedLevelName);
	} else if (Time.time >= second + 1) {
		second = (int)Time.time;
		Console.WriteLine(string.Format("{0,2} s  z {1,6:F1} m  {2}", second, bike.transform.position.z, ShownText()));
	}
}
