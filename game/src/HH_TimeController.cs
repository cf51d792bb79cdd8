using UnityEngine;

/// <summary>
/// The level's time left, counting down while the game is played.
/// </summary>
public class HH_TimeController : MonoBehaviour
{
	public static HH_TimeController Instance { get; private set; }

	public float TimeLeft;

	private void Awake()
	{
		Instance = this;
	}

	public void SetTime(float seconds)
	{
		TimeLeft = seconds;
	}

	private void Update()
	{
		if (HH_GameController.Instance.State == GameState.Game)
			TimeLeft -= Time.deltaTime;
	}
}
