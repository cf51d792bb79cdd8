using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A window that is being shown or hidden. While any is in windows, HH_UIController waits.
/// </summary>
public class HH_UIAnimatingWindow
{
	public static List<HH_UIAnimatingWindow> windows = new List<HH_UIAnimatingWindow>();

	public readonly GameObject window;
	private readonly bool isShowing;
	private readonly bool shouldAnimate;

	public Vector3 baseScale;
	public Color[] spritesBaseColor = new Color[0];
	public tk2dBaseSprite[] sprites = new tk2dBaseSprite[0];
	public tk2dTextMesh[] labels = new tk2dTextMesh[0];

	public HH_UIAnimatingWindow(GameObject window, bool isShowing, bool shouldAnimate, HH_UIWindowScaling scaling)
	{
		this.window = window;
		this.isShowing = isShowing;
		this.shouldAnimate = shouldAnimate;
		baseScale = window.transform.localScale;
	}

	/// <summary>
	/// Leaves the window as the animation leaves it at its end, also when it was cut short.
	/// </summary>
	public void EndWindowAnimation()
	{
		if (shouldAnimate)
		{
			window.transform.localScale = baseScale;
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].color = spritesBaseColor[i];
			}

			foreach (var label in labels)
			{
				label.gameObject.SetActive(true);
			}
		}

		if (!isShowing)
			window.SetActive(false);

		windows.Remove(this);
	}
}
