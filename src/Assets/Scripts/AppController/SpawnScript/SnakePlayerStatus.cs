/// <summary>
/// Six values: idle, the four moves, and the end of a move.
/// </summary>
public enum SnakePlayerStatus
{
    Idle, MoveRight, MoveLeft, MoveUp, MoveDown, EndMove
}
