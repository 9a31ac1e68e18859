/// <summary>
/// Four values: idle, moving right, moving left, and the end of a horizontal move.
/// </summary>
public enum SupplementShootingPlayerMoveStatus
{
    Idle, MoveRight, MoveLeft, EndMoveHorizontal
}
