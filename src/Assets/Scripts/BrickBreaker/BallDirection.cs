/// <summary>
/// Idle plus the four diagonals BallController moves the ball along.
/// </summary>
public enum BallDirection
{
    Idle, TopRight, TopLeft, BottomRight, BottomLeft
}
