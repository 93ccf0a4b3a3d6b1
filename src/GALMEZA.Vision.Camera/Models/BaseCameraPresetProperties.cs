/*
 * Takes a snapshot of a CameraControl's exposure, gain, gamma, binning and white balance values
 * into get-only properties, so the snapshot can stand as an ICameraPresetProperties on its own.
 * Later changes to the control do not reach it, since every copied value is a number or an enum.
 */
using GALMEZA.Vision.Camera.Interfaces;
using GALMEZA.Vision.DB;

namespace GALMEZA.Vision.Camera.Models
{
    /// <summary>
    /// The preset properties of a <see cref="CameraControl"/>, detached from it.
    /// </summary>
    public class BaseCameraPresetProperties : ICameraPresetProperties
    {
        public BaseCameraPresetProperties(CameraControl basedOn)
        {
            // A null control throws before any value is read.
            System.ArgumentNullException.ThrowIfNull(basedOn);
            Exposure = basedOn.Exposure;
            Gain = basedOn.Gain;
            GainRed = basedOn.GainRed;
            GainGreen = basedOn.GainGreen;
            GainBlue = basedOn.GainBlue;
            Gamma = basedOn.Gamma;
            BinningX = basedOn.BinningX;
            BinningY = basedOn.BinningY;
            BalanceWhiteAuto = basedOn.BalanceWhiteAuto;
        }

        public double Exposure { get; }
        public double Gain { get; }
        public double GainRed { get; }
        public double GainGreen { get; }
        public double GainBlue { get; }
        public double Gamma { get; }
        public int BinningX { get; }
        public int BinningY { get; }
        public BalanceWhiteAuto BalanceWhiteAuto { get; }
    }
}
