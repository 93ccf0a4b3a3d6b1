/*
 * Defines the data entity for the preprocess table: one step of a Vprocess that applies a
 * PreprocessMethod at a given Position and holds that step's parameter values. The NotMapped
 * members read through the parent Process: PresetId returns its CameraControlId, and the others
 * return its lighting scene, lighting controller and camera set. Each of these returns null when
 * Process is not loaded. AddCamera and RemoveCamera also delegate to Process, and they throw
 * InvalidOperationException when it is absent. Clone goes through the copy constructor.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.MVVM;
using System.Collections.Generic;
using System.Linq;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("preprocess")]
    public class Preprocess :
        BindableBase,
        IVisionPropertyEditableObject,
        System.ICloneable
    {
        private bool _isEnabled;
        private bool _isSelected;

        /// <summary>
        /// Starts with an empty HashSet so that steps built through this() never hold a null
        /// parameter collection.
        /// </summary>
        public Preprocess()
        {
            PreprocessParamValues = new HashSet<PreprocessParamValue>();
        }

        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Process_id")]
        public int ProcessId { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Preprocess_method_id")]
        public int PreprocessMethodId { get; set; }

        public int Position { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Is_fiducial")]
        public bool IsFiducial { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Is_enabled")]
        public bool IsEnabled { get => _isEnabled; set { SetProperty(ref _isEnabled, value); } }

        public virtual Vprocess Process { get; set; }

        public virtual PreprocessMethod PreprocessMethod { get; set; }

        public virtual ICollection<PreprocessParamValue> PreprocessParamValues { get; set; }

        #region IParameterizedObject
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2225:Operator overloads have named alternates")]
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? PresetId => Process?.CameraControlId;

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? LightingSceneId => Process?.LightingSceneId;

        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public int? LightingControllerId => Process?.LightingControllerId;

        /// <summary>
        /// Returns the same PreprocessParamValues collection, typed as IParamValue for the
        /// interface.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<IParamValue> Parameters => PreprocessParamValues;

        #endregion

        //ICameraSet
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public IEnumerable<Camera> CameraSet => Process?.CameraSet;

        /// <summary>
        /// Selection state that is not stored in the table; it only raises change notification.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.NotMapped]
        public bool IsSelected { get => _isSelected; set { SetProperty(ref _isSelected, value); } }

        /// <summary>
        /// A new step always starts enabled. For example, new Preprocess(5, 2, 0, false) gives Id
        /// -1, ProcessId 5, PreprocessMethodId 2, Position 0 and IsFiducial false.
        /// </summary>
        public Preprocess(int processId, int preprocessMethodId, int position, bool isFiducialPreprocess, int newPreprocessIdx = -1) : this()
        {
            Id = newPreprocessIdx;
            Position = position;
            IsEnabled = true;
            IsFiducial = isFiducialPreprocess;
            ProcessId = processId;
            PreprocessMethodId = preprocessMethodId;
        }

        /// <summary>
        /// This constructor does not chain to this(). With a null basedOn it returns at once,
        /// leaving the defaults and a null PreprocessParamValues.
        /// </summary>
        public Preprocess(Preprocess basedOn)
        {
            if (basedOn == null)
                return;

            Id = basedOn.Id;
            Position = basedOn.Position;
            IsEnabled = basedOn.IsEnabled;
            IsFiducial = basedOn.IsFiducial;
            ProcessId = basedOn.ProcessId;
            PreprocessMethodId = basedOn.PreprocessMethodId;

            // The method and parameter values are copied, and the parameters land in a List rather
            // than a HashSet. The Process navigation is not copied, so on a copy the pass-through
            // properties return null and AddCamera and RemoveCamera throw until Process is set.
            PreprocessMethod = basedOn.PreprocessMethod.GetCopyOrDefault<PreprocessMethod>();
            PreprocessParamValues = basedOn.PreprocessParamValues.GetCopy().ToList();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2201:Do not raise reserved exception types", Justification = "<Pending>")]
        public object Clone() => new Preprocess(this);

        /// <summary>
        /// Returns whatever Process.AddCamera reports; this step keeps no camera state of its own.
        /// </summary>
        public bool AddCamera(Camera newCamera)
        {
            if (Process == null)
                throw new System.InvalidOperationException("Cannot add camera. Process is null.");

            return Process.AddCamera(newCamera);
        }

        public bool RemoveCamera(Camera cameraToDelete)
        {
            if (Process == null)
                throw new System.InvalidOperationException("Cannot remove camera. Process is null.");

            return Process.RemoveCamera(cameraToDelete);
        }
    }
}
