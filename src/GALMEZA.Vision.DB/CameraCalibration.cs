/*
 * Holds a camera calibration row: focal lengths and principal point, distortion coefficients K1 to
 * K6, P1 and P2, an optional alpha, the reprojection error, and the capture context (image size,
 * binning, flips) it belongs to. Every stored value except Id is set through
 * BindableBase.SetProperty. A calibration is built either empty for EF or from an
 * ICameraCalibration result plus an ICameraCaptureContext. Copy then transfers all of those values
 * onto an existing instance.
 */
using GALMEZA.MVVM;
using GALMEZA.Vision.DB.Interfaces;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("Calibration")]
    public class CameraCalibration : BindableBase,
        ICameraCalibrationFullData
    {
        /// <summary>
        /// Backing fields for the bindable properties; K4 to K6 and alpha are nullable, so those
        /// values may be absent.
        /// </summary>
        private double _k1;
        private double _k2;
        private double _p1;
        private double _p2;
        private double _k3;
        private double? _k4;
        private double? _k5;
        private double? _k6;
        private double _fx;
        private double _fy;
        private double _cx;
        private double _cy;
        private double? _alpha;
        private double _reprojectionError;
        private double _imageWidth;
        private double _imageHeight;
        private double _binningX;
        private double _binningY;
        private bool _flipX;
        private bool _flipY;

        /// <summary>
        /// Id is a plain auto-property and does not go through SetProperty like the other values.
        /// </summary>
        public int Id { get; set; }

        public double K1 { get => _k1; set => SetProperty(ref _k1, value); }

        public double K2 { get => _k2; set => SetProperty(ref _k2, value); }

        public double P1 { get => _p1; set => SetProperty(ref _p1, value); }

        public double P2 { get => _p2; set => SetProperty(ref _p2, value); }

        public double K3 { get => _k3; set => SetProperty(ref _k3, value); }

        public double? K4 { get => _k4; set => SetProperty(ref _k4, value); }

        public double? K5 { get => _k5; set => SetProperty(ref _k5, value); }

        public double? K6 { get => _k6; set => SetProperty(ref _k6, value); }

        public double Fx { get => _fx; set => SetProperty(ref _fx, value); }

        public double Fy { get => _fy; set => SetProperty(ref _fy, value); }

        public double Cx { get => _cx; set => SetProperty(ref _cx, value); }

        public double Cy { get => _cy; set => SetProperty(ref _cy, value); }

        public double? Alpha { get => _alpha; set => SetProperty(ref _alpha, value); }

        [System.ComponentModel.DataAnnotations.Schema.Column("Reprojection_error")]
        public double ReprojectionError { get => _reprojectionError; set => SetProperty(ref _reprojectionError, value); }

        [System.ComponentModel.DataAnnotations.Schema.Column("Image_width")]
        public double ImageWidth { get => _imageWidth; set => SetProperty(ref _imageWidth, value); }

        [System.ComponentModel.DataAnnotations.Schema.Column("Image_height")]
        public double ImageHeight { get => _imageHeight; set => SetProperty(ref _imageHeight, value); }

        public double BinningX { get => _binningX; set => SetProperty(ref _binningX, value); }

        public double BinningY { get => _binningY; set => SetProperty(ref _binningY, value); }

        public bool FlipX { get => _flipX; set => SetProperty(ref _flipX, value); }

        public bool FlipY { get => _flipY; set => SetProperty(ref _flipY, value); }

        /// <summary>
        /// Cameras that reference this calibration; the parameterless constructor, which the other
        /// constructor chains to, starts it as an empty set.
        /// </summary>
        public virtual System.Collections.Generic.ICollection<Camera> Cameras { get; set; }

        /// <summary>
        /// Always 0 and read-only, because no offset is stored for a calibration.
        /// </summary>
        public double OffsetX => 0;

        public double OffsetY => 0;

        public CameraCalibration()
        {
            Cameras = new System.Collections.Generic.HashSet<Camera>();
        }

        /// <summary>
        /// Both arguments are required and are checked before any value is assigned. Id defaults to
        /// -1, and alpha comes from the parameter rather than from basedOn, so it stays null when
        /// omitted.
        /// </summary>
        public CameraCalibration(ICameraCalibration basedOn, ICameraCaptureContext context, double? alpha = null, int calibrationIdx = -1) : this()
        {
            if (basedOn == null)
                throw new System.ArgumentNullException(nameof(basedOn));

            if (context == null)
                throw new System.ArgumentNullException(nameof(context));

            Id = calibrationIdx;

            // basedOn
            // Intrinsic parameters
            Fx = basedOn.Fx;
            Fy = basedOn.Fy;
            Cx = basedOn.Cx;
            Cy = basedOn.Cy;

            // Distortion coefficients
            K1 = basedOn.K1;
            K2 = basedOn.K2;
            P1 = basedOn.P1;
            P2 = basedOn.P2;
            K3 = basedOn.K3;
            // K4 to K6 are copied as they are, so nulls in basedOn stay null here.
            K4 = basedOn.K4;
            K5 = basedOn.K5;
            K6 = basedOn.K6;

            // Alpha
            Alpha = alpha;

            // Reprojection error
            ReprojectionError = basedOn.ReprojectionError;

            // context
            ImageWidth = context.ImageWidth;
            ImageHeight = context.ImageHeight;
            BinningX = context.BinningX;
            BinningY = context.BinningY;
            FlipX = context.FlipX;
            FlipY = context.FlipY;
        }

        /// <summary>
        /// Transfers every stored value except Id and Cameras, so the target keeps its identity and
        /// links; unlike Camera.Copy, a null source throws ArgumentNullException.
        /// </summary>
        public void Copy(CameraCalibration toCopy)
        {
            if (toCopy == null)
                throw new System.ArgumentNullException(nameof(toCopy));

            Fx = toCopy.Fx;
            Fy = toCopy.Fy;
            Cx = toCopy.Cx;
            Cy = toCopy.Cy;
            K1 = toCopy.K1;
            K2 = toCopy.K2;
            P1 = toCopy.P1;
            P2 = toCopy.P2;
            K3 = toCopy.K3;
            K4 = toCopy.K4;
            K5 = toCopy.K5;
            K6 = toCopy.K6;
            Alpha = toCopy.Alpha;
            ReprojectionError = toCopy.ReprojectionError;
            ImageWidth = toCopy.ImageWidth;
            ImageHeight = toCopy.ImageHeight;
            BinningX = toCopy.BinningX;
            BinningY = toCopy.BinningY;
            FlipX = toCopy.FlipX;
            FlipY = toCopy.FlipY;
        }
    }
}
