using UnityEngine;

public class HH_UILevelEnd : MonoBehaviour
{
	public static HH_UILevelEnd Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Nothing in this source delays the level end screen.
	/// </summary>
	public bool ShouldDelay()
	{
		return false;
	}
}
