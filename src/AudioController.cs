/*
 * Plays music, ambience and effects by clip name from notifications, using a fixed pool of
 * AudioSources for each category. Awake subscribes the handlers and OnDestroy removes the same
 * pairs. Start silences every source and starts the ocean ambience. Music and ambience crossfade:
 * playing sources fade out over one second, then stop and clear, while an idle source takes the
 * new clip and fades up. Effects play at once on the first idle source.
 */
using UnityEngine;
using System.Globalization;

public class AudioController : MonoBehaviour
{
   
	public Transform objectA;
	public Transform objectB;
	
	// too lazy to make dynamic, doubt they'll want more than this
	public AudioSource[] bgmSources;
	public AudioSource[] ambSources;
	public AudioSource[] sfxSources;
	
	public AudioClip[] bgmClips;
	public AudioClip[] ambClips;
	public AudioClip[] sfxClips;

    private void Awake()
    {
        NotificationServer.register("play bgm", playBgm);
        NotificationServer.register("play amb", playAmb);
        NotificationServer.register("play sfx", playSfx);
        NotificationServer.register("fade bgm", fadeBgm);
        NotificationServer.register("fade amb", fadeAmb);
        NotificationServer.register("statechange Searchlight", searchlightStateChanged);
    }

    private void OnDestroy()
    {
        NotificationServer.unregister("play bgm", playBgm);
        NotificationServer.unregister("play amb", playAmb);
        NotificationServer.unregister("play sfx", playSfx);
        NotificationServer.unregister("fade bgm", fadeBgm);
        NotificationServer.unregister("fade amb", fadeAmb);
        NotificationServer.unregister("statechange Searchlight", searchlightStateChanged);
    }
    // Use this for initialization
    void Start ()
	{
		//Make sure all Playlist slots are off
		for (int i = 0; i < bgmSources.Length; i++) {
			// Zeroed volumes make the first fade-in on each source ramp up from silence.
			bgmSources[i].volume = 0;
		}
		for (int i = 0; i < ambSources.Length; i++) {
			ambSources[i].volume = 0;
		}
		for (int i = 0; i < sfxSources.Length; i++) {
			sfxSources[i].volume = 0;
		}
		
		NotificationServer.notify("play amb", "oceanAmbience:0.4");
	}

	public void doMusicMix()
	{
		NotificationServer.notify("play bgm", "tense:0.75");
	}

	public void searchlightStateChanged()
	{
		if (Searchlight.state == Searchlight.SearchState.Chasing) {
			NotificationServer.notify("play sfx", "shipSpotted:0.5");
			NotificationServer.notify("play bgm", "attack:9");
		}
		else {
			doMusicMix();
		}
	}

	public void playAmb(object audioNameObj)
	{
		// Argument format is "name:volume", e.g. "shipSpotted:0.5" gives clip name and 0.5;
		// without a colon the volume stays 1.
		string audioName = audioNameObj as string;
		// The "as string" cast turns non-string arguments into null, so they are ignored like
		// empty ones.
		if (audioName == null || audioName == string.Empty) {
			return;
		}
		
		string[] pieces = audioName.ToLower().Split(':');
		audioName = pieces[0];
		float volTarget = 1;
		if (pieces.Length > 1) {
			// Invariant culture parses "0.4" the same in any locale; text that does not parse
			// leaves volTarget at 0, so the clip starts silent.
			float.TryParse(pieces[1], NumberStyles.Float, CultureInfo.InvariantCulture, out volTarget);
		}
		
		AudioClip pickedClip = null;
		// Lower-case comparison makes names case-insensitive; the first match wins, and an unknown
		// name returns before any source is touched.
		foreach (var clip in ambClips) {
			if (clip.name.ToLower() == audioName) {
				pickedClip = clip;
				break;
			}
		}
		
		if (pickedClip == null) {
			return;
		}
		
		// fade anything not playing this clip
		bool foundEmpty = false;
		// Every playing source fades out, and only the first idle one takes the new clip; if all
		// are playing, the clip does not start.
		foreach (var source in ambSources) {
			if (source.isPlaying) {
				LeanTween.cancel(source.gameObject);
				// Ignoring time scale keeps the fade running while Time.timeScale is zero.
				LeanTween.value(source.gameObject, source.volume, 0, 1).setOnUpdate(val => source.volume = val).setOnComplete(() => { source.Stop(); source.clip = null; }).setIgnoreTimeScale(true);
			}
			else if (!foundEmpty) {
				LeanTween.cancel(source.gameObject);
				foundEmpty = true;
				
				source.clip = pickedClip;
				source.Play();
				
				LeanTween.value(source.gameObject, source.volume, volTarget, 1).setOnUpdate(val => source.volume = val).setIgnoreTimeScale(true);
			}
		}
	}
	
	public void playSfx(object audioNameObj)
	{
		string audioName = audioNameObj as string;
		if (audioName == null || audioName == string.Empty) {
			return;
		}
		
		string[] pieces = audioName.ToLower().Split(':');
		audioName = pieces[0];
		float volTarget = 1;
		if (pieces.Length > 1) {
			float.TryParse(pieces[1], NumberStyles.Float, CultureInfo.InvariantCulture, out volTarget);
		}
		
		AudioClip pickedClip = null;
		foreach (var clip in sfxClips) {
			if (clip.name.ToLower() == audioName) {
				pickedClip = clip;
				break;
			}
		}
		
		if (pickedClip == null) {
			return;
		}
		
		// When every source is busy the effect is dropped; effects are set straight to their
		// volume rather than faded in.
		foreach (var source in sfxSources) {
			if (!source.isPlaying) {
				LeanTween.cancel(source.gameObject);
				
				source.clip = pickedClip;
				source.volume = volTarget;
				source.Play();
				break;
			}
		}
	}
	
	
	
	public void playBgm(object audioNameObj)
	{
		string audioName = audioNameObj as string;
		if (audioName == null || audioName == string.Empty) {
			return;
		}
		
		audioName = audioName.ToLower();
		
		// "tense:0.75/attack:9" becomes one call per trimmed piece, in order.
		string[] tracks = audioName.Split('/');
		if (tracks.Length > 1) {
			foreach(var name in tracks) {
				playBgm(name.Trim());
			}
			return;
		}
		
		string[] pieces = audioName.Split(':');
		audioName = pieces[0];
		float volTarget = 1;
		if (pieces.Length > 1) {
			float.TryParse(pieces[1], NumberStyles.Float, CultureInfo.InvariantCulture, out volTarget);
		}
		
		AudioClip pickedClip = null;
		foreach (var clip in bgmClips) {
			if (clip.name.ToLower() == audioName) {
				pickedClip = clip;
				break;
			}
		}
		
		if (pickedClip == null) {
			return;
		}
		
		AudioSource foundEmpty = null;
		
		// This holds the sample position of the last playing source, in array order, that holds a
		// different clip. The new track starts there, or at 0 if nothing else plays.
		int timeSamples = 0;
		foreach (var source in bgmSources) {
			// A source already holding the clip is reused instead of faded, and it wins over an
			// idle source found earlier. Cancelling also stops a pending fade-out that would stop
			// it and clear its clip.
			if (source.clip != null && source.clip == pickedClip) {
				LeanTween.cancel(source.gameObject);
				foundEmpty = source;
				continue;
			}
			
			if (source.isPlaying) {
				// fade out
				timeSamples = source.timeSamples;
				LeanTween.cancel(source.gameObject);
				LeanTween.value(source.gameObject, source.volume, 0, 1).setOnUpdate(val => source.volume = val).setOnComplete(() => { source.Stop(); source.clip = null; }).setIgnoreTimeScale(true);
			}
			else if (foundEmpty == null) {
				// clear to find empty
				LeanTween.cancel(source.gameObject);
				foundEmpty = source;
			}
		}
		// A stopped chosen source, even one still holding this clip, restarts at timeSamples and
		// fades up from its current volume.
		if (foundEmpty != null && !foundEmpty.isPlaying) {
			LeanTween.cancel(foundEmpty.gameObject);
			
			foundEmpty.clip = pickedClip;
			foundEmpty.timeSamples = timeSamples;
			foundEmpty.Play();
			
			LeanTween.value(foundEmpty.gameObject, foundEmpty.volume, volTarget, 1).setOnUpdate(val => foundEmpty.volume = val).setIgnoreTimeScale(true);
		}
		else if (foundEmpty != null && foundEmpty.isPlaying) {
			
			// Already playing: there is no restart, just a one-second ramp to the new target, e.g.
			// 0.3 to 0.75 for "tense:0.75".
			LeanTween.cancel(foundEmpty.gameObject);
			LeanTween.value(foundEmpty.gameObject, foundEmpty.volume, volTarget, 1).setOnUpdate(val => foundEmpty.volume = val).setIgnoreTimeScale(true);
		}
	}
	
	public void fadeBgm()
	{
		//Make sure all Playlist slots are off
		foreach (var source in bgmSources) {
			// Only playing sources fade; their completion stops and clears them, so playBgm later
			// sees them as free.
			if (source.isPlaying) {
				LeanTween.cancel(source.gameObject);
				LeanTween.value(source.gameObject, source.volume, 0, 1).setOnUpdate(val => source.volume = val).setOnComplete(() => { source.Stop(); source.clip = null; }).setIgnoreTimeScale(true);
			}
		}
	}

	public void fadeAmb()
	{
		//Make sure all Playlist slots are off
		foreach (var source in ambSources) {
			if (source.isPlaying) {
				LeanTween.cancel(source.gameObject);
				LeanTween.value(source.gameObject, source.volume, 0, 1).setOnUpdate(val => source.volume = val).setOnComplete(() => { source.Stop(); source.clip = null; }).setIgnoreTimeScale(true);
			}
		}
	}
}
