/// <summary>
/// Three values: none, showing the logo, and selecting a game.
/// </summary>
public enum MenuStatus
{
    None, ShowingLogo, SelectingGame
}
