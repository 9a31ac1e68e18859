/// <summary>
/// Three states: idle, fire starting, fire ending.
/// </summary>
public enum TankFireStatus
{
    Idle, StartFire, EndFire
}
