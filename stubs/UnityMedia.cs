// Plain stand-in for Unity's audio, animation and rendering parts that the scripts touch.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal int samples, frequency;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
	}

	public class AudioSource : Behaviour
	{
		float sourceVolume = 1;
		public AudioClip clip;
		public bool loop;
		public int timeSamples;
		public bool isPlaying { get; private set; }

		public float volume { get => sourceVolume; set => sourceVolume = Mathf.Clamp01(value); }

		public void Play() => isPlaying = clip != null;

		public void Stop()
		{
			isPlaying = false;
			timeSamples = 0;
		}

		void Update()
		{
			if (!isPlaying) return;
			timeSamples += (int)(clip.frequency * Time.deltaTime);
			if (timeSamples < clip.samples) return;
			if (loop) timeSamples %= clip.samples;
			else Stop();
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string name, bool value) => bools[name] = value;

		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	public struct Keyframe
	{
		public float time, value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

		/// <summary>
		/// Straight between keys, held flat before the first and after the last.
		/// </summary>
		public float Evaluate(float time)
		{
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
			}
			return keys[keys.Length - 1].value;
		}
	}
}
