/*
 * Tests the game scripts in a scene built by GameScene.build on the engine stubs, moving time
 * forward one Engine.Step at a time. Each test starts from fresh(), so state such as the
 * searchlight state, the random seed and the bus's handlers does not leak between tests. run and
 * clones advance time, announce pushes a searchlight state change onto the bus, and listen records
 * the keys it delivers in heard. The tests then check positions, velocities, audio sources and the
 * order of bus messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BansheeGz.BGSpline.Components;
using UnityEngine;
using Xunit;
using State = Searchlight.SearchState;

// The bus and the scene are static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	/// <summary>
	/// Holds the keys that handlers added by listen receive, in order of arrival. xUnit builds a
	/// new instance for each test, so this list starts empty.
	/// </summary>
	readonly List<string> heard = new List<string>();

	public GameTests() => fresh();

	static void fresh()
	{
		Engine.Reset();
		// Every non-public static field of NotificationServer is treated as a dictionary and
		// emptied, so handlers registered by earlier tests or scenes never fire here.
		foreach (var field in typeof(NotificationServer).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) ((IDictionary)field.GetValue(null)).Clear();
		Searchlight.state = State.Searching;
		// A fixed seed makes any use of UnityEngine.Random repeat from run to run.
		UnityEngine.Random.InitState(1);
		GameScene.build();
	}

	// Runs the scene a frame and loads it again, as Unity does: the bus keeps what the old scene
	// left on it.
	static void reload()
	{
		// The frame lets the first scene's scripts run before the reset, so whatever they
		// registered on the bus is still there when the second scene is built.
		Engine.Step();
		Engine.Reset();
		GameScene.build();
	}

	static void run(float seconds)
	{
		// Stopping 0.001 s short keeps accumulated float error in Time.time from adding an extra
		// frame; any duration above that takes at least one step.
		for (float end = Time.time + seconds - 0.001f; Time.time < end;) Engine.Step();
	}

	static void announce(State state)
	{
		// The static state is set before the notification, so handlers that read Searchlight.state
		// see the new value.
		Searchlight.state = state;
		NotificationServer.notify("statechange Searchlight");
	}

	void listen(params string[] keys)
	{
		// Each lambda captures its own key, because a foreach variable is fresh on every pass.
		foreach (var key in keys) NotificationServer.register(key, () => heard.Add(key));
	}

	// Runs the game and gathers the copies of the named object that appear meanwhile.
	static List<GameObject> clones(string name, float seconds)
	{
		// Clones that already exist are counted first and cut off by GetRange. Later ones are kept
		// even if they are destroyed before the time is up, so each appears once.
		var found = Engine.objects.FindAll(o => o.name == name + "(Clone)");
		int before = found.Count;
		for (float end = Time.time + seconds - 0.001f; Time.time < end;) {
			Engine.Step();
			found.AddRange(Engine.objects.FindAll(o => o.name == name + "(Clone)" && !found.Contains(o)));
		}
		return found.GetRange(before, found.Count - before);
	}

	static Transform spot => GameScene.spot.transform;
	static Rigidbody boatBody => GameScene.boat.GetComponent<Rigidbody>();
	static AudioController mixer => GameScene.audio.GetComponent<AudioController>();

	/// <summary>
	/// Tests call this before placing the boulder by hand.
	/// </summary>
	static void stopArc() => GameScene.catapult.GetComponent<Catapult>().splineCurve.GetComponent<BGCcCursorObjectTranslate>().enabled = false;

	[Fact]
	public void busStoresEachHandlerOnceAndKeepsTheTwoKindsApart()
	{
		int calls = 0;
		object argument = null;
		Action handler = () => calls++;
		NotificationServer.register("key", handler);
		// A second registration of the same delegate adds nothing, so notify raises calls to 1,
		// not 2.
		NotificationServer.register("key", handler);
		NotificationServer.register("key", (object value) => argument = value);
		NotificationServer.notify("key");
		Assert.Equal((1, null), (calls, argument));
		// A plain notify leaves the object handler alone, and notifying with a value reaches only
		// that handler, so calls stays 1.
		GameScene.audio.AddComponent<NotificationServer>().doNotify("key", "value");
		Assert.Equal((1, "value"), (calls, argument));
		NotificationServer.unregister("key", handler);
		NotificationServer.notify("key");
		Assert.Equal(1, calls);
	}

	[Fact]
	public void ambienceFadesInAndTheMusicFollowsTheChase()
	{
		run(1.1f);
		// After 1.1 s the ambience sits at 0.4 while the music is still silent.
		Assert.Equal(("oceanAmbience", 0.4f), (mixer.ambSources[0].clip.name, MathF.Round(mixer.ambSources[0].volume, 3)));
		Assert.Equal(0, mixer.bgmSources[0].volume);
		announce(State.Chasing);
		run(1.1f);
		Assert.Equal(("attack", 1f), (mixer.bgmSources[0].clip.name, mixer.bgmSources[0].volume));
		Assert.Equal("shipSpotted", mixer.sfxSources[0].clip.name);
		announce(State.Returning);
		NotificationServer.notify("fade amb");
		run(1.1f);
		// Returning moves the music to the second source, playing tense at 0.75, and stops the
		// attack track and the ambience.
		Assert.Equal(("tense", 0.75f), (mixer.bgmSources[1].clip.name, MathF.Round(mixer.bgmSources[1].volume, 3)));
		Assert.False(mixer.bgmSources[0].isPlaying || mixer.ambSources[0].isPlaying);
	}

	[Fact]
	public void playRequestsReadNameAndVolume()
	{
		run(0.1f);
		// Upper case and a missing volume still start tense at full volume on the first source.
		NotificationServer.notify("play bgm", "TENSE");
		run(1.1f);
		AudioSource first = mixer.bgmSources[0], second = mixer.bgmSources[1];
		Assert.Equal(1, first.volume);
		int playedSamples = first.timeSamples;
		NotificationServer.notify("play bgm", "tense:0.5");
		NotificationServer.notify("play bgm", "unknown:1");
		NotificationServer.notify("play bgm", "");
		run(1.1f);
		Assert.Equal(0.5f, first.volume, 3);
		// The same clip at a new volume keeps playing on, since its samples advance, while the
		// unknown name and the empty request start nothing.
		Assert.True(first.timeSamples > playedSamples && !second.isPlaying);
		NotificationServer.notify("play bgm", "tense:1/attack:loud");
		run(1.1f);
		// Two entries split by a slash: attack goes to the second source at volume 0 and the first
		// source stops.
		Assert.Equal(("attack", 0f, false), (second.clip.name, second.volume, first.isPlaying));
		foreach (var name in new[] { "shipSpotted", "shipSpotted", "assassination" }) NotificationServer.notify("play sfx", name);
		// After three requests, no sfx source holds assassination.
		Assert.All(mixer.sfxSources, source => Assert.Equal("shipSpotted", source.clip.name));
	}

	[Fact]
	public void boatDroppedAboveTheWaterSettlesFloating()
	{
		run(4);
		Assert.InRange(GameScene.boat.transform.position.y, -3, 0);
		Assert.InRange(boatBody.velocity.y, -0.05f, 0.05f);
	}

	[Fact]
	public void liftOnlyBelowTheWaveSurface()
	{
		var water = GameScene.water.GetComponent<WaterController>();
		// With gravity off and the boat at y = 1, only the lift can raise it: a wave height of 0
		// gives none, while 2 does.
		boatBody.useGravity = false;
		GameScene.boat.transform.position = new Vector3(100, 1, 0);
		foreach (var (waveHeight, lifted) in new[] { (0f, false), (2f, true) }) {
			boatBody.velocity = Vector3.zero;
			GameScene.boat.GetComponent<BoatController>().OnWaterStay(water, waveHeight);
			Engine.Step();
			Assert.Equal(lifted, boatBody.velocity.y > 0);
		}
	}

	[Fact]
	public void heavyObjectEnteringTheWaterPushesTheBoatAway()
	{
		var water = GameScene.water.GetComponent<WaterController>();
		run(3);
		stopArc();
		Vector3 start = GameScene.boat.transform.position;
		// The boulder lands 20 units behind the boat and 2 down. Within 0.5 s the wave reaches the
		// boat, which speeds past 15 and moves more than 5 units on.
		GameScene.boulder.transform.position = start + new Vector3(-20, -2, 0);
		run(0.5f);
		Assert.True(water.getWaveHeight(start) > 0);
		Assert.True(boatBody.velocity.x > 15 && GameScene.boat.transform.position.x > start.x + 5);
		run(3);
		Assert.Equal(0, water.getWaveHeight(start));
		Assert.InRange(boatBody.velocity.x, 0, 2);
	}

	[Fact]
	public void boatBrakesTurnsAndTakesDamageOnlyFromHeadOnRockHits()
	{
		GameScene.boat.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
		run(0.5f);
		// At rest, a yaw of -90 is kept, with forward staying on -x.
		Assert.True(GameScene.boat.transform.forward.x < -0.999f);
		GameScene.boat.transform.rotation = Quaternion.identity;
		boatBody.velocity = new Vector3(10, 5, 0);
		Engine.Step();
		// One step with the boat facing +z brakes the x speed from 10 to 9.5, while y changes only
		// by gravity.
		Assert.Equal((9.5f, 5 + Physics.gravity.y * Time.deltaTime), (boatBody.velocity.x, boatBody.velocity.y));
		run(1);
		Assert.True(GameScene.boat.transform.forward.x > 0.3f);
		var player = GameScene.boat.GetComponent<PlayerController>();
		GameScene.boat.transform.position = new Vector3(-164, 0, -150);
		boatBody.velocity = new Vector3(30, 0, 0);
		run(0.2f);
		Assert.Equal(3, player.health);
		// The first hit keeps whatever heading the turning left and costs no health. The second
		// faces identity, whose forward is +z, and drives straight along z, so it costs one point.
		GameScene.boat.transform.rotation = Quaternion.identity;
		GameScene.boat.transform.position = new Vector3(-150, 0, -167);
		boatBody.velocity = new Vector3(0, 0, 30);
		run(0.2f);
		Assert.Equal(2, player.health);
	}

	[Fact]
	public void boulderSplashesInTheWaterAndExplodesOnOtherTriggers()
	{
		stopArc();
		GameScene.boulder.transform.position = new Vector3(300, -3, 300);
		// Far from everything at water level, the boulder makes exactly one splash.
		Assert.Single(clones("Splash", 0.1f));
		GameScene.boulder.transform.position = GameScene.landing.transform.position + Vector3.up * 5;
		var explosion = Assert.Single(clones("Explosion", 0.1f));
		// Above the landing it makes one explosion and loses its Rigidbody. The truth checks below
		// rely on UnityEngine.Object turning false once destroyed.
		Assert.Null(GameScene.boulder.GetComponent<Rigidbody>());
		run(2.5f);
		Assert.Null(Engine.objects.Find(o => o.name == "Splash(Clone)"));
		Assert.True(explosion);
		run(3.5f);
		Assert.False(explosion);
	}

	[Fact]
	public void catapultThrowsAtThePlayerOnlyWhileChasing()
	{
		Transform player = GameScene.catapult.GetComponent<Catapult>().player = GameScene.rock.transform;
		Assert.Empty(clones("Splash", 3));
		announce(State.Chasing);
		var splashes = clones("Splash", 4);
		Assert.True(splashes.Count >= 2);
		// Every splash lands within 75 units of the target on the horizontal plane.
		Assert.All(splashes, splash => Assert.InRange(Vector3.ProjectOnPlane(splash.transform.position - player.position, Vector3.up).magnitude, 0, 75));
		announce(State.Returning);
		Assert.Empty(clones("Splash", 3));
		Assert.False(GameScene.boulder.GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void patrolGoesBackAndForthOnAnOpenCurveAndRoundOnAClosedOne()
	{
		foreach (var (closed, stops) in new[] { (false, "-100 0 100 0 -100 0"), (true, "-100 0 100 -100 0 100") }) {
			fresh();
			// The boat is moved far off so the patrol is never interrupted by a chase.
			GameScene.boat.transform.position = new Vector3(500, 5, 500);
			GameScene.lighthouse.GetComponent<Lighthouse>().splineCurve.Closed = closed;
			var rests = new List<float>();
			Vector3 last = spot.position;
			while (Time.time < 30) {
				run(0.5f);
				// A rest is a half second in which the spot moves less than 0.01. It is recorded
				// only if its x differs from the last rest by more than 1, so a long stop counts
				// once.
				if (Vector3.Distance(spot.position, last) < 0.01f && (rests.Count == 0 || Mathf.Abs(spot.position.x - rests[rests.Count - 1]) > 1)) rests.Add(MathF.Round(spot.position.x));
				last = spot.position;
			}
			// The rests recorded within 30 s must begin with the expected stops: back and forth on
			// the open curve, round again on the closed one.
			Assert.StartsWith(stops, string.Join(" ", rests));
		}
	}

	[Fact]
	public void patrolStopsForTheChaseAndResumesAfterTheReturn()
	{
		reload();
		listen("statechange Searchlight safe");
		GameScene.boat.transform.position = new Vector3(500, 5, 500);
		run(7.5f);
		announce(State.Chasing);
		Vector3 stopped = spot.position;
		run(2);
		Assert.Equal(stopped, spot.position);
		announce(State.Returning);
		run(1.5f);
		// Exactly one safe notification arrives, despite the handlers the first scene left on the
		// bus.
		Assert.Equal(new[] { "statechange Searchlight safe" }, heard);
		Assert.Equal(State.Searching, Searchlight.state);
		run(5);
		Assert.Equal(100, MathF.Round(spot.position.x));
	}

	[Fact]
	public void searchlightChasesOnlyThePlayerAndOnlyWhileSearching()
	{
		listen("statechange Searchlight");
		GameScene.rock.transform.position = new Vector3(0, 0, 60);
		// The rock sits in the patrol but is not the player. After 8.2 s the only chase is the
		// boat's, with one notification.
		run(8.2f);
		Assert.Equal((State.Chasing, 1), (Searchlight.state, heard.Count));
		Vector3 found = GameScene.boat.transform.position;
		GameScene.boat.transform.position = new Vector3(500, 5, 500);
		Engine.Step();
		// One step after the boat leaves, the state turns to Returning.
		Assert.Equal((State.Returning, 2), (Searchlight.state, heard.Count));
		GameScene.boat.transform.position = found;
		run(1.5f);
		// Bringing the boat back while returning starts no new chase; the state simply settles to
		// Searching.
		Assert.Equal((State.Searching, 2), (Searchlight.state, heard.Count));
	}

	[Fact]
	public void lightBeamAimsAtTheSpotShowsTheChaseAndSwitchesOff()
	{
		reload();
		var light = GameScene.lighthouse.GetComponent<LightBeam>();
		run(5);
		// A dot product above 0.999 means the beam points within about 2.6 degrees of the spot.
		Assert.True(Vector3.Dot(light.lightBeam.forward, (spot.position - light.lightBeam.position).normalized) > 0.999f);
		announce(State.Chasing);
		Assert.True(GameScene.lighthouse.GetComponent<Animator>().GetBool("isSeen"));
		announce(State.Returning);
		Assert.False(GameScene.lighthouse.GetComponent<Animator>().GetBool("isSeen"));
		NotificationServer.notify("switch off");
		Assert.False(light.lightBeam.gameObject.activeSelf || GameScene.spot.activeSelf);
	}

	[Fact]
	public void landingOffersTheTakeoverToThePlayerUntilItIsDone()
	{
		listen("show TakeoverButton", "hide TakeoverButton", "switch off");
		Vector3 landing = GameScene.landing.transform.position;
		foreach (var (gameObject, at) in new[] { (GameScene.rock, landing), (GameScene.boat, landing), (GameScene.boat, Vector3.one * 500), (GameScene.boat, landing) }) {
			gameObject.transform.position = at;
			run(0.1f);
		}
		announce(State.Chasing);
		announce(State.Returning);
		NotificationServer.register("play sfx", argument => heard.Add(argument as string));
		GameScene.landing.GetComponent<LighthouseLanding>().switchOff();
		GameScene.boat.transform.position = Vector3.one * 500;
		run(0.1f);
		// Each key is cut to its first word. Expected: show and hide as the boat arrives, leaves
		// and comes back, with the rock alone doing nothing. Then come two hides while the state
		// changes, and switchOff's assassination sound and switch off. The boat leaving afterwards
		// sends nothing.
		Assert.Equal("show hide show hide hide assassination switch", string.Join(" ", heard.ConvertAll(key => key.Split(' ')[0])));
	}

	[Fact]
	public void cameraFollowsAndRisesWhenTheFirstThingInTheWayObstructsIt()
	{
		var follow = GameScene.cameraRig.GetComponent<CustomSmoothFollow>();
		// A large damping lets the camera reach its target in one step, so each offset() reading
		// is final.
		follow.damping = Vector3.one * 100;
		Vector3 offset() { Engine.Step(); return follow.transform.position - GameScene.boat.transform.position; }
		Assert.Equal("(-200.00, 200.00, 0.00)", offset().ToString());
		var wall = GameScene.make("Wall", GameScene.boat.transform.position + new Vector3(-100, 100, 0), Vector3.one * 20);
		wall.layer = 8;
		// The wall, on layer 8, sits on the line between boat and camera, so the camera comes
		// closer and higher.
		Assert.Equal("(-100.00, 250.00, 0.00)", offset().ToString());
		GameScene.make("Shed", GameScene.boat.transform.position + new Vector3(-150, 150, 0), Vector3.one * 20);
		// The shed, on the default layer, is now the first thing on that line, so the camera goes
		// back to the plain offset although the wall is still there.
		Assert.Equal("(-200.00, 200.00, 0.00)", offset().ToString());
	}

	[Fact]
	public void dontRotateKeepsItsWorldRotation()
	{
		var flag = Engine.objects.Find(o => o.name == "Flag").transform;
		Engine.Step();
		GameScene.boat.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
		Engine.Step();
		// After the boat turns 90 degrees, the flag still faces world forward.
		Assert.InRange(Vector3.Distance(flag.forward, Vector3.forward), 0, 0.001f);
	}
}
