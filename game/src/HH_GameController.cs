using UnityEngine;

/// <summary>
/// The level being played and the game's state.
/// </summary>
public class HH_GameController : MonoBehaviour
{
	public static HH_GameController Instance { get; private set; }

	public bool ShowOffers;
	public GameState State;
	public HH_Level CurrentLevel;

	private void Awake()
	{
		Instance = this;
	}

	public bool UpgradeScreen()
	{
		return HH_UIController.Instance.CurrentState == HH_UIScreenState.UpgradeScreen;
	}

	/// <summary>
	/// Back to the menu state, the profiles saved when asked, and with toMenu the UI back to level
	/// select.
	/// </summary>
	public void UnloadLevel(bool toMenu, bool save)
	{
		State = GameState.Menu;

		if (save)
			HH_ProfileController.Instance.Save();

		if (toMenu)
			HH_UIController.Instance.LevelEnded();
	}
}
