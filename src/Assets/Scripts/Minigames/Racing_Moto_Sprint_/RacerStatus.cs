/// <summary>
/// Three states: idle, moving left, moving right.
/// </summary>
public enum RacerStatus
{
    Idle, MoveLeft, MoveRight
}
