using UnityEngine;

public class HH_PointsController : MonoBehaviour
{
	public static HH_PointsController Instance { get; private set; }

	/// <summary>
	/// The balance before the level.
	/// </summary>
	public int OldBalance;

	private void Awake()
	{
		Instance = this;
	}
}
