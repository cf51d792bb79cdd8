/*
 * Pausing sets Time.timeScale to 0 and shows the Pause screen, remembering the screen it left;
 * resuming sets the scale back to 1 and returns to that screen.
 */
using UnityEngine;

public class HH_PauseController : MonoBehaviour
{
	public static HH_PauseController Instance { get; private set; }

	public tk2dButton[] pauseButtons = new tk2dButton[0];

	private HH_UIScreenState pausedState;

	private void Awake()
	{
		Instance = this;
	}

	public void PauseGame(tk2dButton source)
	{
		Time.timeScale = 0f;
		// Pausing twice before resuming stores Pause itself as the state to return to.
		pausedState = HH_UIController.Instance.CurrentState;
		HH_UIController.Instance.CurrentState = HH_UIScreenState.Pause;
	}

	public void ResumeGame(tk2dButton source)
	{
		Time.timeScale = 1f;
		HH_UIController.Instance.CurrentState = pausedState;
	}
}
