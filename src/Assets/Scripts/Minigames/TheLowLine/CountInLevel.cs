// How many times an obstacle goes into the Racing Two pool in one level.
[System.Serializable]
public struct CountInLevel
{
    public int count;

    public static implicit operator int(CountInLevel countInLevel)
    {
        return countInLevel.count;
    }
}
