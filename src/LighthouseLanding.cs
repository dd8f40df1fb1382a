/*
 * Shows the takeover button while the player is in this trigger and no chase is on, and hides it
 * on exit or when a chase starts. After switchOff, trigger and state events do nothing.
 */
using UnityEngine;

public class LighthouseLanding : MonoBehaviour
{
    public bool switchedOff;
	/// <summary>
	/// Set only when a show was sent, so each hide pairs with one show.
	/// </summary>
	bool isTriggering;

	void Awake()
	{
		NotificationServer.register("statechange Searchlight", searchlightStateChanged);
	}

	void OnDestroy()
	{
		NotificationServer.unregister("statechange Searchlight", searchlightStateChanged);
	}
	
	void OnTriggerEnter(Collider other)
	{
        if (switchedOff) return;

		if (other.tag != "Player")
			return;

		// Entering during a chase shows nothing, and the button stays hidden after the chase until
		// the player re-enters.
		if (Searchlight.state == Searchlight.SearchState.Chasing)
			return;

		if (isTriggering)
			return;

		isTriggering = true;
		NotificationServer.notify("show TakeoverButton");
	}


    void OnTriggerExit(Collider other)
    {
        if (switchedOff) return;

		if (other.tag != "Player")
			return;

		if (!isTriggering)
			return;

		isTriggering = false;
		NotificationServer.notify("hide TakeoverButton");
	}

	void searchlightStateChanged()
	{
        if (switchedOff) return;

        if (isTriggering && Searchlight.state == Searchlight.SearchState.Chasing) {
			isTriggering = false;
			
			NotificationServer.notify("hide TakeoverButton");
		}
	}
	
	public void switchOff()
	{
		switchedOff = true;
		
		NotificationServer.notify("hide TakeoverButton");
		NotificationServer.notify("play sfx", "assassination");
		NotificationServer.notify("switch off");
	}
}
