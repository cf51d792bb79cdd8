using UnityEngine;

/// <summary>
/// A screen's Back (Escape) and Forward (Enter) buttons.
/// </summary>
public class HH_UINavigator : MonoBehaviour
{
	public tk2dButton Back;
	public tk2dButton Forward;
}
