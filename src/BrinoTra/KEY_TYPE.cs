namespace BrinoTra
{
    /// <summary>
    /// Kind of a collected item: a coin, or a key that opens only the locked doors of its own colour.
    /// </summary>
    public enum KEY_TYPE
    {
        COIN,
        RED,
        BLUE
    }
}
