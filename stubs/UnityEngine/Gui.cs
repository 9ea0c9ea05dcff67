// Stand-in for the game engine's sound, editor drawing, textures and immediate-mode GUI
// (UnityEngine). Nothing is drawn or played: GUI calls record what the screen shows, for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Component
	{
		public float pitch = 1f;
		public float volume = 1f;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}

	public static class Gizmos
	{
		public static Color color;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}

	public class Font : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public enum ScaleMode
	{
		StretchToFill,
	}

	public enum TextAnchor
	{
		MiddleCenter,
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor;
	}

	[Serializable]
	public class GUIStyle
	{
		public int fontSize;
		public Font font;
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			fontSize = other.fontSize;
			font = other.font;
			alignment = other.alignment;
			normal.textColor = other.normal.textColor;
		}
	}

	public class GUISkin
	{
		public GUIStyle button = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static Color color = Color.white;

		/// <summary>Host: what the screen shows since the last OnGUI pass began.</summary>
		public static readonly List<(Rect rect, string text, GUIStyle style)> shown = new List<(Rect rect, string text, GUIStyle style)>();

		/// <summary>Host: the text of the button to click; used up by the click.</summary>
		public static string click;

		public static void Label(Rect position, string text, GUIStyle style)
		{
			shown.Add((position, text, style));
		}

		public static void Box(Rect position, string text, GUIStyle style)
		{
			Label(position, text, style);
		}

		public static bool Button(Rect position, string text)
		{
			return Button(position, text, skin.button);
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Label(position, text, style);
			if (click != text) {
				return false;
			}
			click = null;
			return true;
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
		}
	}
}
