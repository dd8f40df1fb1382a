using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;
using UnityEngine;

/// <summary>
/// The game's scene, built in code as Unity would load it from the scene file, with the values the
/// inspector holds.
/// </summary>
public static class GameScene
{
	public static GameObject water, boat, rock, spot, lighthouse, landing, boulder, catapult, audio, cameraRig;

	public static GameObject make(string name, Vector3 position, Vector3 boxSize, bool isTrigger = false)
	{
		var gameObject = new GameObject(name);
		gameObject.transform.position = position;
		var box = gameObject.AddComponent<BoxCollider>();
		box.size = boxSize;
		box.isTrigger = isTrigger;
		return gameObject;
	}

	public static BGCurve curve(GameObject gameObject, Transform follower, params Vector3[] points)
	{
		var curve = gameObject.AddComponent<BGCurve>();
		foreach (var point in points) curve.AddPoint(new BGCurvePoint(curve, point));
		gameObject.AddComponent<BGCcCursor>();
		gameObject.AddComponent<BGCcCursorObjectTranslate>().ObjectToManipulate = follower;
		return curve;
	}

	static GameObject child(string name, GameObject parent)
	{
		var gameObject = new GameObject(name);
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localPosition = Vector3.zero;
		return gameObject;
	}

	static AudioSource[] sources(int count)
	{
		var list = new AudioSource[count];
		for (int i = 0; i < count; i++) {
			list[i] = child("Source", audio).AddComponent<AudioSource>();
		}
		return list;
	}

	// Silent placeholders for the game's sound files.
	static AudioClip[] clips(float seconds, params string[] names)
	{
		var list = new AudioClip[names.Length];
		for (int i = 0; i < names.Length; i++) list[i] = AudioClip.Create(names[i], (int)(seconds * 44100), 1, 44100, false);
		return list;
	}

	public static void build()
	{
		var ease = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

		// The calm surface is the sea's height; its trigger lies below it.
		water = make("Sea", Vector3.zero, new Vector3(2000, 50, 2000), true);
		water.GetComponent<BoxCollider>().center = new Vector3(0, -25, 0);
		water.tag = "Water";
		water.AddComponent<WaterController>();

		boat = make("Boat", new Vector3(100, 5, 0), new Vector3(6, 4, 12));
		boat.tag = "Player";
		boat.AddComponent<BoatController>();
		boat.AddComponent<PlayerController>();
		child("Flag", boat).AddComponent<DontRotate>();

		rock = make("Rock", new Vector3(-150, 0, -150), new Vector3(20, 20, 20));
		rock.tag = "Rock";

		spot = make("Spot", new Vector3(-100, 0, 60), new Vector3(30, 20, 30), true);
		spot.AddComponent<Searchlight>();
		var patrol = curve(new GameObject("Patrol"), spot.transform, new Vector3(-100, 0, 60), new Vector3(0, 0, 60), new Vector3(100, 0, 0));

		lighthouse = new GameObject("Lighthouse");
		lighthouse.transform.position = new Vector3(250, 0, -150);
		var house = lighthouse.AddComponent<Lighthouse>();
		house.splineCurve = patrol;
		house.animationCurve = ease;
		var beam = child("Beam", lighthouse);
		beam.transform.localPosition = new Vector3(0, 60, 0);
		lighthouse.AddComponent<Animator>();
		var lightBeam = lighthouse.AddComponent<LightBeam>();
		lightBeam.target = spot.transform;
		lightBeam.lightBeam = beam.transform;

		landing = make("Landing", new Vector3(220, 0, -120), new Vector3(40, 20, 40), true);
		landing.AddComponent<LighthouseLanding>();

		boulder = make("Boulder", new Vector3(0, 100, 0), new Vector3(4, 4, 4), true);
		boulder.AddComponent<MeshRenderer>();
		var heavy = boulder.AddComponent<Boulder>();
		heavy.splash = new GameObject("Splash");
		heavy.Explosion = new GameObject("Explosion");
		heavy.splashRadius = 80;
		heavy.splashPower = 20;
		var arc = new GameObject("Arc");
		arc.transform.position = new Vector3(0, 0, -500);
		var arcCurve = child("Arc curve", arc);
		catapult = new GameObject("Catapult");
		var thrower = catapult.AddComponent<Catapult>();
		thrower.splineCurve = curve(arcCurve, boulder.transform, new Vector3(-150, 80, 0), new Vector3(-60, 100, 0), new Vector3(0, -4, 0));
		thrower.animationCurve = ease;
		thrower.player = boat.transform;

		audio = new GameObject("Audio");
		var mixer = audio.AddComponent<AudioController>();
		mixer.bgmSources = sources(2);
		mixer.ambSources = sources(2);
		mixer.sfxSources = sources(2);
		mixer.bgmClips = clips(120, "tense", "attack");
		mixer.ambClips = clips(120, "oceanAmbience");
		mixer.sfxClips = clips(2, "shipSpotted", "assassination");

		cameraRig = new GameObject("Camera");
		var follow = cameraRig.AddComponent<CustomSmoothFollow>();
		follow.target = boat.transform;
		follow.damping = new Vector3(2, 2, 2);
	}
}
