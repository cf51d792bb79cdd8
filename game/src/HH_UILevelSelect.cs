using UnityEngine;

public class HH_UILevelSelect : MonoBehaviour
{
	public static HH_UILevelSelect Instance { get; private set; }

	public int CurrentLocation;

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Keeps the balance before the level, shows the HUD and starts the level through the lets-go
	/// animation.
	/// </summary>
	public void StartNextLevel()
	{
		HH_PointsController.Instance.OldBalance = HH_ProfileController.Instance.CurrentProfile.Balance;
		HH_UIController.Instance.CurrentState = HH_UIScreenState.HUD;
		StartCoroutine(HH_UIController.Instance.InitLetsGoCoroutine());
	}
}
