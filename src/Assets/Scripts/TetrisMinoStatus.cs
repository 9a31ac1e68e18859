/// <summary>
/// Piece commands that TetrisFiveMino.Update obeys like arrow keys; End values reset to Idle.
/// </summary>
public enum TetrisMinoStatus
{
    Idle, MoveRight, MoveLeft, EndMoveHorizontal, MoveDown, EndMoveDown, Rotate
}
