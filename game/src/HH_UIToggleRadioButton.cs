using UnityEngine;

/// <summary>
/// A toggle: each press of the button on its object flips IsOn.
/// </summary>
public class HH_UIToggleRadioButton : MonoBehaviour
{
	public bool IsOn;

	private void Start()
	{
		GetComponent<tk2dButton>().ButtonPressedEvent += onButton;
	}

	private void onButton(tk2dButton source)
	{
		IsOn = !IsOn;
	}
}
