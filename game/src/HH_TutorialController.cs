using UnityEngine;

public class HH_TutorialController : MonoBehaviour
{
	public static HH_TutorialController Instance { get; private set; }

	/// <summary>
	/// The tutorial on screen, none at first.
	/// </summary>
	public GameObject currentTutorial;

	private void Awake()
	{
		Instance = this;
	}
}
