/// <summary>
/// The game modes, numbered as GameLayer stores them in "game_mode".
/// </summary>
public enum GameModeType {
	single = 0,
	super = 1,
	fast = 2
}
