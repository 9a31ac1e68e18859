/// <summary>
/// Three values: idle, fire started, and fire ended.
/// </summary>
public enum SupplementShootingPlayerFireStatus
{
    Idle, StartFire, EndFire
}
