/*
 * Split a camera's settings into small read-only groups: area of interest, flips, pixel type and
 * preset values; ICameraProperties extends only the preset group.
 */
namespace GALMEZA.Vision.Camera.Interfaces
{
    public interface ICameraSingleProperties
    {
    }

    public interface ICameraAOIProperties
    {
        /// <summary>
        /// A null value means no size or offset is given.
        /// </summary>
        int? Width { get; }
        int? Height { get; }
        int? OffsetX { get; }
        int? OffsetY { get; }
    }

    public interface ICameraFlipProperties
    {
        bool FlipX { get; }
        bool FlipY { get; }
    }

    public interface ICameraPixelTypeProperties
    {
        int? PixelType { get; }
    }

    public interface ICameraPresetProperties
    {
        double Exposure { get; }
        double Gain { get; }
        double GainRed { get; }
        double GainGreen { get; }
        double GainBlue { get; }
        double Gamma { get; }
        int BinningX { get; }
        int BinningY { get; }
        /// <summary>
        /// These nine values are the ones BaseCameraPresetProperties copies from a CameraControl.
        /// </summary>
        BalanceWhiteAuto BalanceWhiteAuto { get; }
    }

    /// <summary>
    /// The properties a camera runs with.
    /// </summary>
    public interface ICameraProperties : ICameraPresetProperties
    {
    }
}
