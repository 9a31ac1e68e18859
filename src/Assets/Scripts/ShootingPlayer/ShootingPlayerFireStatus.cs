/// <summary>
/// Three states: idle, fire starting, fire ending.
/// </summary>
public enum ShootingPlayerFireStatus
{
    Idle, StartFire, EndFire
}
