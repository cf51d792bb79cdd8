/*
 * Deletes the slot stored in deletedProfile when this confirm button is pressed.
 */
using UnityEngine;

public class HH_ProfileDeleteButton : MonoBehaviour
{
	private tk2dButton button;

	private void Start()
	{
		button = GetComponent<tk2dButton>();
		button.ButtonPressedEvent += onButton;
	}

	private void OnDestroy()
	{
		if (button)
		{
			button.ButtonPressedEvent -= onButton;
		}
	}

	private void onButton(tk2dButton source)
	{
		HH_ProfileController.Instance.DeleteProfile(HH_ProfileController.Instance.deletedProfile);
	}
}
