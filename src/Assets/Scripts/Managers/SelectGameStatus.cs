/// <summary>
/// None, then one value per game, in the same order as PlayGameStatus's Play values.
/// </summary>
public enum SelectGameStatus
{
    None, SelectTetris, SelectTank, SelectRacing, SelectSnake, SelectSupplementShooting, SelectShootingPlayers, SelectBrickBreaker, SelectFrog, SelectMatchThree, SelectTetrisTwo, SelectTetrisThree, SelectTetrisFour, SelectTetrisFive, SelectTetrisSix, SelectRacingTwo, SelectPingPong
}
