/// <summary>
/// Six states: idle, four move directions, and the end of a move.
/// </summary>
public enum TankMoveStatus
{
    Idle, MoveRight, MoveLeft, MoveUp, MoveDown, EndMove
}
