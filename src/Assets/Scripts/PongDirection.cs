/// <summary>
/// The same five values, in the same order, as BallDirection.
/// </summary>
public enum PongDirection
{
    Idle, TopRight, TopLeft, BottomRight, BottomLeft
}
