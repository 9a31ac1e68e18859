/// <summary>
/// The player and four enemy kinds, valued 0 to 4.
/// </summary>
public enum TankType
{
    Player, Enemy1, Enemy2, Enemy3, Enemy4
}
