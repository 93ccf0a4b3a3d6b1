using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GALMEZA.CommonModels;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.MVVM;
using GALMEZA.Vision.DB.Interfaces;
using GALMEZA.Vision.Models;

namespace GALMEZA.Vision.DB
{
    [Table("vstep")]
    public class Vstep : BindableBase, IKeyData, INameData, ITreePositionable, ITreeGroupable, ICloneable, IVisionPropertyEditableObject, IPositionable, IVstepResultHook
    {
        #region Fields 


        [NotMapped]
        private ObservableCollection<SearchZone> _searchZones = null;

        private bool? _passed = null;
        #endregion

        #region Public Properties

        public int Id { get; set; }

        [Column("Process_id")]  
        public int ProcessId { get; set; }

        [Required]
        [StringLength(64)]
        public string Name { get; set; }

        public int Position { get; set; }

        [Column("Is_fiducial")]
        public bool IsFiducial { get; set; }

        public virtual Vprocess Process { get; set; }

        public virtual ObservableCollection<SearchZone> SearchZones
        {
            get => _searchZones;
            set => SetProperty(ref _searchZones, value);
        }

        public virtual ICollection<ProcessParamValue> ProcessParamValues { get; set; }

        public virtual ICollection<ProcessParamValue> ResultProcessParamValues { get; set; }

        #endregion

        #region Not Mapped Properties

        /// <summary>
        /// This property is not mapped to the database, as it is not used in the database. It is used to store the explicit process type of the step.
        /// </summary>
        [NotMapped]
        public ProcessType? ExplicitProcessType => IsFiducial ? ProcessType.FiducialAngledTemplateMatch : null;


        /// <summary>
        /// This property is not mapped to the database, as it is not used in the database.
        /// It is used to make sure that the reference is maintained during editing, to leave settings from camera settings etc. 
        /// </summary>
        [NotMapped]
        public Vstep CopyReference { get; set; } = null;

        /// <summary>
        /// Indicates the process result data holder.
        /// </summary>
        [NotMapped]
        public IVstepResultHook ResultHook { get; private set; }
        #endregion


        #region ChildObject-based implementation

        /// <summary>
        /// Returns false, since vstep cannot be root in the tree.
        /// </summary>
        public bool IsRootTreeNode => false;

        /// <summary>
        /// Returns process as parent node.
        /// </summary>
        public ITreeGroupable ParentNode => ExplicitParentNode ?? Process;

        /// <summary>
        /// This property is not mapped to the database, as it is not used in the database. It is only used for base tree creation, in order to initialize the
        /// child vstep under the explicitly set parent element, not the process.
        /// </summary>
        [NotMapped]
        public ITreeGroupable ExplicitParentNode { get; set; }


        /// <inheritdoc/>
        [NotMapped]
        public bool? Passed
        {
            get => _passed;
            protected set => SetProperty(ref _passed, value);
        }

        #endregion

        #region Zone Dirtyness

        /// <summary>
        /// Checks wether any zones are marked as dirty.
        /// </summary>
        /// <returns> True if zones are dirty, otherwise False. </returns>
        public bool HasDirtyZones()
        {
            if (SearchZones is null || SearchZones.Count <= 0) return false;

            return SearchZones.Any(s => s.IsDirty);
        }

        /// <summary>
        /// Retrieves any search zones that are marked as dirty.
        /// </summary>
        public IEnumerable<SearchZone> GetDirtyZones()
        {
            if (SearchZones is null || SearchZones.Count <= 0) return new List<SearchZone>();

            return SearchZones.Where(s => s.IsDirty);
        }

        /// <summary>
        /// Resets dirty flag on each zone.
        /// </summary>
        public void ClearZoneDirtyness()
        {
            if (SearchZones is null || SearchZones.Count <= 0) return;

            foreach (var s in SearchZones)
            {
                s.IsDirty = false;
            }
        }
        #endregion

        #region Parameter Getters
        public IEnumerable<ProcessParamValue> GetParameterValues(DataType type)
        {
            if (ProcessParamValues is null || ProcessParamValues.Count <= 0) return new List<ProcessParamValue>();

            return ProcessParamValues.Where(x => x.ProcessParameter.DataType == type);
        }

        public IEnumerable<ProcessParamValue> GetAutoHandledParameterValues(DataType? type = null)
        {
            if (ProcessParamValues is null || ProcessParamValues.Count <= 0) return new List<ProcessParamValue>();

            var parameterValues = ProcessParamValues.Where(p => !p.ProcessParameter.IsUserChangeable);

            return type is null
                ? parameterValues
                : parameterValues.Where(p => p.ProcessParameter.DataType == type);
        }
        #endregion

        #region Constructors

        public Vstep()
        {
            Passed = null;
            SearchZones = new ObservableCollection<SearchZone>();
            ProcessParamValues = new HashSet<ProcessParamValue>();
        }

        public Vstep(string name, int processId, int position, bool isFiducialStep = false, int newStepIdx = -1)
            : this()
        {
            Id = newStepIdx;
            ProcessId = processId;
            Name = name;
            Position = position;
            IsFiducial = isFiducialStep;
        }

        public Vstep(Vstep basedOn)
        {
            if(basedOn == null) return;

            Passed = basedOn.Passed;

            Id = basedOn.Id;
            Name = basedOn.Name;
            Position = basedOn.Position;
            IsFiducial = basedOn.IsFiducial;
            
            SearchZones = new ObservableCollection<SearchZone>(basedOn.SearchZones.GetCopy().ToList());
            ProcessParamValues = basedOn.ProcessParamValues.GetCopy().ToList();

            ProcessId = basedOn.ProcessId;
        }

        /// <summary>
        /// Generates a copy of the Vstep instance including fiducial step and its valid values to step copy, so that it
        /// is fully processable.
        /// </summary>
        /// <param name="hookVstepResults"> Whether the copied steps report their results to the original steps. </param>
        public Vstep GenerateFullyProcessableCopy(bool hookVstepResults)
        {
            var localProcess = Process;
            var processCopy = new Vprocess(localProcess, false);

            
            var localStep = this;
            var processableStep = localStep.Clone() as Vstep;
            processableStep.Process = processCopy;
            
            if(hookVstepResults) processableStep.SetResultHook(localStep);

            var fiducialStep = localProcess.Vsteps.FirstOrDefault(s => s.IsFiducial);

            if (fiducialStep is not null && fiducialStep != localStep)
            {
                var fiducialStepCopy = (fiducialStep.Clone() as Vstep);
                fiducialStepCopy.Process = processCopy;

                CopyProcessParametersInPpvs(fiducialStep, fiducialStepCopy);

                processCopy.Vsteps.Add(fiducialStepCopy);

                if (hookVstepResults) fiducialStepCopy.SetResultHook(fiducialStep);
            }

            processCopy.Vsteps.Add(processableStep);
            CopyProcessParametersInPpvs(localStep, processableStep);

            var preprocessParamValueDict = localProcess.Preprocesses.SelectMany(x => x.PreprocessParamValues)
                .ToDictionary(k => (k.PreprocessId, k.PreprocessParameterId));

            foreach (var preprocess in processCopy.Preprocesses)
            {
                foreach (var ppvCopy in preprocess.PreprocessParamValues)
                {
                    if (!preprocessParamValueDict.TryGetValue((ppvCopy.PreprocessId, ppvCopy.PreprocessParameterId), out var k))
                    {
                        throw new InvalidOperationException($"Could not initialize preprocess param values copies correctly.");
                    }

                    var pp = k.PreprocessParameter;

                    ppvCopy.PreprocessParameter = new PreprocessParameter()
                    {
                        Id = pp.Id,
                        Position = pp.Position,
                        Name = pp.Name
                    };
                }
            }

                processCopy.Vmodel = new Vmodel
                {
                    Id = localProcess.Vmodel.Id,
                    Name = localProcess.Vmodel.Name
                };

            return processableStep;
        }

        private static void CopyProcessParametersInPpvs(Vstep localStep, Vstep vstepCopy)
        {
            var v = localStep.ProcessParamValues.ToDictionary(k => (k.VstepId, k.ProcessParameterId));

            foreach (var p in vstepCopy.ProcessParamValues)
            {
                if (!v.TryGetValue((p.VstepId, p.ProcessParameterId), out var k))
                {
                    throw new InvalidOperationException("Could not initialize process param values copies correctly.");
                }
                    
                var pp = k.ProcessParameter;

                p.ProcessParameter = new ProcessParameter()
                {
                    Id = pp.Id,
                    Position = pp.Position,
                    Name = pp.Name
                };
            }
        }

        public void SetResultHook(IVstepResultHook reportableObject)
        {
            ArgumentNullException.ThrowIfNull(reportableObject);
            ResultHook = reportableObject;
        }

        public void SetPassedState(bool? state)
        {
            Passed = state;

            ResultHook?.SetPassedState(state);
        }

        #endregion

        #region Cloneable

        public object Clone()
        {
            return new Vstep(this);
        }

        #endregion
        #region IParamSettingsCollection-based implementation

        /// <inheritdoc/>
        [NotMapped]
        public int? PresetId => Process?.CameraControlId;

        /// <inheritdoc/>
        [NotMapped]
        public int? LightingSceneId => Process?.LightingSceneId;

        /// <inheritdoc/>
        [NotMapped]
        public int? LightingControllerId => Process?.LightingControllerId;

        [NotMapped]
        public IEnumerable<IParamValue> Parameters => ProcessParamValues;

        #endregion

        #region ICameraDataSet-based implementation

        [NotMapped]
        public IEnumerable<Camera> CameraSet => Process?.CameraSet;

        public bool AddCamera(Camera newCamera)
        {
            if (Process is null) throw new InvalidOperationException("Cannot add camera. Process is null.");
            return Process.AddCamera(newCamera); 
        }
        public bool RemoveCamera(Camera cameraToDelete)
        {
            if (Process is null) throw new InvalidOperationException("Cannot remove camera. Process is null.");
            return Process.RemoveCamera(cameraToDelete);
        }
        #endregion
    }
}
