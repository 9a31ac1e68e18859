/// <summary>
/// Four values: idle, moving right, moving left, and the end of a move.
/// </summary>
public enum PaddlePlayerStatus
{
    Idle, MoveRight, MoveLeft, EndMove
}
