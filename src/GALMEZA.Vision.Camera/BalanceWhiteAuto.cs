namespace GALMEZA.Vision.Camera
{
    /// <summary>
    /// The camera's automatic white balance mode.
    /// </summary>
    public enum BalanceWhiteAuto
    {
        Off = 0,
        Once = 1,
        Continuous = 2,
    }
}
