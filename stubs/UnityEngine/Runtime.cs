// Stand-in for the game engine's time, input, screen, application, storage and log (UnityEngine).
// The host sets the fields marked "host"; the frame loop in Engine.cs sets Time.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float smoothDeltaTime;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public enum KeyCode
	{
		RightShift,
	}

	public static class Input
	{
		/// <summary>Host: the touches, tilt, axis values and keys pressed this frame.</summary>
		public static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration;
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<string> keysDown = new HashSet<string>();

		public static int touchCount { get { return touches.Count; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static float GetAxis(string axisName)
		{
			return axes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		public static bool GetKeyDown(string name)
		{
			return keysDown.Contains(name);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key.ToString());
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 480;
		public static int sleepTimeout;
	}

	public enum RuntimePlatform
	{
		WindowsEditor,
		Android,
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
		public static string loadedLevelName = string.Empty;

		/// <summary>Scenes are not files here: records the name and empties the scene for the host to build.</summary>
		public static void LoadLevel(string name)
		{
			loadedLevelName = name;
			GameObject.scene.Clear();
		}
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue)
		{
			return values.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			values[key] = value;
		}

		public static string GetString(string key, string defaultValue)
		{
			return values.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			values[key] = value;
		}

		public static void DeleteAll()
		{
			values.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			System.Console.Error.WriteLine(message);
		}
	}
}
