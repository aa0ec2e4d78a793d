/// <summary>
/// The game's three phases: main menu, a round in play, and a lost round.
/// </summary>
public enum GameState
{
    MainMenu,
    Playing,
    Lost
}
