/// <summary>
/// Four states: idle, moving right, moving left, horizontal move ending.
/// </summary>
public enum ShootingPlayerMoveStatus
{
    Idle, MoveRight, MoveLeft, EndMoveHorizontal
}
