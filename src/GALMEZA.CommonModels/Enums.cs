namespace GALMEZA.CommonModels
{
    /// <summary>
    /// How a lighting controller is reached.
    /// </summary>
    public enum LightingControlType
    {
        Serial = 0,
        Ethernet = 1,
    }

    /// <summary>
    /// Which integer values a numeric parameter accepts (the seeded rows store 0 and 3).
    /// </summary>
    public enum ParityType : byte
    {
        None = 0,
        Any = 3,
    }
}
