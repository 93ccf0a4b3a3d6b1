using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.Vision.Camera;
using GALMEZA.Vision.Camera.Interfaces;
using System.Collections.Generic;
using System;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("camera_control")]
    public class CameraControl :
        ICameraPresetProperties,
        IKeyData,
        INameData,
        ICloneable,
        IEquatable<ICameraPresetProperties>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CameraControl"/> class.
        /// The processes collection is initialized to an empty set.
        /// </summary>
        public CameraControl()
        {
            Name = string.Empty;
            Type = string.Empty;
            Processes = new HashSet<Vprocess>();
        }

        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(64)]
        public string Name { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(64)]
        public string Type { get; set; }

        public double Aperture { get; set; }

        public double Exposure { get; set; }

        public double Shutter { get; set; }

        public int BinningX { get; set; }

        public int BinningY { get; set; }

        public double Gain { get; set; }

        public double GainRed { get; set; }

        public double GainGreen { get; set; }

        public double GainBlue { get; set; }

        public double Gamma { get; set; }

        public BalanceWhiteAuto BalanceWhiteAuto { get; set; }

        public virtual ICollection<Camera> DefaultPresetCameras { get; set; }

        public virtual ICollection<Vprocess> Processes { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraControl"/> class.
        /// </summary>
        /// <param name="name">Unique name - not validated.</param> 
        public CameraControl(string name, int newCameraControlIdx = -1) : this()
        {
            Id = newCameraControlIdx;
            Name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraControl"/> class as a full clone based on source object <paramref name="control" />.
        /// Navigation properties are not copied. 
        /// </summary>
        /// <param name="control">The object to clone.</param> 
        public CameraControl(CameraControl control) : this()
        {
            if (control == null)
                return;

            Id = control.Id;
            Name = control.Name;
            Type = control.Type;
            Aperture = control.Aperture;
            Exposure = control.Exposure;
            Shutter = control.Shutter;
            BinningX = control.BinningX;
            BinningY = control.BinningY;
            Gain = control.Gain;
            GainRed = control.GainRed;
            GainGreen = control.GainGreen;
            GainBlue = control.GainBlue;
            Gamma = control.Gamma;
            BalanceWhiteAuto = control.BalanceWhiteAuto;
        }

        /// <summary>
        /// All mappable properties are modified according to the the properties of the <paramref name="sourceObj"/>.
        /// Ids and names are not changed.
        /// </summary>
        /// <param name="sourceObj">The source object to copy properties from.</param>
        public void Copy(CameraControl sourceObj)
        {
            if (sourceObj == null)
                return;

            Type = sourceObj.Type;
            Aperture = sourceObj.Aperture;
            Exposure = sourceObj.Exposure;
            Shutter = sourceObj.Shutter;
            BinningX = sourceObj.BinningX;
            BinningY = sourceObj.BinningY;
            Gain = sourceObj.Gain;
            GainRed = sourceObj.GainRed;
            GainGreen = sourceObj.GainGreen;
            GainBlue = sourceObj.GainBlue;
            Gamma = sourceObj.Gamma;
            BalanceWhiteAuto = sourceObj.BalanceWhiteAuto;
        }


        /// <summary>
        /// Creates a new <see cref="CameraControl" /> that is a copy of the current instance. 
        /// Navigation properties are not copied.
        /// </summary>
        /// <returns>
        /// A new <see cref="CameraControl" /> that is a copy of the current instance.
        /// </returns>
        public object Clone() => new CameraControl(this);

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// 
        /// Based on exposure, gain, gamma, binning and white balance settings.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// <c>true</c> if the current object is equal to the <paramref name="other" /> parameter; otherwise,
        /// <c>false</c>.
        /// </returns>
        public bool Equals(ICameraPresetProperties other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));

            if (Exposure == other.Exposure
                 && Gain == other.Gain
                 && GainGreen == other.GainGreen
                 && GainRed == other.GainRed
                 && GainBlue == other.GainBlue
                 && Gamma == other.Gamma
                 && BinningX == other.BinningX
                 && BinningY == other.BinningY
                 && BalanceWhiteAuto == other.BalanceWhiteAuto)
                return true;

            return false;
        }
    }
}
