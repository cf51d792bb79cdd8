/// <summary>
/// Whether the player is in the menus or playing; HH_TimeController counts down only in Game.
/// </summary>
public enum GameState
{
	Menu,
	Game
}
