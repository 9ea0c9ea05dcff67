using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep static state (PlayerState, PlayerPrefs, the engine's clock), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Does the engine's part for the tests: a fresh scene, frames, input and clicks.</summary>
static class Play
{
	public static void Reset(string level)
	{
		PlayerPrefs.DeleteAll();
		Time.time = 0f;
		Time.timeScale = 1f;
		Input.touches.Clear();
		Input.axes.Clear();
		Physics.gravity = new Vector3(0f, -9.81f, 0f);
		Application.platform = RuntimePlatform.WindowsEditor;
		Application.LoadLevel(level);
	}

	/// <summary>A level built by the example's own code, not yet started.</summary>
	public static Level Build(string name = "city")
	{
		Reset(name);
		return Level.Build(name);
	}

	/// <summary>Starts a built level and runs its countdown to just past GO.</summary>
	public static MyController Race()
	{
		Engine.Start();
		Run(3.1f);
		return Bike;
	}

	public static MyController Bike { get { return GameObject.FindWithTag("Player").GetComponent<MyController>(); } }

	public static void Run(float seconds)
	{
		for (int i = 0; i < Mathf.Round(seconds / Time.fixedDeltaTime); i++) {
			Engine.Frame();
		}
	}

	public static void Click(string button)
	{
		GUI.click = button;
		Engine.Frame();
	}

	public static bool Shows(string text)
	{
		return GUI.shown.Any(s => s.text == text);
	}

	public static bool ShowsStart(string text)
	{
		return GUI.shown.Any(s => s.text.StartsWith(text));
	}

	/// <summary>The tyre bar: the fill drawn just before its " Tyres" outline.</summary>
	public static (Rect rect, string text, GUIStyle style) TyreBar
	{
		get { return GUI.shown[GUI.shown.FindIndex(s => s.text == " Tyres") - 1]; }
	}

	public static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);
	}
}
