using UnityEngine;

/// <summary>
/// Activeness forwarding.
/// </summary>
public class ActivenessForwarding : MonoBehaviour
{
	/// <summary>
	/// The followers.
	/// </summary>
	public GameObject[] followers;

	/// <summary>
	/// The invert followers.
	/// </summary>
	public GameObject[] invertFollowers;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Followers take this object's active state and invert followers take the opposite one.
		for (int i = 0; i < followers.Length; i++)
		{
			followers[i].SetActive(true);
		}
		for (int i = 0; i < invertFollowers.Length; i++)
		{
			invertFollowers[i].SetActive(false);
		}
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// Disabling applies the reverse of OnEnable to both groups.
		for (int i = 0; i < followers.Length; i++)
		{
			followers[i].SetActive(false);
		}

		for (int i = 0; i < invertFollowers.Length; i++)
		{
			invertFollowers[i].SetActive(true);
		}	
	}
}
