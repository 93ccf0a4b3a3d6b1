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
    /// Which integer values a numeric parameter accepts.
    /// </summary>
    public enum ParityType : byte
    {
        None = 0,
        Odd = 1,
        Even = 2,
        Any = 3,
    }
}
