using UnityEngine;

/// <summary>
/// Marks a button that HH_UIController wires to go back, to play the close sound, or both.
/// </summary>
public class HH_BackButton : MonoBehaviour
{
	public bool HasOnlySoundNoAction;
	public bool HasCloseWindowSound;
}
