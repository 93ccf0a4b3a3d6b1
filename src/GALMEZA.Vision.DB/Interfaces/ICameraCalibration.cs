/*
 * Read-only calibration data built from small interfaces: the intrinsic matrix values, the
 * distortion coefficients and the capture settings. The full-data interface joins all three and
 * adds an optional Alpha.
 */
namespace GALMEZA.Vision.DB.Interfaces;

public interface ICameraCalibrationFullData : ICameraCalibration, ICameraCaptureContext
{
    double? Alpha { get; }
}

public interface ICameraCalibration : ICameraCalibrationMatrix, ICameraDistortionCoefficients
{
    double ReprojectionError { get; }
}

public interface ICameraCalibrationMatrix
{
    double Fx { get; }
    double Fy { get; }
    double Cx { get; }
    double Cy { get; }
}

public interface ICameraDistortionCoefficients
{
    double K1 { get; }
    double K2 { get; }
    double P1 { get; }
    double P2 { get; }
    double K3 { get; }
    /// <summary>
    /// K4 to K6 are nullable, so a calibration may carry only the five required coefficients.
    /// </summary>
    double? K4 { get; }
    double? K5 { get; }
    double? K6 { get; }
}

public interface ICameraCaptureContext
{
    double ImageWidth { get; }
    double ImageHeight { get; }
    double BinningX { get; }
    double BinningY { get; }
    double OffsetX { get; }
    double OffsetY { get; }
    bool FlipX { get; }
    bool FlipY { get; }
}
