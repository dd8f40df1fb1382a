using UnityEngine;

/// <summary>
/// The searchlight's spot: finding the player starts a chase, losing it starts the return.
/// </summary>
public class Searchlight : MonoBehaviour
{
	public enum SearchState { Searching, Chasing, Returning }

	public static SearchState state = SearchState.Searching;

	void Awake()
	{
		// Lighthouse sends this once the spot is back on its patrol.
		NotificationServer.register("statechange Searchlight safe", searchAgain);
	}

	void OnDestroy()
	{
		NotificationServer.unregister("statechange Searchlight safe", searchAgain);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player" && state == SearchState.Searching) {
			changeState(SearchState.Chasing);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" && state == SearchState.Chasing) {
			changeState(SearchState.Returning);
		}
	}

	void changeState(SearchState newState)
	{
		state = newState;
		NotificationServer.notify("statechange Searchlight");
	}

	void searchAgain()
	{
		// Not announced: Lighthouse has already scheduled its next patrol leg.
		state = SearchState.Searching;
	}
}
