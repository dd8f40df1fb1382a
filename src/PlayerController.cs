using UnityEngine;

/// <summary>
/// The player's boat.
/// </summary>
public class PlayerController : MonoBehaviour
{
	public static PlayerController instance;

	public int health = 3;

	void Awake()
	{
		instance = this;
	}

	public void takeOneDamage()
	{
		health--;
	}
}
