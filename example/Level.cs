using UnityEngine;

/// <summary>
/// Builds the objects of the menu and of a level as their scenes would hold them, with the
/// inspector values filled in: the engine's part, which the scenes carry in the game.
/// </summary>
public class Level
{
	public ObjectSpawner spawner;
	public FollowPlayer camera;
	public TyreReset tyreReset;

	public static LevelChooser BuildMenu()
	{
		LevelChooser chooser = new GameObject("Menu").AddComponent<LevelChooser>();
		chooser.levels = new[] { "coast", "city", "track" };
		chooser.levelname = new[] { "Coast Ramp", "City Streets", "Race Track" };
		return chooser;
	}

	/// <summary>A box whose top face is at height top, tagged for the tyres' grip.</summary>
	public static BoxCollider Ground(string tag, float top, float fromZ, float toZ)
	{
		var ground = new GameObject(tag) { tag = tag };
		ground.transform.position = new Vector3(0f, top - 0.5f, (fromZ + toZ) / 2f);
		BoxCollider box = ground.AddComponent<BoxCollider>();
		box.size = new Vector3(400f, 1f, toZ - fromZ);
		return box;
	}

	public static Level Build(string name)
	{
		// The coast road runs along the top of a ramp; falling below 1.99 ends the run there.
		float top = name == "coast" ? 2f : 0f;
		var level = new Level();
		Ground("Road", top, -100f, 2000f);
		new GameObject("State").AddComponent<PlayerState>();
		level.spawner = new GameObject("Spawner").AddComponent<ObjectSpawner>();
		level.spawner.spawnPosition = new Vector3(0f, top + 0.45f, 0f);
		level.spawner.objects = new[] { Bike() };
		level.tyreReset = new GameObject("Pit").AddComponent<TyreReset>();
		level.tyreReset.transform.position = new Vector3(0f, top, 150f);
		level.camera = new GameObject("Camera").AddComponent<FollowPlayer>();
		return level;
	}

	/// <summary>The bike prefab: inactive, so it only serves the spawner.</summary>
	private static GameObject Bike()
	{
		var bike = new GameObject("Bike") { tag = "Player" };
		bike.SetActive(false);
		bike.AddComponent<Rigidbody>().mass = 200f;
		bike.AddComponent<SphereCollider>();
		bike.AddComponent<AudioSource>();
		MyController controller = bike.AddComponent<MyController>();
		controller.frontWheel = Wheel(bike, 0.7f);
		controller.rearWheel = Wheel(bike, -0.7f);
		controller.centerOfMass = new GameObject("CenterOfMass").transform;
		controller.centerOfMass.parent = bike.transform;
		controller.centerOfMass.localPosition = new Vector3(0f, 0.2f, -0.1f);
		controller.GearChangeSound = bike.AddComponent<AudioSource>();
		controller.SkidSound = bike.AddComponent<AudioSource>();
		controller.GrassSkidSound = bike.AddComponent<AudioSource>();
		return bike;
	}

	private static RRWheelCollider Wheel(GameObject bike, float z)
	{
		var wheel = new GameObject(z > 0f ? "FrontWheel" : "RearWheel");
		wheel.transform.parent = bike.transform;
		wheel.transform.localPosition = new Vector3(0f, 0f, z);
		RRWheelCollider collider = wheel.AddComponent<RRWheelCollider>();
		collider.radius = 0.3f;
		collider.suspensionDistance = 0.2f;
		return collider;
	}
}
