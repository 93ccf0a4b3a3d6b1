namespace GALMEZA.Vision.DB
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using CommonModels.Interfaces;
    using DB.Models.DB.Mapped;
    using System.Collections.ObjectModel;
    using Extensions;
    using Interfaces;
    using MVVM;
    using System.Linq;

    /// <summary>
    /// Represents process entity
    /// </summary>
    [Table("process")]
    public class Vprocess : BindableBase, IKeyData, INameData, ITreePositionable, ITreeGroupable, ICloneable, IVisionPropertyEditableObject, IPositionable
    {
        private ProcessMethod _processMethod;
        private ObservableCollection<Camera> _cameras;

        public ObservableCollection<Preprocess> _preprocesses;

        public Vprocess()
        {
            Vsteps = new HashSet<Vstep>();
            Cameras = new ObservableCollection<Camera>();
            Preprocesses = new ObservableCollection<Preprocess>();
            ExplicitCapturePaths = new Dictionary<int, string>();
        }

        /// <summary>
        /// Gets/Sets Primary key i.e. process table identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Foreign key identifier to <see cref="Vmodel"/> table
        /// </summary>
        [Column("Vmodel_id")]
        public int VmodelId { get; set; }

        /// <summary>
        /// Foreign key identifier to <see cref="ProcessMethod"/> table
        /// </summary>
        [Column("Process_method_id")]
        public int ProcessMethodId { get; set; }

        /// <summary>
        /// Foreign key identifier to <see cref="CameraControl"/> table
        /// </summary>
        [Column("Camera_control_id")]
        public int? CameraControlId { get; set; }

        /// <summary>
        /// Foreign key identifier to <see cref="LightingController"/> table
        /// </summary>
        [Column("Lighting_controller_id")]
        public int? LightingControllerId { get; set; }
        
        /// <summary>
        /// Foreign key identifier to <see cref="LightingScene"/> table
        /// </summary>
        [Column( "lighting_scene_id" )]
        public int? LightingSceneId { get; set; }

        /// <summary>
        /// Gets/Sets process name
        /// </summary>
        [Required(), StringLength(64)]
        public string Name { get; set; }

        /// <summary>
        /// Gets/Sets the order of the process
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Gets/Sets whether this process is enabled to capture images
        /// </summary>
        [Column("Capture_enabled")]
        public bool CaptureEnabled { get; set; }

        /// <summary>
        /// Group ID for the process
        /// </summary>
        public int? GroupId { get; set; }

        /// <summary>
        /// Represents group in this process belongs to
        /// </summary>
        public virtual GALMEZA.Vision.DB.Models.DB.Mapped.ProcessGroup Group { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="CameraControl"/> instance
        /// </summary>
        public virtual CameraControl CameraControl { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="LightingController"/> instance
        /// </summary>
        public virtual LightingController LightingController { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="LightingScene"/> instance
        /// </summary>
        public virtual LightingScene LightingScene { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="ProcessMethod"/> instance
        /// </summary>
        public virtual ProcessMethod ProcessMethod
        {
            get
            {
                return _processMethod;
            }

            set
            {
                SetProperty( ref _processMethod, value );
            }
        }

        /// <summary>
        /// Foreign key relationships to a <see cref="Vmodel"/> instance
        /// </summary>
        public virtual Vmodel Vmodel { get; set; }
        
        public virtual ICollection<Vstep> Vsteps { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="Camera"/> instance's collection
        /// </summary>
        public virtual ObservableCollection<Camera> Cameras
        {
            get { return _cameras; }
            set { SetProperty(ref _cameras, value); }
        }

        public virtual ObservableCollection<Preprocess> Preprocesses
        {
            get { return _preprocesses; }
            set { SetProperty( ref _preprocesses, value ); }
        }

        /// <summary>
        /// is this process the root of tree structure?
        /// </summary>
        public bool IsRootTreeNode { get { return false; } }

        /// <summary>
        /// a <see cref="ITreeGroupable"/> object which is a parent of this process
        /// </summary>
        public ITreeGroupable ParentNode
        {
            get
            {
                return ExplicitParentNode ?? Vmodel;
            }
        }

        /// <summary>
        /// Gets/Sets an explicit owner of this <see cref="Vprocess"/> instance. This member is origianted from following problem.
        /// When user importes a recipe file into an assigned station, even though saving the processes from recipe file to database and referencing them at a station,
        /// processes are still linked to Vmodel. We must link the them to <see cref="Station"/> not to keep them referenced.
        /// <br />
        /// If you set a value to this field, <see cref="ParentNode"/> method returns the assigned owner. Otherwise it returns <see cref="Vmodel"/> instance.
        /// </summary>
        [NotMapped]
        public ITreeGroupable ExplicitParentNode { get; set; }

        /// <summary>
        /// Copy of original file if user chooses from file
        /// </summary>
        [NotMapped]
        public string ExplicitReferencePath { get; set; }

        [NotMapped]
        public bool HasExplicitReferencePath { get { return !string.IsNullOrEmpty( ExplicitReferencePath ); } }

        /// <summary>
        /// keys = nest, values = imagepath
        /// </summary>
        [NotMapped]
        public Dictionary<int, string> ExplicitCapturePaths { get; private set; }

        /// <summary>
        /// if this field has value, import only step parameters not proc params. if this is null, import whole parameters.
        /// </summary>
        [NotMapped]
        public Vprocess ImageReference { get; set; }

        [NotMapped]
        public int? PresetId
        {
            get { return CameraControlId; }
        }

        [NotMapped]
        public IEnumerable<IParamValue> Parameters => null;

        [NotMapped]
        public Vprocess Process
        {
            get { return this; }
        }

        [NotMapped]
        public IEnumerable<Camera> CameraSet
        {
            get
            {
                return Cameras;
            }
        }

        public Vstep GetFiducialStep()
        {
            return Vsteps.FirstOrDefault( s => s.IsFiducial );
        }

        public bool HasRunnableFiducialStep()
        {
            if (Vsteps is null || Vsteps.Count == 0)
            {
                return false;
            }

            var fiducialStep = GetFiducialStep();

            if (fiducialStep?.SearchZones is null)
            {
                return false;
            }

            return fiducialStep.SearchZones.Any( c => c.IsEnabled );

        }

        public Vprocess( string name, int vmodelId, int position, int newProcessIdx = -1 ) : this()
        {
            Id = newProcessIdx;
            VmodelId = vmodelId;
            Name = name;
            Position = position;
            ExplicitParentNode = null;
        }

        public Vprocess( Vprocess basedOn, bool copySteps = true )
        {
            if (basedOn is null)
            {
                return;
            }

            Id = basedOn.Id;
            ExplicitCapturePaths = new Dictionary<int, string>();

            if (basedOn.ExplicitCapturePaths != null)
            {
                foreach (var kvp in basedOn.ExplicitCapturePaths)
                {
                    ExplicitCapturePaths.Add( kvp.Key, kvp.Value );
                }
            }

            ExplicitReferencePath = basedOn.ExplicitReferencePath;
            Name = basedOn.Name;
            Position = basedOn.Position;
            CaptureEnabled = basedOn.CaptureEnabled;
            VmodelId = basedOn.VmodelId;
            CameraControlId = basedOn.CameraControlId;
            CameraControl = basedOn.CameraControl.GetCopyOrDefault();
            LightingControllerId = basedOn.LightingControllerId;
            LightingSceneId = basedOn.LightingSceneId;
            ProcessMethodId = basedOn.ProcessMethodId;
            ProcessMethod = basedOn.ProcessMethod.GetCopyOrDefault();
            Cameras = new ObservableCollection<Camera>( basedOn.Cameras.GetCopy() );
            Preprocesses = new ObservableCollection<Preprocess>( basedOn.Preprocesses.GetCopy() );
            Vsteps = copySteps ? new List<Vstep>( basedOn.Vsteps.GetCopy() ) : new List<Vstep>();
        }

        /// <summary>
        /// Clears the image reference, the explicit reference path and all explicit capture paths.
        /// </summary>
        public void EmptyExplicitPathReferences()
        {
            ImageReference = null;
            ExplicitReferencePath = null;
            ClearExplicitCapturePaths();
        }

        public bool HasExplicitCapturePath( int nest )
        {
            return ExplicitCapturePaths.ContainsKey( nest );
        }

        public string GetExplicitCapturePath( int nest )
        {
            string imagePath;

            if (!ExplicitCapturePaths.TryGetValue( nest, out imagePath ))
            {
                return null;
            }

            return imagePath;
        }

        public void ClearExplicitCapturePaths()
        {
            ExplicitCapturePaths.Clear();
        }

        public void ClearExplicitCapturePath( int nest )
        {
            if (!ExplicitCapturePaths.ContainsKey( nest ))
            {
                return;
            }

            ExplicitCapturePaths.Remove( nest );
        }

        public void SetExplicitCapturePath( int nest, string capturePath )
        {
            if (string.IsNullOrWhiteSpace( capturePath ))
            {
                throw new ArgumentException( $"'{nameof( capturePath )}' cannot be null or whitespace", nameof( capturePath ) );
            }

            if (ExplicitCapturePaths.ContainsKey( nest ))
            {
                ExplicitCapturePaths[nest] = capturePath;
                return;
            }

            ExplicitCapturePaths.Add( nest, capturePath );
        }

        public object Clone()
        {
            return new Vprocess( this, true );
        }

        public bool AddCamera( Camera newCamera )
        {
            if (newCamera is null)
                throw new ArgumentNullException( nameof( newCamera ) );

            if (Cameras.Contains( newCamera ))
                return false;

            Cameras.Add( newCamera );
            return true;
        }

        public bool RemoveCamera( Camera cameraToDelete )
        {
            if (cameraToDelete is null)
                throw new ArgumentNullException( nameof( cameraToDelete ) );

            if (!Cameras.Contains( cameraToDelete ))
                return false;

            Cameras.Remove( cameraToDelete );
            return true;
        }
    }
}
