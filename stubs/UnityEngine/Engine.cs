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

		/// <summary>Calls the message on each behaviour still in play when its turn comes.</summary>
		private static void Broadcast(string message)
		{
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.gameObject.inPlay) {
					behaviour.Call(message, null);
				}
			}
		}

		/// <summary>Awake, then Start, to every behaviour in play that has not had it.</summary>
		public static void Start()
		{
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.gameObject.inPlay) {
					behaviour.Send("Awake", ref behaviour.awoken);
				}
			}
			StartNew();
		}

		private static void StartNew()
		{
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.gameObject.inPlay) {
					behaviour.Send("Start", ref behaviour.started);
				}
			}
		}

		public static void Frame()
		{
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			Time.smoothDeltaTime = Time.deltaTime;
			if (Time.timeScale > 0f) {
				Broadcast("FixedUpdate");
				Physics.Simulate(Time.deltaTime);
			}
			StartNew();
			Broadcast("Update");
			Time.time += Time.deltaTime;
			GUI.shown.Clear();
			Broadcast("OnGUI");
			Input.keysDown.Clear();
			GUI.click = null;
		}
	}
}
