/// <summary>
/// None, then sixteen values, one per game.
/// </summary>
public enum PlayGameStatus
{
    None, PlayTetris, PlayTank, PlayRacing, PlaySnake, PlaySupplementShooting, PlayShootingPlayers, PlayBrickBreaker, PlayFrog, PlayMatchThree, PlayTetrisTwo, PlayTetrisThree, PlayTetrisFour, PlayTetrisFive, PlayTetrisSix, PlayRacingTwo, PlayPingPong
}
