using System;
using UnityEngine;

/// <summary>
/// A popup with a text; HH_UIController.ShowPopUp makes it the Instance.
/// </summary>
public class HH_UIPopUpBase : MonoBehaviour
{
	public static HH_UIPopUpBase Instance;

	[SerializeField] private tk2dTextMesh text;

	/// <summary>
	/// Called with true when the popup is accepted, false when declined.
	/// </summary>
	public Action<bool> OnFinish;

	public void SetParameters(string text)
	{
		this.text.text = text;
	}

	public void EscapePressed()
	{
		if (OnFinish != null)
			OnFinish(false);
		HH_UIController.Instance.SimulateBackButton();
	}
}
