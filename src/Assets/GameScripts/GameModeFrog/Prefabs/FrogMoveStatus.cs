/// <summary>
/// Five values: idle and a move in each of four directions.
/// </summary>
public enum FrogMoveStatus
{
    Idle, MoveRight, MoveLeft, MoveUp, MoveDown
}
