/*
 * Keeps the beam aimed at its target each frame and sets the Animator's isSeen flag while the
 * searchlight chases. On "switch off" it deactivates both beam and target.
 */
using UnityEngine;

public class LightBeam : MonoBehaviour {

	public Transform target;
	public Transform lightBeam;
		
	// Use this for initialization
	void Start ()
	{
		NotificationServer.register("statechange Searchlight", toggleState);
		NotificationServer.register("switch off", switchOff);
	}

	void OnDestroy()
	{
		NotificationServer.unregister("statechange Searchlight", toggleState);
		NotificationServer.unregister("switch off", switchOff);
	}
	
	// Update is called once per frame
	void Update ()
	{
		lightBeam.LookAt(target);
	}

	private void toggleState()
	{
		// Fetches the Animator on this object each time; isSeen is false in every non-chasing
		// state.
		GetComponent<Animator>().SetBool("isSeen", Searchlight.state == Searchlight.SearchState.Chasing);
	}

	private void switchOff()
	{
		lightBeam.gameObject.SetActive(false);
		target.gameObject.SetActive(false);
	}
}
