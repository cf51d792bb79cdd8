using UnityEngine;

public class HH_UISwitchCursor : MonoBehaviour
{
	/// <summary>
	/// Whether the system cursor is used rather than the game's.
	/// </summary>
	public static bool IsMouseSystem = true;
}
