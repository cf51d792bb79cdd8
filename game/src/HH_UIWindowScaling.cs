using System.Collections;
using UnityEngine;

/// <summary>
/// Scales a window up from nothing to its own scale, or down to nothing, in real time.
/// </summary>
public class HH_UIWindowScaling : MonoBehaviour
{
	public IEnumerator ShowCoroutine(HH_UIAnimatingWindow window)
	{
		return Scale(window, 0f, 1f);
	}

	public IEnumerator HideCoroutine(HH_UIAnimatingWindow window)
	{
		return Scale(window, 1f, 0f);
	}

	private IEnumerator Scale(HH_UIAnimatingWindow window, float from, float to)
	{
		var startTime = Time.realtimeSinceStartup;
		var time = 0f;
		while (time < 1f)
		{
			time = (Time.realtimeSinceStartup - startTime) * HH_Constants.WindowsFadingTimeMultiplier;
			window.window.transform.localScale = window.baseScale * Mathf.Lerp(from, to, time);
			yield return null;
		}

		window.EndWindowAnimation();
	}
}
