using UnityEngine;

/// <summary>
/// A plain animation that HH_UIController waits for while it plays.
/// </summary>
public class HH_Animations : MonoBehaviour
{
	public bool isPlaying;
}
