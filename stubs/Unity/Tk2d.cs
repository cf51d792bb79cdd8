// Stand-in for 2D Toolkit (the tk2d* classes), which can't be had here: the members that the game's
// scripts call, written from those calls.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);
	public event ButtonHandlerDelegate ButtonPressedEvent;

	public AudioClip buttonPressedSound;

	/// <summary>A press, as if the player clicked the button: its sound, then its event.</summary>
	public void SimulateClickImmediately()
	{
		SimulateClickSound();
		if (ButtonPressedEvent != null) ButtonPressedEvent(this);
	}

	/// <summary>The press sound only.</summary>
	public void SimulateClickSound()
	{
		AudioSource.Played(buttonPressedSound);
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public Vector3 scale = Vector3.one;

	/// <summary>A plain estimate: each character one unit wide and the line one unit high, times the scale.</summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		var size = new Vector3(str.Length * scale.x, scale.y, 0f);
		return new Bounds(new Vector3(size.x / 2f, size.y / 2f), size);
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = new Color { r = 1f, g = 1f, b = 1f, a = 1f };
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value;
}

public class tk2dUITextInput : MonoBehaviour
{
	public string Text = string.Empty;
}

public class tk2dUIScrollbar : MonoBehaviour
{
}
