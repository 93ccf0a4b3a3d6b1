/*
 * Maps a camera row for Entity Framework Core. The row holds a connection string, a position, the
 * area-of-interest size and offset, flip flags and a pixel type, plus links to a calibration, a
 * default preset and a set of processes. Values enter through the parameterless constructor used
 * by EF, through a constructor that gathers them from separate property interfaces, or through a
 * copy constructor. Copy overwrites the scalar values of an existing instance, and Clone builds a
 * new one through the copy constructor. None of these paths copies navigation properties.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.Vision.Camera.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("camera")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1812:Avoid uninstantiated internal classes", Justification = "Class is instantiated through EF Core Database First workflow.")]
    public class Camera :
        IKeyData,
        INameData,
        ICloneable,
        ICameraSingleProperties,
        ICameraAOIProperties,
        ICameraFlipProperties,
        ICameraPixelTypeProperties
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Camera"/> class.
        /// Initializes an empty collection of processes.
        /// </summary>
        public Camera()
        {
            // Starts with an empty set so callers can add processes without a null check; the
            // other constructors chain here through this().
            Processes = new HashSet<Vprocess>();
        }

        public int Id { get; set; }

        /// <summary>
        /// Nullable foreign keys, so a camera can exist without a default preset or a calibration.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("Default_preset_id")]
        public int? DefaultPresetId { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("calibration_Id")]
        public int? CalibrationId { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(64)]
        public string Name { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(200)]
        public string Conn { get; set; }

        public int Position { get; set; }

        public int? Width { get; set; }

        public int? Height { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Offset_x")]
        public int? OffsetX { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Offset_y")]
        public int? OffsetY { get; set; }

        public bool FlipX { get; set; }

        public bool FlipY { get; set; }

        public int? PixelType { get; set; }

        public virtual CameraCalibration Calibration { get; set; }

        public virtual CameraControl DefaultPreset { get; set; }

        public virtual ICollection<Vprocess> Processes { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Camera"/> class.
        /// Initializes an empty collection of processes.
        /// </summary>
        public Camera(string name, string connection, int position, ICameraAOIProperties cameraProperties, ICameraFlipProperties flipProperties, ICameraPixelTypeProperties pixelTypeProps, int? defaultPresetId = null, int? calibrationId = null, int newCameraIdx = -1) : this()
        {
            // Id comes from newCameraIdx, which is -1 unless the caller passes a value.
            Id = newCameraIdx;
            Name = name;
            Conn = connection;
            DefaultPresetId = defaultPresetId;
            CalibrationId = calibrationId;
            Position = position;

            // A null AOI source leaves Width, Height, OffsetX and OffsetY null, while
            // flipProperties and pixelTypeProps are read without a null check and must be
            // non-null.
            Width = cameraProperties?.Width;
            Height = cameraProperties?.Height;
            OffsetX = cameraProperties?.OffsetX;
            OffsetY = cameraProperties?.OffsetY;

            FlipX = flipProperties.FlipX;
            FlipY = flipProperties.FlipY;
            PixelType = pixelTypeProps.PixelType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Camera"/> class as a full clone based on source object <paramref name="obj" />.
        /// Navigation properties will be uninitialized. 
        /// </summary>
        public Camera(Camera obj) : this()
        {
            // A null source yields a default camera with an empty Processes set instead of
            // throwing.
            if (obj == null)
                return;

            // Unlike Copy, this keeps the source Id; Calibration and DefaultPreset stay null and
            // Processes stays the empty set from this().
            Id = obj.Id;
            Name = obj.Name;
            Conn = obj.Conn;
            Position = obj.Position;
            DefaultPresetId = obj.DefaultPresetId;
            CalibrationId = obj.CalibrationId;
            Width = obj.Width;
            Height = obj.Height;
            OffsetX = obj.OffsetX;
            OffsetY = obj.OffsetY;
            FlipX = obj.FlipX;
            FlipY = obj.FlipY;
            PixelType = obj.PixelType;
        }

        /// <summary>
        /// Overwrites every scalar except Id, so the target keeps its own identity; navigation
        /// properties and Processes are untouched, and a null source is ignored.
        /// </summary>
        public void Copy(Camera copyFrom)
        {
            if (copyFrom == null)
                return;

            Name = copyFrom.Name;
            Conn = copyFrom.Conn;
            Position = copyFrom.Position;
            DefaultPresetId = copyFrom.DefaultPresetId;
            CalibrationId = copyFrom.CalibrationId;
            Width = copyFrom.Width;
            Height = copyFrom.Height;
            OffsetX = copyFrom.OffsetX;
            OffsetY = copyFrom.OffsetY;
            FlipX = copyFrom.FlipX;
            FlipY = copyFrom.FlipY;
            PixelType = copyFrom.PixelType;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2201:Do not raise reserved exception types", Justification = "<Pending>")]
        public object Clone() => new Camera(this);
    }
}
