/// <summary>
/// A level's goals and what the player has obtained in it.
/// </summary>
public class HH_Level
{
	/// <summary>
	/// In seconds.
	/// </summary>
	public float LevelLength;

	// Money goals.
	public int Target;
	public int StarTarget;
	public int Obtained;

	public bool TargetReached()
	{
		return Obtained >= Target;
	}

	public bool StarTargetReached()
	{
		return Obtained >= StarTarget;
	}
}
