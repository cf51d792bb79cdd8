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
	/// Shows the HUD and starts the level through the lets-go animation.
	/// </summary>
	public void StartNextLevel()
	{
		HH_UIController.Instance.CurrentState = HH_UIScreenState.HUD;
		StartCoroutine(HH_UIController.Instance.InitLetsGoCoroutine());
	}
}
