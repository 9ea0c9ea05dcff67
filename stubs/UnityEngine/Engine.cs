// Host part of the engine stand-in: the frame loop that the engine would run. It is not an
// engine API; the example and the tests call it after building a scene.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		private static List<MonoBehaviour> Behaviours()
		{
			return GameObject.scene.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>Calls the message on each behaviour still in play when its turn comes; once only if asked.</summary>
		private static void Broadcast(string message, bool once = false)
		{
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.gameObject.inPlay) {
					if (once) {
						behaviour.SendOnce(message);
					} else {
						behaviour.Call(message, null);
					}
				}
			}
		}

		/// <summary>Awake, then Start, to every behaviour in play that has not had it.</summary>
		public static void Start()
		{
			Broadcast("Awake", true);
			Broadcast("Start", true);
		}

		public static void Frame()
		{
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			Time.smoothDeltaTime = Time.deltaTime;
			if (Time.timeScale > 0f) {
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.deltaTime);
			}
			Broadcast("Start", true);
			Broadcast("Update");
			Time.time += Time.deltaTime;
			GUI.shown.Clear();
			Broadcast("OnGUI");
			Input.keysDown.Clear();
			GUI.click = null;
		}
	}
}
