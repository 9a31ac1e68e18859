/// <summary>
/// Four states: idle, moving right, moving left, ending a move.
/// </summary>
public enum RacketPlayerStatus
{
    Idle, MoveRight, MoveLeft, EndMove
}
