using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start: does Unity's part for the game's scene on the stand-in engine, and prints what a
/// player would see and hear.
/// </summary>
public static class Program
{
	static bool sailing;
	static float clickAt = float.PositiveInfinity;

	static string boatAt => "boat at " + GameScene.boat.transform.position;

	public static void Main()
	{
		Random.InitState(4);
		GameScene.build();
		foreach (var key in new[] { "play amb", "play bgm", "play sfx" }) {
			NotificationServer.register(key, argument => Debug.Log(key + " " + argument));
		}
		NotificationServer.register("statechange Searchlight", () => Debug.Log("searchlight " + Searchlight.state + ", " + boatAt));
		NotificationServer.register("statechange Searchlight safe", () => {
			Debug.Log("searchlight safe; the boat sails for the landing");
			sailing = true;
		});
		// The scene's Takeover button: shown as text, clicked a second later.
		NotificationServer.register("show TakeoverButton", () => {
			Debug.Log("[Takeover] button shown");
			sailing = false;
			clickAt = Time.time + 1;
		});
		NotificationServer.register("hide TakeoverButton", () => Debug.Log("[Takeover] button hidden"));
		NotificationServer.register("switch off", () => Debug.Log("the lighthouse goes dark"));

		var seen = new HashSet<GameObject>();
		var boat = GameScene.boat.GetComponent<Rigidbody>();
		while (Time.time < 30) {
			if (sailing) {
				Vector3 way = Vector3.ProjectOnPlane(GameScene.landing.transform.position - GameScene.boat.transform.position, Vector3.up);
				boat.velocity = way.normalized * 15 + Vector3.up * boat.velocity.y;
			}
			if (Time.time >= clickAt) {
				clickAt = float.PositiveInfinity;
				Debug.Log("[Takeover] clicked");
				GameScene.landing.GetComponent<LighthouseLanding>().switchOff();
			}
			Engine.Step();
			foreach (var gameObject in Engine.objects) {
				if (gameObject.name.EndsWith("(Clone)") && seen.Add(gameObject)) Debug.Log(gameObject.name.Replace("(Clone)", "") + " at " + gameObject.transform.position + ", " + boatAt);
			}
		}
	}
}
