/*
 * Creates, links, loads, copies and deletes the vision entities in an Entity Framework Core
 * context: cameras, camera presets, lighting, colors, models, processes, steps, preprocesses,
 * search zones and coordinates. Each Create method builds an entity with an id from
 * GetIndexValue<T>() and, when the conditions object allows it, fixes a unique name and adds the
 * entity to its DbSet. Parameter-value rows are kept in step with parameters. Each new step or
 * preprocess gets one value per parameter of its method, and each new parameter gets one value per
 * existing step or preprocess. Nothing is written until SaveChanges runs, and delete methods
 * detach children before their parent so the graph stays consistent in memory. Static helpers
 * check and apply database migrations through a separate short-lived context.
 */
using GALMEZA.CommonModels;
using GALMEZA.CommonModels.Extensions;
using GALMEZA.CommonModels.Parameter;
using GALMEZA.Databases.Models;
using GALMEZA.Vision.Camera.Interfaces;
using GALMEZA.Vision.Camera.Models;
using GALMEZA.Vision.DB.Interfaces;
using GALMEZA.Vision.DB.Models.DB.Mapped;
using GALMEZA.Vision.Interfaces;
using GALMEZA.Vision.Models;
using Microsoft.EntityFrameworkCore;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;


namespace GALMEZA.Vision.DB.Services;

/// <summary>
/// Extends the generated context, so every DbSet used here (Cameras, Vsteps, Coordinates and so on)
/// is the inherited one. All changes stay in this context's change tracker until a save.
/// </summary>
public class VDatabaseService : VisionDbContext
{
    /// <summary>
    /// Name given by CreateProcess to the second default step, which is not a fiducial step.
    /// </summary>
    private const string _defaultStepName = "MainStep";
    /// <summary>
    /// Public so callers can recognise the default fiducial step that CreateProcess adds at
    /// position 0.
    /// </summary>
    public const string FiducialVstepName = "Fiducials";

    #region <<Properties>>

    /// <summary>
    /// A GUID created whenever the database service is created. This GUID "identifies" an instance of this service so that database operations
    /// can be related to particular instances of the service, to allow for concurrency operations.
    /// </summary>
    public Guid InstanceID { get; private set; } = Guid.NewGuid();
    #endregion

    #region <<Public methods>>

    #region <<Class methods>>
    public VDatabaseService ()
        : base()
    {

    }

    /// <summary>
    /// Builds a context configured for lazy navigation loading. Validation on save and automatic
    /// change detection are turned off, so callers must mark edits themselves, for example through
    /// SaveChanges(IEnumerable&lt;object&gt;). Proxy creation is turned off unless enableProxy is
    /// true.
    /// </summary>
    public static VDatabaseService GetLazyLoadedDatabase(bool enableProxy = false)
    {
        var db = new VDatabaseService();
        db.Configuration.LazyLoadingEnabled = true;
        db.Configuration.ValidateOnSaveEnabled = false;
        db.Configuration.AutoDetectChangesEnabled = false;
        if (!enableProxy) { db.Configuration.ProxyCreationEnabled = false; }
        return db;
    }

    #endregion

    #region <<Camera>>
    /// <summary>
    /// AOI and flip properties are required. The preset and calibration are optional, and their ids
    /// are passed through the null-conditional operator, so a null preset simply leaves the foreign
    /// key null.
    /// </summary>
    public Camera CreateCamera (string name, string connection, int position, ICameraAOIProperties AOIproperties, ICameraFlipProperties flipProperties, ICameraPixelTypeProperties pixelTypeProperties, CameraControl defaultPreset = null, CameraCalibration calibration = null, DbNameAddConditions conditions = null)
    {
        if (AOIproperties == null) { throw new ArgumentNullException(nameof(AOIproperties)); }
        if (flipProperties == null) { throw new ArgumentNullException(nameof(flipProperties)); }
        ValidateNameStringContent<Camera>(name);

        // Both the foreign-key ids and the navigation objects are set, so the link is visible in
        // memory before the context saves anything.
        var newCamera = new Camera(name, connection, position, AOIproperties, flipProperties, pixelTypeProperties, defaultPreset?.Id, calibration?.Id, GetIndexValue<Camera>())
        {
            DefaultPreset = defaultPreset,
            Calibration = calibration
        };

        // A null conditions argument falls back to the shared defaults; the same pattern recurs in
        // every Create method below.
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            // SetValidName compares the new camera's name against the Cameras set and may alter it
            // before the camera is added.
            Cameras.SetValidName(newCamera);
        }

        if (conditions.AddToDbContext)
        {
            Cameras.Add(newCamera);
        }

        return newCamera;
    }

    /// <summary>
    /// Find returns null for an unknown id, which the entity overload then rejects with
    /// ArgumentNullException.
    /// </summary>
    public void DeleteCamera(int cameraId)
    {
        DeleteCamera(Cameras.Find(cameraId));
    }

    public void DeleteCamera(Camera cameraToDelete)
    {
        if (cameraToDelete == null)
            throw new ArgumentNullException(nameof(cameraToDelete));
        //Remove the camera from the Cameras dbset.
        Cameras.Remove(cameraToDelete);
    }

    /// <summary>
    /// Requires both the calibration data and the capture context. It takes a plain
    /// DbAddConditions, so no name handling applies, but the default still comes from
    /// DbNameAddConditions.
    /// </summary>
    public CameraCalibration CreateCameraCalibration (ICameraCalibration calibrationData, ICameraCaptureContext captureContext, double? alpha = null, DbAddConditions conditions = null)
    {
        if (calibrationData == null) { throw new ArgumentNullException(nameof(calibrationData)); }
        if (captureContext == null) { throw new ArgumentNullException(nameof(captureContext)); }

        var newCamCalibration = new CameraCalibration(calibrationData, captureContext, alpha, GetIndexValue<CameraCalibration>());
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            Calibrations.Add(newCamCalibration);
        }

        return newCamCalibration;
    }

    public void DeleteCameraCalibration(CameraCalibration calibration)
    {
        if (calibration == null) { throw new ArgumentNullException(nameof(calibration)); }
        Calibrations.Remove(calibration);
    }

    /// <summary>
    /// Copies the preset values of an existing control into a new control, reusing the source name.
    /// The name then goes through the same name validation as any other new control.
    /// </summary>
    public CameraControl CreateCameraControl(CameraControl basedOn, DbNameAddConditions conditions = null)
    {
        return this.CreateCameraControl(basedOn.Name, new BaseCameraPresetProperties(basedOn), conditions);
    }

    public CameraControl CreateCameraControl (string name, ICameraPresetProperties properties, DbNameAddConditions conditions = null)
    {
        if (properties == null) { throw new ArgumentNullException(nameof(properties)); }
        ValidateNameStringContent<CameraControl>(name);

        // Copies every exposure, gain, gamma, binning and white-balance value from the properties
        // object into the new entity's initializer.
        var newCameraControl = new CameraControl(name, GetIndexValue<CameraControl>())
        {
            Exposure = properties.Exposure,
            Gain = properties.Gain,
            GainBlue = properties.GainBlue,
            GainGreen = properties.GainGreen,
            GainRed = properties.GainRed,
            Gamma = properties.Gamma,
            BinningX = properties.BinningX,
            BinningY = properties.BinningY,
            BalanceWhiteAuto = properties.BalanceWhiteAuto,
        };

        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            CameraControls.SetValidName(newCameraControl);
        }

        if (conditions.AddToDbContext)
        {
            CameraControls.Add(newCameraControl);
        }

        return newCameraControl;
    }

    /// <summary>
    /// Looks the control up by name through GetElement and rejects blank names first.
    /// </summary>
    public CameraControl GetCameraControl(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            throw new ArgumentException($"'{nameof(name)}' cannot be null or whitespace", nameof(name));
        return this.CameraControls.GetElement(name);
    }

    /// <summary>
    /// AsEnumerable pulls every control into memory, because the match uses the entity's own Equals
    /// override, which the database cannot evaluate. The first control whose values equal the given
    /// properties is returned, or null if none matches.
    /// </summary>
    public CameraControl GetCameraControl(ICameraProperties cameraProperties)
    {
        if (cameraProperties == null)
            throw new ArgumentNullException(nameof(cameraProperties));

        return this.CameraControls.AsEnumerable().FirstOrDefault(pr => pr.Equals(cameraProperties));
    }

    public void DeleteCameraControl(int cameraControlId)
    {
        DeleteCameraControl(CameraControls.Find(cameraControlId));
    }

    public void DeleteCameraControl(CameraControl cameraControlToDelete)
    {
        if (cameraControlToDelete == null)
            throw new ArgumentNullException(nameof(cameraControlToDelete));
        //Remove the camera control from the CameraControls dbset.
        CameraControls.Remove(cameraControlToDelete);
    }
    #endregion

    #region <<Lighting>>
    /// <summary>
    /// Unlike the camera path, the connection string is checked here and must not be blank.
    /// </summary>
    public LightingController CreateLightingController(string name, string connection, LightingControlType type, int deviceCount, DbNameAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(connection))
        {
            throw new ArgumentException($"'{nameof(connection)}' cannot be null or whitespace.", nameof(connection));
        }
        ValidateNameStringContent<LightingController>(name);

        var lController = new LightingController(name, connection, type, deviceCount, GetIndexValue<LightingController>());

        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            LightingControllers.SetValidName(lController);
        }

        if (conditions.AddToDbContext)
        {
            LightingControllers.Add(lController);
        }

        return lController;
    }

    /// <summary>
    /// After removing the controller, processes that point to it have their navigation and foreign
    /// key cleared, so deleting the controller leaves them without one. Only processes already in
    /// the controller's Processes collection are reached.
    /// </summary>
    public void DeleteLightingController(LightingController controller)
    {
        if (controller == null) { throw new ArgumentNullException(nameof(controller)); }

        LightingControllers.Remove(controller);
        if (controller.Processes != null && controller.Processes.Any())
        {
            foreach (var p in controller.Processes)
            {
                p.LightingController = null;
                p.LightingControllerId = null;
            }
        }
    }

    /// <summary>
    /// The new pattern is linked to its owning scene by id and by navigation, and it is added to
    /// owner.Presets whatever the conditions say. Only the DbSet registration depends on
    /// AddToDbContext.
    /// </summary>
    public LightingPattern CreateLightingPreset(string pattern, LightingScene owner, int? address = null, DbAddConditions conditions = null)
    {
        if (string.IsNullOrWhiteSpace(pattern))
        {
            throw new ArgumentException($"'{nameof(pattern)}' cannot be null or whitespace.", nameof(pattern));
        }

        if (owner == null) { throw new ArgumentNullException(nameof(owner)); }

        var newPreset = new LightingPattern(pattern, owner.Id, address, GetIndexValue<LightingPattern>())
        {
            LightingScene = owner
        };
        owner.Presets.Add(newPreset);

        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            LightingPatterns.Add(newPreset);
        }
      
        return newPreset;
    }

    /// <summary>
    /// Removes the pattern from the DbSet, and also from its scene's Presets list when that list
    /// holds it, so the in-memory scene no longer lists a deleted pattern.
    /// </summary>
    public void DeleteLightingPreset(LightingPattern preset)
    {
        if (preset == null)
        {
            throw new ArgumentNullException(nameof(preset));
        }

        LightingPatterns.Remove(preset);
        if(preset.LightingScene != null && preset.LightingScene.Presets.Contains(preset))
        {
            preset.LightingScene.Presets.Remove(preset);
        }
    }

    /// <summary>
    /// Null or empty names are rejected here before the shared name-content check runs.
    /// </summary>
    public LightingScene CreateLightingScene(string name, DbNameAddConditions conditions = null)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException($"'{nameof(name)}' cannot be null or empty.", nameof(name));
        }
        ValidateNameStringContent<LightingScene>(name);

        var newScene = new LightingScene(name, GetIndexValue<LightingScene>());
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            LightingScenes.SetValidName(newScene);
        }

        if (conditions.AddToDbContext)
        {
            LightingScenes.Add(newScene);
        }
        return newScene;
    }

    /// <summary>
    /// Has no access modifier, so it is private. DeleteItem reaches it through its LightingScene
    /// case. Processes using the scene have both scene links cleared, as for controllers.
    /// </summary>
    void DeleteLightingScene(LightingScene lightingScene)
    {
        if (lightingScene == null)
        {
            throw new ArgumentNullException(nameof(lightingScene));
        }

        LightingScenes.Remove(lightingScene);
        if (lightingScene.Processes != null && lightingScene.Processes.Any())
        {
            foreach (var p in lightingScene.Processes)
            {
                p.LightingScene = null;
                p.LightingSceneId = null;
            }
        }
    }
    #endregion

    #region <<Color>>

    /// <summary>
    /// System.Drawing.Color.FromArgb(r, g, b) sets alpha to 255, and only R, G and B are stored in
    /// the new entity, so alpha is dropped.
    /// </summary>
    public Color CreateColor(string name, byte red, byte green, byte blue, DbNameAddConditions conditions = null)
    {
        return this.CreateColor(name, System.Drawing.Color.FromArgb(red, green, blue), conditions);
    }


    public Color CreateColor(string name, System.Drawing.Color colorDefinition, DbNameAddConditions conditions = null)
    {
        ValidateNameStringContent<Color>(name);

        var newColor = new Color(name, colorDefinition.R, colorDefinition.G, colorDefinition.B, GetIndexValue<Color>());
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            Colors.SetValidName(newColor);
        }

        if (conditions.AddToDbContext)
        {
            Colors.Add(newColor);
        }

        return newColor;
    }

    public void DeleteColor(int colorId)
    {
        DeleteColor(Colors.Find(colorId));
    }

    public void DeleteColor(Color colorToDelete)
    {
        if (colorToDelete == null)
            throw new ArgumentNullException(nameof(colorToDelete));

        Colors.Remove(colorToDelete);
    }
    #endregion

    #region <<Vprocess>>
    /// <summary>
    /// Explicitly loads the process's cameras and preset, then each camera's calibration. The
    /// cameras must be loaded first, because the loop walks the collection that the first line
    /// fills.
    /// </summary>
    public void LoadCameraReferences(Vprocess process)
    {
        Entry(process).Collection(p => p.Cameras).Load();
        Entry(process).Reference(p => p.CameraControl).Load();
        foreach (var pCam in process.Cameras)
        {
            Entry(pCam).Reference(p => p.Calibration).Load();
        }       
    }

    /// <summary>
    /// Same sequence as LoadCameraReferences. Each load is awaited before the next starts, so only
    /// one query runs on this context at a time.
    /// </summary>
    public async Task LoadCameraReferencesAsync(Vprocess process)
    {
         await Entry(process).Collection(p => p.Cameras).LoadAsync();
         await Entry(process).Reference(p => p.CameraControl).LoadAsync();
        foreach (var pCam in process.Cameras)
        {
            await Entry(pCam).Reference(p => p.Calibration).LoadAsync();
        }

    }

    /// <summary>
    /// The scene's presets can only be loaded once the scene reference is in memory. A process
    /// without a scene skips that step.
    /// </summary>
    public void LoadLightingReferences(Vprocess process)
    {
        Entry(process).Reference(p => p.LightingController).Load();
        Entry(process).Reference(p => p.LightingScene).Load();

        if(process.LightingScene != null)
        {
            Entry(process.LightingScene).Collection(sc => sc.Presets).Load();
        }
    }

    public async Task LoadLightingReferencesAsync(Vprocess process)
    {
        await Entry(process).Reference(p => p.LightingController).LoadAsync();
        await Entry(process).Reference(p => p.LightingScene).LoadAsync();

        if (process.LightingScene != null)
        {
            await Entry(process.LightingScene).Collection(sc => sc.Presets).LoadAsync();
        }
    }

    public void LoadLightingSceneReferences(LightingScene lightingScene)
    {
        Entry(lightingScene).Collection(p => p.Presets).Load();
    }

    public async Task LoadLightingSceneReferencesAsync(LightingScene lightingScene)
    {
        await Entry(lightingScene).Collection(p => p.Presets).LoadAsync();
    }

    /// <summary>
    /// Builds a process under the given model. Position, reference path and the foreign keys come
    /// from the properties object, and vmodel is dereferenced for its id. Camera ids are resolved
    /// one by one; ids that Find cannot resolve are logged and left out instead of failing the
    /// whole creation.
    /// </summary>
    public Vprocess CreateProcess(string name, Vmodel vmodel, IBaseProcessProperties properties, bool createDefaultSteps = true, IEnumerable<PreprocessType> defaultPreprocesses = null, DbNameAddConditions conditions = null)
    {
        ValidateNameStringContent<Vprocess>(name);

        var newProcess = new Vprocess(name, vmodel.Id, properties.Position, GetIndexValue<Vprocess>())
        {
            Vmodel = vmodel,
            ExplicitReferencePath = properties.Path,
            CaptureEnabled = properties.IsCaptureEnabled,
            ProcessMethodId = properties.ProcessMethodId,
            CameraControlId = properties.CameraControlId,
            LightingControllerId = properties.LightingControllerId,
            LightingSceneId = properties.LightingSceneId,
            GroupId = properties.GroupId
        };
        var procCameras = new List<Camera>();
        if(properties.CameraIds != null && properties.CameraIds.Any())
        {
            foreach(var camId in properties.CameraIds)
            {
                var cam = Cameras.Find(camId);
                if (cam == null)
                {
                    Log.Error("Could not assign camera with id {Id} to new process.", camId);
                    continue;
                }
                procCameras.Add(cam);
            }
        }
        // The collection expression copies the resolved cameras into the entity's Cameras
        // collection. With no camera ids the result is an empty collection, not null.
        newProcess.Cameras = [.. procCameras];
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            // Name uniqueness is checked only against processes of the same model that are already
            // tracked in Processes.Local. Processes stored in the database but not loaded are not
            // considered.
            Processes.Local.Where(x => x.VmodelId == vmodel.Id).SetValidName(newProcess);
        }

        if (conditions.AddToDbContext)
        {
            Processes.Add(newProcess);
        }

        if (createDefaultSteps)
        {
            // Default steps are the fiducial step at position 0 and the main step at position 1.
            // They reuse the process's conditions, so their names are also checked, among steps of
            // this process, when ValidateName is set.
            newProcess.Vsteps.Add(this.CreateVStep(FiducialVstepName, newProcess, new(0, true), conditions));
            newProcess.Vsteps.Add(this.CreateVStep(_defaultStepName, newProcess, new(1), conditions));
        }

        // If only the preset id is set, or the navigation points to a different preset, the
        // navigation is loaded explicitly so it matches the id.
        if (newProcess.CameraControlId.HasValue && newProcess.CameraControl?.Id != newProcess.CameraControlId)
        {
            Entry(newProcess).Reference(p => p.CameraControl).Load();
        }

        if (defaultPreprocesses != null && defaultPreprocesses.Any())
        {
            // Default preprocesses are numbered in the order given, starting at 0. For example,
            // three types get positions 0, 1 and 2, all as non-fiducial preprocesses.
            int pPosition = 0;
            foreach (var ppType in defaultPreprocesses)
            {
                this.CreatePreprocess(newProcess, pPosition++, ppType, false);
            }
        }

        return newProcess;
    }

    public void DeleteProcess(int procId)
    {
        DeleteProcess(Processes.Find(procId));
    }

    /// <summary>
    /// Steps and preprocesses are deleted first, and copied with ToList because each delete removes
    /// items from the collection being iterated. Positions are renumbered after each preprocess
    /// deletion, although the process itself is then deleted.
    /// </summary>
    public void DeleteProcess(Vprocess procToDelete)
    {
        if (procToDelete == null)
            throw new ArgumentNullException(nameof(procToDelete));

        foreach (var step in procToDelete.Vsteps.ToList())
        {
            DeleteVStep(step);
        }

        foreach (var pp in procToDelete.Preprocesses.ToList())
        {
            this.DeletePreprocess(pp, true);
        }

        Processes.Remove(procToDelete);
        var m = procToDelete.Vmodel;
        if (m != null)
        {
            // The process is also taken out of its model's Processes list, so the model in memory
            // no longer shows it.
            m.Processes.Remove(procToDelete);
		}
    }

    /// <summary>
    /// Each source preprocess is recreated on the destination at the same position with the same
    /// method type and fiducial flag. The new preprocess already has default values for every
    /// parameter. When copyPPVs is true, those defaults are overwritten with the source values of
    /// the same parameter.
    /// </summary>
    public void CopyProcessPreprocessing(Vprocess dstProc, Vprocess srcProc, bool copyPPVs = true)
    {
        foreach(var pPreproc in srcProc.Preprocesses)
        {
            var newPPP = this.CreatePreprocess(dstProc, pPreproc.Position, pPreproc.PreprocessMethod.Type, pPreproc.IsFiducial);
            newPPP.IsEnabled = pPreproc.IsEnabled;
            if (copyPPVs)
            {
                foreach(var ppv in pPreproc.PreprocessParamValues)
                {
                    // Matching uses PreprocessParameterId, so a source value without a matching
                    // destination parameter is skipped.
                    var ppvDst = newPPP.PreprocessParamValues.FirstOrDefault(p => p.PreprocessParameterId == ppv.PreprocessParameterId);
                    if(ppvDst != null)
                    {
                        ppvDst.Value = ppv.Value;
                        ppvDst.DataId = ppv.DataId;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The name is trimmed before its length check. For example, "  Top  " is stored as "Top" with
    /// length 3, and 128 characters is the largest length accepted. The group is always added to
    /// ProcessGroups; there is no conditions argument.
    /// </summary>
    public ProcessGroup CreateProcessGroup(string name, Vmodel vmodel, int position)
    {
        ArgumentNullException.ThrowIfNull(vmodel);

        if (string.IsNullOrWhiteSpace(name))
        {
            throw new ArgumentException("Group name cannot be empty.", nameof(name));
        }

        name = name.Trim();
        if (name.Length > 128)
        {
            throw new ArgumentException("Group name cannot exceed 128 characters.", nameof(name));
        }

        ArgumentOutOfRangeException.ThrowIfNegative(position);

        var group = new ProcessGroup
        {
            Name = name,
            Position = position,
            VmodelId = vmodel.Id,
            Vmodel = vmodel
        };

        ProcessGroups.Add(group);
        return group;
    }

    /// <summary>
    /// Moves a process into a group of the same model. It is removed from its old group's list
    /// first, so it is never listed in two groups. The Contains check keeps it from being added
    /// twice when it is already a member.
    /// </summary>
    public void AddProcessToGroup(Vprocess process, ProcessGroup group, int position)
    {
        ArgumentNullException.ThrowIfNull(process);
        ArgumentNullException.ThrowIfNull(group);

        if (process.VmodelId != group.VmodelId)
        {
            throw new InvalidOperationException("The process and group must belong to the same model.");
        }

        ArgumentOutOfRangeException.ThrowIfNegative(position);

        process.Group?.Processes.Remove(process);
        process.Group = group;
        process.GroupId = group.Id;
        process.Position = position;
        if (!group.Processes.Contains(process))
        {
            group.Processes.Add(process);
        }
    }

    /// <summary>
    /// Detaches the process from its group and sets its position outside any group. The position
    /// must not be negative.
    /// </summary>
    public void RemoveProcessFromGroup(Vprocess process, int position)
    {
        ArgumentNullException.ThrowIfNull(process);
        ArgumentOutOfRangeException.ThrowIfNegative(position);

        process.Group?.Processes.Remove(process);
        process.Group = null;
        process.GroupId = null;
        process.Position = position;
    }

    /// <summary>
    /// Deletion is refused while any process still belongs to the group. Tracked processes are
    /// checked first, by reference or by model and group id; a group id of 0 means the group has
    /// not been saved yet. Stored processes are then checked with a database query.
    /// </summary>
    public void RemoveProcessGroup(ProcessGroup group)
    {
        ArgumentNullException.ThrowIfNull(group);

        var assignedProcess = Processes.Local.Any(process =>
            ReferenceEquals(process.Group, group) ||
            ((group.Id != 0 && process.VmodelId == group.VmodelId && process.GroupId == group.Id)));
        if (assignedProcess)
        {
            throw new InvalidOperationException("Move or unassign the group's processes before deleting it.");
        }

        // This query reads saved data, not pending changes. A process whose reassignment is only
        // tracked still counts until it is saved, hence the message asking for a save.
        var persistedProcessesRemain = group.Id != 0 && Processes.Any(process =>
            process.VmodelId == group.VmodelId && process.GroupId == group.Id);
        if (persistedProcessesRemain)
        {
            throw new InvalidOperationException("The group still contains processes in the database. Save their reassignment before deleting it.");
        }

        ProcessGroups.Remove(group);
    }

    /// <summary>
    /// The method is registered first, and then its parameters are created with the same
    /// conditions, so parameters and method are added to the context together or not at all.
    /// </summary>
    public ProcessMethod CreateProcessMethod(ProcessType methodType, List<ParameterBase> parameters = null, DbAddConditions conditions = null)
    {
        var newProcMethod = new ProcessMethod(methodType, GetIndexValue<ProcessMethod>());
        conditions ??= DbAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            ProcessMethods.Add(newProcMethod);
        }

        if (parameters != null)
        {
            this.CreateProcessParameters(newProcMethod, parameters, conditions);
        }
        return newProcMethod;
    }

    public List<ProcessParameter> CreateProcessParameters(int processMethodId, List<ParameterBase> parameters, DbAddConditions conditions = null)
    {
        return CreateProcessParameters(this.ProcessMethods.Find(processMethodId), parameters, conditions);
    }

    /// <summary>
    /// Each parameter must have a valid name. Every new parameter is then given a value row on each
    /// affected step, so existing steps never lack a value for a newly added parameter.
    /// </summary>
    public List<ProcessParameter> CreateProcessParameters(ProcessMethod processMethod, List<ParameterBase> parameters, DbAddConditions conditions = null)
    {
        if(processMethod == null) { throw new ArgumentNullException(nameof(processMethod)); }

        var createdParams = new List<ProcessParameter>();
        foreach (var p in parameters)
        {
            ValidateNameStringContent<ProcessParameter>(p.Name);
            createdParams.Add(new ProcessParameter(p, processMethod.Id, GetIndexValue<ProcessParameter>())
            {
                ProcessMethod = processMethod,
                IsUserChangeable = p.IsUserChangeable,
                Parity = p.Parity,
                IsJudgement = p.IsJudgement
            });
        }
        // Methods of the FiducialAngledTemplateMatch type are handled as fiducial processing:
        // their parameters are applied to fiducial steps across all processes, not only to
        // processes using this method.
        var useFiducialSteps = processMethod.Type == ProcessType.FiducialAngledTemplateMatch;

        // load related processes on the process method (if any).
        this.Entry(processMethod).Collection(pm => pm.Processes).Query()
            .Include(proc => proc.Vsteps).Load();

        IEnumerable<Vstep> steps;
        if (!useFiducialSteps)
        {
            // For other methods, only non-fiducial steps of processes that use this method receive
            // values.
            steps = processMethod.Processes.SelectMany(p => p.Vsteps.Where(s=> !s.IsFiducial));
        }
        else
        {
            // handle it as fiducial process so only create parameter values for fiducial steps.
            steps = Vsteps.Where(s => s.IsFiducial).ToList();
        }
        // Each step receives one value per new parameter. For example, 2 steps and 3 parameters
        // give 6 new value rows.
        foreach (var vstep in steps)
        {
            foreach (var p in createdParams)
            {
                this.AddProcessParamValue(vstep, p);
            }
        }

        // Previously this creates process parameters and the parameters are not reflected in the database.
        // Possible source of the problem, a linking issue between the process parameters list and the process method.
        // If the process method is not loaded the DB context won't understand that it is linked to a process method
        // and where to add it in the uploading phase.

        conditions ??= DbAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            ProcessParameters.AddRange(createdParams);
        }
        return createdParams;
    }

    /// <summary>
    /// Adds value rows only for step and parameter pairs that are missing. It returns true if at
    /// least one was added. With no steps it returns false without building anything.
    /// </summary>
    public bool EnsureProcessParamValues(ProcessMethod pMethod, List<ProcessParameter> paramsToUpload)
    {
        var valueAdded = false;
        var procSteps = GetProcessSteps(pMethod);
        if (!procSteps.Any())
        {
            return false;
        }
        // Keyed by (VstepId, ProcessParameterId). ToDictionary throws if two existing values share
        // the same step and parameter.
        var existingValues = procSteps.SelectMany(s=>s.ProcessParamValues).ToDictionary(k => (k.VstepId, k.ProcessParameterId));
        foreach (var vstep in procSteps)
        {
            foreach (var pParam in paramsToUpload)
            {
                if (!existingValues.ContainsKey((vstep.Id, pParam.Id)))
                {
                    this.AddProcessParamValue(vstep, pParam);
                    valueAdded = true;
                }
            }
        }

        return valueAdded;
    }

    /// <summary>
    /// Returns the Vsteps to be updated based on process type.
    /// </summary>
    private IEnumerable<Vstep> GetProcessSteps(ProcessMethod pMethod)
    {
        // Fiducial template-match methods act on every fiducial step in the database, loaded with
        // their values.
        if (pMethod.Type == ProcessType.FiducialAngledTemplateMatch)
            return this.Vsteps.Include(s => s.ProcessParamValues).Where(s => s.IsFiducial).ToList();

        // Other methods act on the non-fiducial steps of processes linked to this method, with
        // their values included so EnsureProcessParamValues can check what exists.
        return Entry(pMethod).Collection(pm => pm.Processes).Query()
            .Include(proc => proc.Vsteps.Where(s=>s.IsFiducial == false)).ThenInclude(step => step.ProcessParamValues)
            .SelectMany(proc => proc.Vsteps.Where(s => s.IsFiducial == false)).ToList();
    }

    /// <summary>
    /// Copies preprocessing settings of from the original PREPROCESS to a new 
    /// instance of a copy that is added to the DB.
    /// </summary>
    public Preprocess CopyPreprocess(Preprocess srcPreproc, int pos, bool copyPPVs = true)
    {
        // Goes through the id overload, so the source's process must be resolvable by Find. The
        // copy gets the source's method type and fiducial flag at the given position.
        var dstPreproc = this.CreatePreprocess(srcPreproc.ProcessId, pos, srcPreproc.PreprocessMethod.Type, srcPreproc.IsFiducial);
        if (copyPPVs)
        {
            foreach(var ppv in srcPreproc.PreprocessParamValues)
            {
                var ppvDst = dstPreproc.PreprocessParamValues.FirstOrDefault(p => p.PreprocessParameterId == ppv.PreprocessParameterId);
                if (ppvDst != null)
                {
                    ppvDst.Value = ppv.Value;
                    ppvDst.DataId = ppv.DataId;
                }
            }
        }

        dstPreproc.IsEnabled = srcPreproc.IsEnabled;
        return dstPreproc;
    }

    public Preprocess CreatePreprocess(int processId, int position, PreprocessType methodType, bool isFiducialPreprocess, DbAddConditions conditions = null)
    {
        return this.CreatePreprocess(this.Processes.Find(processId), position, methodType, isFiducialPreprocess, conditions);
    }

    /// <summary>
    /// The method is looked up by type in PreprocessMethods. A missing type is an error, because
    /// the preprocess would have no parameter definitions.
    /// </summary>
    public Preprocess CreatePreprocess(Vprocess process, int position, PreprocessType methodType, bool isFiducialPreprocess, DbAddConditions conditions = null)
    {
        if (process == null) { throw new ArgumentNullException(nameof(process)); }
        var preProcessMethod = this.PreprocessMethods.FirstOrDefault(x => x.Type == methodType);
        if (preProcessMethod == null)
        {
            throw new InvalidOperationException($"Cannot find a preprocess Method of type: {methodType}");
        }

        // load the preprocess parameters for this preprocs method.
        this.Entry(preProcessMethod).Collection(x => x.PreprocessParameters).Load();

        var preproc = new Preprocess(process.Id, preProcessMethod.Id, position, isFiducialPreprocess, GetIndexValue<Preprocess>())
        {
            Process = process,
            PreprocessMethod = preProcessMethod,
        };
        // One value is created per parameter of the method, each starting from the parameter's
        // initial value.
        foreach (var pparam in preProcessMethod.PreprocessParameters)
        {
            this.AddPreprocessParamValue(preproc, pparam);
        }

        // Previously this creates preprocess and the preprocess are not reflected into the database.
        // Possible source of the problem, a linking issue between the preprocess list and the process.
        // If the process is not loaded the DB context won't understand that it is linked to a preprocess
        // and where to add it in the uploading phase.

        conditions ??= DbAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            Preprocesses.Add(preproc);
        }
        return preproc;
    }

    /// <summary>
    /// The value is added both to its owner's collection and to the PreprocessParamValues DbSet.
    /// This registration does not depend on any conditions object.
    /// </summary>
    public PreprocessParamValue AddPreprocessParamValue(Preprocess owner, PreprocessParameter pparam)
    {
        if (owner == null) { throw new ArgumentNullException(nameof(owner)); }
        if (pparam == null) { throw new ArgumentNullException(nameof(pparam)); }
        var paramValue = ParameterBase.GetParameterInitialValue(pparam);
        var ppParamVal = new PreprocessParamValue(owner.Id, pparam.Id, paramValue)
        {
            PreprocessParameter = pparam,
            Preprocess = owner,
        };
        owner.PreprocessParamValues.Add(ppParamVal);
        this.PreprocessParamValues.Add(ppParamVal);
        return ppParamVal;
    }

    /// <summary>
    /// Loads the owning process first, because it is needed to detach the preprocess and renumber
    /// its siblings.
    /// </summary>
    public void DeletePreprocess(Preprocess preproc, bool reassignPositions = true)
    {
        if (preproc == null) { throw new ArgumentNullException(nameof(preproc)); }

        this.Entry(preproc).Reference(pr => pr.Process).Load();
        var fiducialFlag = preproc.IsFiducial;
        var proc = preproc.Process;

        // remove the preprocess from the owner process.
        proc.Preprocesses.Remove(preproc);

        // remove associated preproc param values from DBset.
        if (preproc.PreprocessParamValues != null && preproc.PreprocessParamValues.Count > 0)
        {
            this.PreprocessParamValues.RemoveRange(preproc.PreprocessParamValues);
            preproc.PreprocessParamValues.Clear();
        }

        // remove the preprocess from the DBset.
        Preprocesses.Remove(preproc);
        if (reassignPositions)
        {
            int newPosition = 0;
            // Only siblings with the same fiducial flag are renumbered, since fiducial and regular
            // preprocesses keep separate position sequences. For example, positions 0, 1, 2, 3
            // with 1 deleted become 0, 1, 2.
            foreach (var item in proc.Preprocesses.Where(b => b.IsFiducial == fiducialFlag).OrderBy(k => k.Position))
            {
                item.Position = newPosition++;
            }
        }
    }

    /// <summary>
    /// The enum member name goes through the same name validation as user-entered names.
    /// </summary>
    public PreprocessMethod CreatePreprocessMethod(PreprocessType methodType, List<ParameterBase> parameters = null, DbAddConditions conditions = null)
    {
        // validate the preprocess method.
        ValidateNameStringContent<PreprocessMethod>(Enum.GetName(typeof(PreprocessType), methodType));

        var newPPM = new PreprocessMethod(methodType, GetIndexValue<PreprocessMethod>());

        conditions ??= DbAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            this.PreprocessMethods.Add(newPPM);
        }
        if (parameters != null)
        {
            this.CreatePreprocessParameters(newPPM, parameters, conditions);
        }

        return newPPM;
    }

    public List<PreprocessParameter> CreatePreprocessParameters(int preprocessMethodId, List<ParameterBase> parameters, DbAddConditions conditions = null)
    {
        return this.CreatePreprocessParameters(this.PreprocessMethods.Find(preprocessMethodId), parameters, conditions);
    }

    public List<PreprocessParameter> CreatePreprocessParameters(PreprocessMethod preprocessMethod, List<ParameterBase> parameters, DbAddConditions conditions = null)
    {
        if (preprocessMethod == null) { throw new ArgumentNullException(nameof(preprocessMethod)); }

        var createdParams = new List<PreprocessParameter>();
        foreach (var p in parameters)
        {
            ValidateNameStringContent<PreprocessParameter>(p.Name);
            createdParams.Add(new PreprocessParameter(p, preprocessMethod.Id, GetIndexValue<PreprocessParameter>())
            {
                PreprocessMethod = preprocessMethod,
                IsUserChangeable = p.IsUserChangeable,
            });
        }

        // Existing preprocesses of the method are loaded so that every one of them gets a value
        // for each new parameter.
        Entry(preprocessMethod).Collection(pm => pm.Preprocesses).Load();

        if (preprocessMethod.Preprocesses.Count > 0)
        {
            foreach (var preproc in preprocessMethod.Preprocesses)
            {
                foreach (var p in createdParams)
                {
                    this.AddPreprocessParamValue(preproc, p);
                }
            }
        }

        conditions ??= DbAddConditions.DefaultConditions;
        if (conditions.AddToDbContext)
        {
            this.PreprocessParameters.AddRange(createdParams);
        }         

        return createdParams;
    }

    /// <summary>
    /// Loads the method's preprocesses with their values, then adds a value for each missing
    /// preprocess and parameter pair. It returns true if anything was added.
    /// </summary>
    public bool EnsurePreprocessParamValues(PreprocessMethod pMethod, List<PreprocessParameter> preprocessParameters)
    {
        var paramsAdded = false;
        Entry(pMethod).Collection(pm => pm.Preprocesses).Query()
            .Include(pm => pm.PreprocessParamValues).Load();
        if (pMethod.Preprocesses.Count > 0)
        {
            foreach (var preproc in pMethod.Preprocesses)
            {
                // Built per preprocess, so the lookup holds only that preprocess's values.
                var existingIds = preproc.PreprocessParamValues.ToDictionary(k => (k.PreprocessId, k.PreprocessParameterId));
                foreach (var pPar in preprocessParameters)
                {
                    if (!existingIds.ContainsKey((preproc.Id, pPar.Id)))
                    {
                        this.AddPreprocessParamValue(preproc, pPar);
                        paramsAdded = true;
                    }
                }
            }
        }

        return paramsAdded;
    }
    #endregion

    #region <<Vstep>>

    /// <summary>
    /// Creates and adds a Vstep to the indicated process.
    /// </summary>
    public Vstep CreateVStep(string name, int processId, VstepCreationOptions creationOptions, DbNameAddConditions conditions = null)
    {
        // An unknown process id yields null from Find, which the other overload rejects with
        // ArgumentNullException.
        return CreateVStep(name, Processes.Find(processId), creationOptions, conditions);
    }

    /// <summary>
    /// Creates and adds a vstep to the indicated process
    /// </summary>
    /// <exception cref="ArgumentNullException"></exception>
    /// <exception cref="ArgumentException"></exception>
    public Vstep CreateVStep(string name, Vprocess process, VstepCreationOptions createOptions, DbNameAddConditions conditions = null)
    {
        if (process == null) { throw new ArgumentNullException(nameof(process)); }
        // The process method is loaded when missing, because it is the fallback method for the new
        // step.
        if (process.ProcessMethod == null)
        {
            Entry(process).Reference(p => p.ProcessMethod).Load();
        }

        ValidateNameStringContent<Vstep>(name);
        var newVstep = new Vstep(name, process.Id, createOptions.Position, createOptions.IsFiducial, GetIndexValue<Vstep>())
        {
            Process = process,
        };

        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            // Name uniqueness is checked only among tracked steps of the same process.
            Vsteps.Local.Where(s=>s.ProcessId == process.Id).SetValidName(newVstep);
        }

        // A step with an explicit process type uses the method of that type. Otherwise it uses the
        // process's own method. If neither exists, creation fails after the name has been set.
        var pMethodType = newVstep.ExplicitProcessType.HasValue ? ProcessMethods.FirstOrDefault(prM => prM.Type == newVstep.ExplicitProcessType) : process.ProcessMethod;
        if (pMethodType == null)
        {
            throw new ArgumentException($"Could not find a valid process method type for the step \"{newVstep.Name}\".");
        }

        // The method's parameters are loaded, and each becomes a value on the new step. These
        // values go into the DbSet even when AddToDbContext is false, because AddProcessParamValue
        // registers them directly.
        Entry(pMethodType).Collection(m => m.ProcessParameters).Load();
        foreach (var pParam in pMethodType.ProcessParameters)
        {
            this.AddProcessParamValue(newVstep, pParam);
        }

        // Previously this creates Vsteps and the vsteps are not reflected into the database.
        // Possible source of the problem, a linking issue between the vsteps list and the process method.
        // If the process method is not loaded the DB context won't understand that it is linked to a vstep
        // and where to add it in the uploading phase.

        if (conditions.AddToDbContext)
        {
            this.Vsteps.Add(newVstep);
        }

        return newVstep;
    }

    /// <summary>
    /// Loads what running a step needs: the process's preprocesses with their values, the step's
    /// values and its search zones with coordinates. The step's Process must already be loaded, or
    /// the method throws.
    /// </summary>
    public async Task LoadRunContentAsync(Vstep step)
    {
        if (step == null)
        {
            throw new ArgumentNullException(nameof(step));
        }

        if (step.Process == null)
        {
            throw new InvalidOperationException("Process for step '" + step.Name + "' is null");
        }
        Vprocess process = step.Process;

        // load the preprocesses of the process.
        await Entry(process).Collection(x => x.Preprocesses).Query()
            .Include(x => x.PreprocessParamValues)
            .LoadAsync();

        // load values of vsteps
        await LoadStepRunContentAsync(step);

        // The process's fiducial step is also loaded when it can run and is not the step already
        // loaded, so its values are available for the run.
        if(process.HasRunnableFiducialStep())
        {
            var fStep = process.GetFiducialStep();
            if (fStep != null && !fStep.Equals(step))
            {
                await LoadStepRunContentAsync(fStep);
            }
        }
    }

    private async Task LoadStepRunContentAsync(Vstep vstep)
    {
        await Entry(vstep).Collection(s => s.ProcessParamValues).LoadAsync();
        await Entry(vstep).Collection(s => s.SearchZones).Query().Include(x => x.Coordinates).LoadAsync();
    }

    /// <summary>
    /// Synchronous twin of LoadRunContentAsync, with the same preconditions and the same load
    /// order.
    /// </summary>
    public void LoadRunContent(Vstep step)
    {
        if (step == null) { throw new ArgumentNullException(nameof(step)); }

        if (step.Process == null)
        {
            throw new InvalidOperationException("Process for step '" + step.Name + "' is null");
        }
        Vprocess process = step.Process;
        // load the preprocesses of the process.
        Entry(process).Collection(x => x.Preprocesses).Query()
            .Include(x => x.PreprocessParamValues).Load();

        // load values of vsteps
        LoadStepRunContent(step);

        if(process.HasRunnableFiducialStep())
        {
            var fStep = process.GetFiducialStep();
            if (fStep != null && !fStep.Equals(step))
            {
                LoadStepRunContent(fStep);
            }
        }
    }

    private void LoadStepRunContent(Vstep vstep)
    {
        Entry(vstep).Collection(s => s.ProcessParamValues).Load();
        Entry(vstep).Collection(s => s.SearchZones).Query().Include(x => x.Coordinates).Load();
    }

    /// <summary>
    /// Creates one value for the step and parameter, starting from the parameter's initial value.
    /// It is linked by id and navigation, added to the step's collection and registered in the
    /// ProcessParamValues DbSet.
    /// </summary>
    public void AddProcessParamValue(Vstep owner, ProcessParameter pparam)
    {
        if (owner == null) { throw new ArgumentNullException(nameof(owner)); }
        if (pparam == null) { throw new ArgumentNullException(nameof(pparam)); }
        var paramValue = ParameterBase.GetParameterInitialValue(pparam);
        var ppParamVal = new ProcessParamValue(
            owner.Id,
            pparam.Id,
            paramValue,
            null
            // The process param value should always be editable because steps overriding each other is futile and will cause errors
            // when generating scripts/creating variables {process}.{step}.{parameter}. The controller should handle the ability of
            // allowing/denying whether the value can be changed.
            ,
            true
        )
        {
            ProcessParameter = pparam,
            Vstep = owner
        };
        owner.ProcessParamValues.Add(ppParamVal);
        this.ProcessParamValues.Add(ppParamVal);
    }

    /// <summary>
    /// Search zones are deleted one by one, over a ToList copy because each deletion removes the
    /// zone from the step's collection. The step's values and the step itself are then removed, and
    /// the step is detached from its process's Vsteps list.
    /// </summary>
    public void DeleteVStep(Vstep stepToDelete)
    {
        if (stepToDelete == null)
        {
            throw new ArgumentNullException(nameof(stepToDelete));
        }

        // remove all associated search zones and their coordinates.
        foreach (var sz in stepToDelete.SearchZones.ToList())
        {
            this.DeleteSearchZone(sz);
        }

        // remove all associated process parameter values.
        this.DeleteProcParamValuesForStep(stepToDelete);

        // remove the vstep from DbSet Vsteps.
        this.Vsteps.Remove(stepToDelete);

        // remove the VStep from the Process steps associated.
        var proc = stepToDelete.Process;
        if (proc != null)
        {
            proc.Vsteps.Remove(stepToDelete);
        }
    }

    /// <summary>
    /// Unknown ids raise InvalidOperationException. This overload removes zones and values but does
    /// not take the step out of its process's Vsteps collection.
    /// </summary>
    public void DeleteVStep(int stepId)
    {
        var stepToDelete = this.Vsteps.Find(stepId);
        if (stepToDelete == null)
        {
            throw new InvalidOperationException($"vstep with id {stepId} was not found in DB.");
        }

        foreach (var szone in stepToDelete.SearchZones.ToList())
        {
            this.DeleteSearchZone(szone);
        }

        foreach (var ppval in stepToDelete.ProcessParamValues.ToList())
        {
            this.DeleteProcParamValue(ppval);
        }
        this.Vsteps.Remove(stepToDelete);
    }

    /// <summary>
    /// For every source step, a step is created on the destination, resolved by dstProc.Id, with
    /// options taken from the source step. Zones and parameter values are then copied onto it. When
    /// assignCopyReference is set, CopyReference records the source step.
    /// </summary>
    public void CopyVstepsFromProcess(Vprocess dstProc, Vprocess srcProc, bool assignCopyReference = true, bool addToDbContext = false, bool validateName = true)
    {
        // copy the vsteps from the original model to the new process and new model.
        foreach (var step in srcProc.Vsteps)
        {
            var vstep = this.CreateVStep(step.Name, dstProc.Id, new VstepCreationOptions(step), new DbNameAddConditions(addToDbContext, validateName));
            if (assignCopyReference)
            {
                vstep.CopyReference = step;
            }
            this.CopySearchZones(vstep, step, addToDbContext);
            this.CopyStepProcessParamValues(vstep, step, addToDbContext);

            // add the new step.
            dstProc.Vsteps.Add(vstep);
            if (addToDbContext)
            {
                this.Vsteps.Add(vstep);
            }
        }
    }

    /// <summary>
    /// Each copied zone keeps the source's shape, position and enabled flag, gets a fresh id, and
    /// is linked to the destination step by id and by the step's SearchZones list.
    /// </summary>
    public void CopySearchZones(Vstep dstStep, Vstep srcStep, bool addToDbContext = false)
    {
        if (dstStep == null) { throw new ArgumentNullException(nameof(dstStep)); }
        if (srcStep == null) { throw new ArgumentNullException(nameof(srcStep)); }
        foreach (var szone in srcStep.SearchZones)
        {
            var newZone = new SearchZone(dstStep.Id, szone.ShapeType, szone.Position, GetIndexValue<SearchZone>()) { IsEnabled = szone.IsEnabled };
            this.CopyCoordinates(newZone, szone, addToDbContext);
            dstStep.SearchZones.Add(newZone);
            if (addToDbContext)
            {
                this.SearchZones.Add(newZone);
            }
        }
    }

    /// <summary>
    /// Overwrites the destination's existing values, matched by parameter id, with six fields from
    /// the source. No new value is created for a source parameter the destination lacks.
    /// </summary>
    public void CopyStepProcessParamValues(Vstep dstStep, Vstep srcStep, bool addToDbContext = false)
    {
        if (dstStep == null) { throw new ArgumentNullException(nameof(dstStep)); }
        if (srcStep == null) { throw new ArgumentNullException(nameof(srcStep)); }

        foreach (var ppv in srcStep.ProcessParamValues)
        {
            var newVal = dstStep.ProcessParamValues.FirstOrDefault(p => p.ProcessParameterId == ppv.ProcessParameterId);
            if (newVal != null)
            {
                newVal.Value = ppv.Value;
                newVal.Details = ppv.Details;
                newVal.DataId = ppv.DataId;
                newVal.IsEditable = ppv.IsEditable;
                newVal.ParameterKey = ppv.ParameterKey;
                newVal.SelectedEnumValue = ppv.SelectedEnumValue;
            }

            // A matched value is registered only if the context is not yet tracking it, so values
            // that are already tracked are not added again.
            if (addToDbContext && newVal != null && Entry(newVal).State == EntityState.Detached)
            {
                this.ProcessParamValues.Add(newVal);
            }
        }
    }

    public void DeleteProcParamValuesForStep(Vstep stepObj)
    {
        if (stepObj == null)
        {
            throw new ArgumentNullException(nameof(stepObj));
        }

        // A null or empty collection is skipped. The values leave the DbSet but remain in the
        // step's collection in memory.
        if (stepObj.ProcessParamValues != null && stepObj.ProcessParamValues.Count > 0)
        {
            this.ProcessParamValues.RemoveRange(stepObj.ProcessParamValues);
        }
    }

    /// <summary>
    /// An unknown step id is ignored instead of raising an error.
    /// </summary>
    public void DeleteProcParamValuesForStep(int stepId)
    {
        var stepOb = this.Vsteps.Find(stepId);
        if (stepOb == null)
        {
            return;
        }
        this.ProcessParamValues.RemoveRange(stepOb.ProcessParamValues);
    }

    public void DeleteProcParamValue(int procId)
    {
        ProcessParamValue val = this.ProcessParamValues.Find(procId);
        if (val == null)
        {
            throw new InvalidOperationException($"Process with id {procId} was not found in DB");
        }
        this.ProcessParamValues.Remove(val);
    }

    /// <summary>
    /// Null is ignored, and the value is removed only when the DbSet contains it.
    /// </summary>
    public void DeleteProcParamValue(ProcessParamValue obj)
    {
        if (obj == null)
            return;
        if (this.ProcessParamValues.Contains(obj))
        {
            this.ProcessParamValues.Remove(obj);
        }
    }
    #endregion

    #region <<SearchZone>>

    public SearchZone CreateSearchZone(IRoiDefinition roiDefinition, int vstepId, DbAddConditions conditions = null)
    {
        return CreateSearchZone(roiDefinition, this.Vsteps.Find(vstepId), conditions);
    }

    public SearchZone CreateSearchZone(IRoiDefinition roiDefinition, Vstep vstep, DbAddConditions conditions = null)
    {
        return CreateSearchZone(roiDefinition.ToDbCoordinates(), roiDefinition.RoiType, vstep, conditions);
    }

    public SearchZone CreateSearchZone(IEnumerable<Coordinate> coords, ShapeType roiType, int vstepId, DbAddConditions conditions = null)
    {
        return CreateSearchZone(coords, roiType, this.Vsteps.Find(vstepId), conditions);
    }

    /// <summary>
    /// A new zone goes after the highest existing position. For example, zones at 0, 1 and 4 give
    /// the new zone 5, and an empty step gives 0. Its coordinates are created with the same
    /// conditions.
    /// </summary>
    public SearchZone CreateSearchZone(IEnumerable<Coordinate> coords, ShapeType roiType, Vstep vstep, DbAddConditions conditions = null)
    {
        if (vstep == null)
        {
            throw new ArgumentNullException(nameof(vstep));
        }

        int zonePos = 0;
        if (vstep.SearchZones.Count != 0)
        {
            zonePos = vstep.SearchZones.Max(x => x.Position) + 1;
        }

        var newSearchZone = new SearchZone(vstep.Id, roiType, zonePos, GetIndexValue<SearchZone>())
        {
            VStep = vstep,
        };


        conditions ??= DbNameAddConditions.DefaultConditions;
        // ToList fixes the created coordinates in place, so later reads of the collection do not
        // create them again.
        newSearchZone.Coordinates = this.CreateCoordinates(coords, newSearchZone, conditions).ToList();

        if (conditions.AddToDbContext)
        {
            SearchZones.Add(newSearchZone);
        }

        return newSearchZone;

    }

    public void DeleteSearchZone(int searchZoneId)
    {
        DeleteSearchZone(SearchZones.Find(searchZoneId));
    }

    /// <summary>
    /// A null zone is ignored. Coordinates are removed first. The remaining zones of the step are
    /// then renumbered from 0 in their old order; for example 0, 2, 3 become 0, 1, 2.
    /// </summary>
    public void DeleteSearchZone(SearchZone deleteableSearchZone)
    {
        if (deleteableSearchZone == null)
        {
            return;
        }

        // Remove coordinates.
        foreach (var coord in deleteableSearchZone.Coordinates.ToList())
        {
            this.Coordinates.Remove(coord);
        }

        // Remove the zone from the VStep
        if (deleteableSearchZone.VStep != null)
        {
            deleteableSearchZone.VStep.SearchZones.Remove(deleteableSearchZone);
            var orderedZones = deleteableSearchZone.VStep.SearchZones.OrderBy(x => x.Position).ToList();

            //Renumber the search zones, so that they remain consecutive.
            int pos = 0;
            foreach (var zone in orderedZones)
            {
                zone.Position = pos++;
            }
        }

        // Finally, remove the SearchZone from searchZones collection.
        SearchZones.Remove(deleteableSearchZone);
    }

    public void DeleteSearchZones(IEnumerable<SearchZone> searchZones)
    {
        foreach (var zone in searchZones.ToList())
        {
            this.DeleteSearchZone(zone);
        }
    }

    /// <summary>
    /// Each id goes through DeleteSearchZone(int), so ids that Find cannot resolve are skipped.
    /// </summary>
    public void DeleteSearchZones(IEnumerable<int> searchZonesIds)
    {
        foreach (var zone in searchZonesIds)
        {
            this.DeleteSearchZone(zone);
        }
    }
    #endregion

    #region <<Coordinate>>

    public IEnumerable<Coordinate> CreateCoordinates<T>(T roiDefinition, SearchZone searchZone, DbAddConditions conditions = null) where T : IRoiDefinition
    {
        if (roiDefinition == null)
        {
            throw new ArgumentNullException(nameof(roiDefinition));
        }


        return this.CreateCoordinates(roiDefinition.ToDbCoordinates(), searchZone, conditions);
    }

    /// <summary>
    /// ToList runs the lazy Select once, so each coordinate is created and registered exactly once
    /// instead of again on each enumeration.
    /// </summary>
    public IEnumerable<Coordinate> CreateCoordinates(IEnumerable<Coordinate> coords, SearchZone searchZone, DbAddConditions conditions = null)
    {
        if (coords == null)
        {
            throw new ArgumentNullException(nameof(coords));
        }

        return coords.Select(coord => this.CreateCoordinate(coord, searchZone, conditions)).ToList();
    }

    public Coordinate CreateCoordinate(Coordinate newCoord, SearchZone searchZone, DbAddConditions conditions = null)
    {
        if (newCoord == null)
        {
            throw new ArgumentNullException(nameof(newCoord));
        }

        if (searchZone == null)
        {
            throw new ArgumentNullException(nameof(searchZone));
        }


        conditions ??= DbAddConditions.DefaultConditions;
        // The new coordinate takes its values from newCoord but gets its own id and is linked to
        // the given zone.
        var c = new Coordinate(newCoord, searchZone.Id, GetIndexValue<Coordinate>())
        {
            SearchZone = searchZone
        };

        if (conditions.AddToDbContext)
        {
            this.Coordinates.Add(c);
        }

        return c;
    }

    /// <summary>
    /// Copies geometry and position field by field into new coordinates with fresh ids, linked to
    /// the destination zone by id and collection.
    /// </summary>
    public void CopyCoordinates(SearchZone dstZone, SearchZone srcZone, bool addToDbContext = false)
    {
        if (dstZone == null) { throw new ArgumentNullException(nameof(dstZone)); }
        if (srcZone == null) { throw new ArgumentNullException(nameof(srcZone)); }
        foreach (var originalCoord in srcZone.Coordinates)
        {
            var c = new Coordinate
            {
                SearchZoneId = dstZone.Id,
                X = originalCoord.X,
                Y = originalCoord.Y,
                R1 = originalCoord.R1,
                R2 = originalCoord.R2,
                ThetaStart = originalCoord.ThetaStart,
                ThetaEnd = originalCoord.ThetaEnd,
                Position = originalCoord.Position,
                Id = GetIndexValue<Coordinate>()
            };

            dstZone.Coordinates.Add(c);
            if (addToDbContext)
            {
                this.Coordinates.Add(c);
            }
        }
    }

    public void DeleteCoordinates(IEnumerable<Coordinate> coordinatesToDelete)
    {
        if (coordinatesToDelete == null)
        {
            throw new ArgumentNullException(nameof(coordinatesToDelete));
        }

        foreach (var coord in coordinatesToDelete.ToList())
        {
            this.DeleteCoordinate(coord);
        }
    }

    /// <summary>
    /// Detaches the coordinate from its zone's list, when the zone is loaded, before removing it
    /// from the DbSet.
    /// </summary>
    public void DeleteCoordinate(Coordinate coordToDelete)
    {
        if (coordToDelete == null)
        {
            throw new ArgumentNullException(nameof(coordToDelete));
        }

        var zone = coordToDelete.SearchZone;
        if (zone != null)
        {
            zone.Coordinates.Remove(coordToDelete);
        }

        Coordinates.Remove(coordToDelete);
    }
    #endregion

    #region <<ATool Models>>
    /// <summary>
    /// If recursive load is set to true, then the entire model will be loaded, if not, 
    /// only the modelInfo data will be loaded.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public Vmodel LoadVModel(int id, bool recursiveLoad = true)
    {
        if (!recursiveLoad)
        {
            return this.LoadSimpleVModel(id);
        }
        else
        {
            return RecursiveLoadVModel(id);
        }
    }

    /// <summary>
    /// Loads the whole lookup tables first, then each process with its steps, step values, zones,
    /// coordinates, preprocesses, preprocess values, cameras and camera preset, so later access
    /// needs no further queries.
    /// </summary>
    private Vmodel RecursiveLoadVModel(int id)
    {
        var model = this.LoadSimpleVModel(id);

        // preload all lists that would potentially be accessed upon script load.
        this.ProcessMethods.Load();
        this.ProcessParameters.Load();
        this.PreprocessMethods.Load();
        this.PreprocessParameters.Load();
        this.Colors.Load();

        // load collections for step Processing.
        // Load the fiducial preprocesses and searchzones as well.
        this.Entry(model).Collection(vm => vm.Processes).Query()
            .Include(proc => proc.Vsteps).ThenInclude(vstep => vstep.ProcessParamValues)
            .Include(proc => proc.Vsteps).ThenInclude(vstep => vstep.SearchZones).ThenInclude(szone => szone.Coordinates)
            .Include(proc => proc.Preprocesses).ThenInclude(preproc => preproc.PreprocessParamValues)
            .Include(proc => proc.Cameras)
            .Include(p => p.CameraControl)
            .Load();

        return model;
    }

    /// <summary>
    /// Find checks tracked entities before querying. An unknown id raises
    /// InvalidOperationException.
    /// </summary>
    private Vmodel LoadSimpleVModel(int id)
    {
        Vmodel m = this.Vmodels.Find(id);
        if (m == null)
        {
            throw new InvalidOperationException($"Could not find a valid script with id '{id}'.");
        }

        return m;
    }

    public Vmodel CreateVModel(string name, string description, DbNameAddConditions conditions = null)
    {
        ValidateNameStringContent<Vmodel>(name);
        var newModel = new Vmodel(name, description, GetIndexValue<Vmodel>());
        conditions ??= DbNameAddConditions.DefaultConditions;
        if (conditions.ValidateName)
        {
            // AsEnumerable reads every stored model so the new name can be checked against all of
            // them.
            Vmodels.AsEnumerable().SetValidName(newModel);
        }

        if (conditions.AddToDbContext)
        {
            Vmodels.Add(newModel);
        }

        return newModel;
    }

    public List<Vmodel> GetExistingModels()
    {
        return this.Vmodels.ToList();
    }

    public void DeleteModel(int modelID, bool softMode = false)
    {
        DeleteModel(Vmodels.Find(modelID), softMode);
    }

    /// <summary>
    /// A null model is rejected, and the model is then removed from the Vmodels DbSet.
    /// </summary>
    public void DeleteModel(Vmodel deleteableModel, bool softMode = false)
    {
        if (deleteableModel == null)
        {
            throw new ArgumentNullException(nameof(deleteableModel));
        }

        this.HardDeleteModel(deleteableModel);
    }

    public Vmodel DuplicateModel(int modelID, string newModelName, bool assignCopyReference = true)
    {
        // An unknown id passes null on, which the next overload rejects. A known id is loaded with
        // the full graph so every process, step and zone can be copied.
        return DuplicateModel(Vmodels.Find(modelID) is null ? null : LoadVModel(modelID), newModelName, assignCopyReference);
    }

    public Vmodel DuplicateModel(Vmodel modelToDuplicate, string newModelName, bool assignCopyReference = true)
    {
        if (modelToDuplicate == null)
        {
            throw new ArgumentNullException(nameof(modelToDuplicate));
        }

        if (string.IsNullOrWhiteSpace(newModelName))
        {
            throw new ArgumentException($"'{nameof(newModelName)}' cannot be null or whitespace", nameof(newModelName));
        }

        try
        {
            // Processes of the copy are added to the context without renaming, since they come
            // from a model whose names are already set.
            DbNameAddConditions conditions = new(true, false);
            // create the model with same description.
            var newModel = this.CreateVModel(newModelName, modelToDuplicate.Description, null);
            if (modelToDuplicate.VmodelParent != null)
            {
                newModel.VmodelParentId = modelToDuplicate.VmodelParentId;
            }

            foreach (var proc in modelToDuplicate.Processes)
            {
                // Processes are created without default steps, because the source steps are copied
                // right after.
                var vproc = this.CreateProcess(proc.Name, newModel,
                    new BaseProcessProperties()
                    {
                        Position = proc.Position,
                        CameraIds = proc.Cameras?.Select(s => s.Id) ?? [],
                        IsCaptureEnabled = proc.CaptureEnabled,
                        ProcessMethodId = proc.ProcessMethodId,
                        CameraControlId = proc.CameraControlId,
                        LightingSceneId = proc.LightingSceneId,
                        LightingControllerId = proc.LightingControllerId
                    },
                    createDefaultSteps
                    : false,
                    conditions: conditions);
                // ImageReference links each new process to the process it was copied from.
                vproc.ImageReference = proc;

                CopyProcessPreprocessing(vproc, proc);
                this.CopyVstepsFromProcess(vproc, proc, assignCopyReference, true, false);
            }

            return newModel;
        }
        catch (Exception ex)
        {
            // Any failure during duplication is wrapped in a generic exception with the original
            // as inner exception.
            throw new Exception("An error occurred duplicating model", ex);
        }
    }

    private void HardDeleteModel(Vmodel deleteableModel)
    {
        this.Vmodels.Remove(deleteableModel);
    }

    /// <summary>
    /// With change detection turned off, edited entities must be marked explicitly. Each given
    /// object is marked Modified before the base save.
    /// </summary>
    public void SaveChanges(IEnumerable<object> modifiedEntries)
    {
        if (modifiedEntries != null && modifiedEntries.Any())
        {
            foreach (var item in modifiedEntries)
            {
                this.SetEntryToModifiedState(item);
            }
        }

        base.SaveChanges();

    }

    /// <summary>
    /// Marking the whole entry Modified writes all of its properties on save, not only the changed
    /// ones.
    /// </summary>
    internal void SetEntryToModifiedState(object entry)
    {
        if (entry == null)
        {
            throw new ArgumentNullException(nameof(entry), "Cannot set database state to modified, object is null.");
        }

        Entry(entry).State = EntityState.Modified;
    }

    #endregion

    #region <<Migrations>>

    /// <summary>
    /// Runs at startup level. Each migration that was applied is logged as a warning, and any
    /// failure is logged instead of thrown, so the caller is not told that migrations failed.
    /// </summary>
    public static void ApplyPendingMigrations()
    {
        //Ensure database updates are complete
        try
        {
            var migrations = ApplyPendingMigrationsBase();

            foreach (var migration in migrations)
            {
                Log.Warning("Migration '{DbMigration}' was applied", migration);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Could not check vision DB migrations.");

        }

    }

    /// <summary>
    /// Opens a separate context only to count migrations not yet applied to the database.
    /// </summary>
    public static int GetPendingMigrationsCount()
    {
        using (var context = GenerateContextFromOptions())
        {
            var migrations = context.Database.GetPendingMigrations();
            return migrations.Count();
        }
    }

    /// <summary>
    /// Migrate runs only when there are pending migrations. The pending list read before migrating
    /// is returned, so the caller sees the names that were applied.
    /// </summary>
    private static IEnumerable<string> ApplyPendingMigrationsBase()
    {
        using (var context = GenerateContextFromOptions())
        {
            // Get migration list
            var migrations = context.Database.GetPendingMigrations();
            //Apply pending updates
            if (migrations.Any())
            {
                context.Database.Migrate();
            }

            return migrations;
        }
    }

    /// <summary>
    /// Builds a MySQL context from the connection string named by ConnSettingNameStr. Callers
    /// dispose it with using.
    /// </summary>
    private static VisionDbContext GenerateContextFromOptions()
    {
        var dbContextBuilder = new DbContextOptionsBuilder<VisionDbContext>();
        dbContextBuilder.UseMySQL(CustomDbContextBase.GetConnectionString(ConnSettingNameStr));

        return new VisionDbContext(dbContextBuilder.Options);
    }


    #endregion    

    /// <summary>
    /// Dispatches deletion on the item's runtime type inside Task.Run. Unknown types, such as
    /// processes or steps, return false without deleting anything. Exceptions from the delete
    /// methods surface at the await.
    /// </summary>
    public override async Task<bool> DeleteItem(object item)
    {
        bool success = true;
        await Task.Run(() =>
        {
            switch (item)
            {
                case Vmodel model:
                    this.DeleteModel(model);
                    break;
                case Camera cam:
                    this.DeleteCamera(cam);
                    break;
                case CameraControl col:
                    this.DeleteCameraControl(col);
                    break;
                case Preprocess prep:
                    this.DeletePreprocess(prep);
                    break;
                case Color color:
                    this.DeleteColor(color);
                    break;
                case LightingController lght:
                    this.DeleteLightingController(lght);
                    break;
                case LightingScene scene:
                    this.DeleteLightingScene(scene);
                    break;
                case LightingPattern preset:
                    this.DeleteLightingPreset(preset);
                    break;
                default:
                    success = false;
                    break;
            }
        });

        return success;
    }

    #endregion
}
