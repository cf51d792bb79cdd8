/*
 * Reports whether the screen is in full screen, read live each time.
 */
using UnityEngine;

public class HH_UISwitchFullscreen : MonoBehaviour
{
	public static bool CurrentIsFullscreen
	{
		get { return Screen.fullScreen; }
	}
}
