// Plain stand-in for the LeanTween tweening library: value, move and delayed-call tweens, run each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
	internal GameObject gameObject;
	internal float from, to, time, passed;
	internal Action<float> onUpdate;
	internal Action onComplete;
	internal AnimationCurve ease;

	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setEase(AnimationCurve easeCurve) { ease = easeCurve; return this; }
	public LTDescr setIgnoreTimeScale(bool useUnScaledTime) => this;
}

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static GameObject runner;

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		// The runner goes with its scene, and the tweens of that scene with it.
		if (!runner) {
			tweens.Clear();
			runner = new GameObject("LeanTween");
			runner.AddComponent<LeanTweenRunner>();
		}
		var tween = new LTDescr { gameObject = gameObject, from = from, to = to, time = time };
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Vector3 from = gameObject.transform.position;
		return value(gameObject, 0, 1, time).setOnUpdate(ratio => gameObject.transform.position = from + (to - from) * ratio);
	}

	public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) => value(gameObject, 0, 1, delayTime).setOnComplete(callback);

	public static void cancel(GameObject gameObject, bool callOnComplete = false)
	{
		var cancelled = tweens.FindAll(tween => tween.gameObject == gameObject);
		tweens.RemoveAll(cancelled.Contains);
		if (!callOnComplete) return;
		foreach (var tween in cancelled) tween.onComplete?.Invoke();
	}

	internal static void update()
	{
		// Tweens started by a callback begin next frame; cancelled ones stop at once.
		foreach (var tween in tweens.ToArray()) {
			if (!tweens.Contains(tween)) continue;
			tween.passed += Time.deltaTime;
			float ratio = tween.time > 0 ? Mathf.Clamp01(tween.passed / tween.time) : 1;
			tween.onUpdate?.Invoke(tween.from + (tween.to - tween.from) * (tween.ease != null ? tween.ease.Evaluate(ratio) : ratio));
			if (ratio < 1) continue;
			tweens.Remove(tween);
			tween.onComplete?.Invoke();
		}
	}
}

class LeanTweenRunner : MonoBehaviour
{
	void Update() => LeanTween.update();
}
