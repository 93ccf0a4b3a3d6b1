/*
 * Maps the vision configuration model onto an Entity Framework Core context: cameras and their
 * controls and calibrations, lighting, preprocessing and processing methods with their parameters,
 * models, steps, search zones and process groups. Both constructors run the same initialization.
 * It hands the base class the list of entity types and installs a configuration manager whose
 * LazyLoadingEnabled flag is false. OnModelCreating then defines keys, non-Unicode columns and
 * relationships. The delete behaviour on each relationship decides whether removing a parent row
 * cascades to its children, sets their reference to null, or is refused while dependents exist.
 */
using GALMEZA.Databases.Interfaces;
using GALMEZA.Databases.Models;
using GALMEZA.Vision.DB.Interfaces;
using GALMEZA.Vision.DB.Models.DB.Mapped;
using GALMEZA.Vision.Models;
using Microsoft.EntityFrameworkCore;
using ProcessGroup = GALMEZA.Vision.DB.Models.DB.Mapped.ProcessGroup;

namespace GALMEZA.Vision.DB;

/// <summary>
/// The context derives from the shared base context and also implements IVDatabaseService, so
/// callers can hold it either as a DbContext or through that interface.
/// </summary>
public class VisionDbContext : CustomDbContextBase, IVDatabaseService
{
    public static readonly string SchemaName = "blind-dog";

    public static readonly string ConnSettingNameStr = "VDatabaseService";
    /// <summary>
    /// The base class declares this member, and this override answers it with the constant above.
    /// Change the constant rather than this line to rename the setting.
    /// </summary>
    protected override string ConnSettingName => ConnSettingNameStr;

    /// <summary>
    /// This constructor takes externally built options. Both constructors pass the same server type
    /// and this class's namespace to the base, and both must call InitializeDbContext so that the
    /// type registration and Configuration are set up either way.
    /// </summary>
    public VisionDbContext(DbContextOptions options) : base(options, DatabaseServerType.Invalid, typeof(VisionDbContext).Namespace!)
    {
        InitializeDbContext();
    }

    public VisionDbContext() : base(DatabaseServerType.Invalid, typeof(VisionDbContext).Namespace!)
    {
        InitializeDbContext();
    }

    /// <summary>
    /// The list order is the order in which the types are handed to RegisterIndexTypes. The
    /// parameter-value types and the process group are not in it, even though they have DbSets
    /// below.
    /// </summary>
    private void InitializeDbContext()
    {
        List<Type> types =
        [
            typeof(CameraControl),
            typeof(Camera),
            typeof(Color),
            typeof(Coordinate),
            typeof(Preprocess),
            typeof(PreprocessParameter),
            typeof(PreprocessMethod),
            typeof(Vprocess),
            typeof(ProcessParameter),
            typeof(ProcessMethod),
            typeof(SearchZone),
            typeof(Vmodel),
            typeof(Vstep),
            typeof(LightingController),
            typeof(LightingScene),
            typeof(LightingPattern),
            typeof(CameraCalibration),
            typeof(ProcessGroup)
        ];
        // Registration happens before Configuration is assigned, so any base logic that runs
        // during RegisterIndexTypes sees Configuration still null.
        RegisterIndexTypes(types);
        Configuration = new DbConfigurationManager(this) { LazyLoadingEnabled = false };
    }

    public virtual DbSet<CameraControl> CameraControls { get; set; }

    public virtual DbSet<Camera> Cameras { get; set; }
    
    public virtual DbSet<Color> Colors { get; set; }
    
    public virtual DbSet<Coordinate> Coordinates { get; set; }

    public virtual DbSet<Preprocess> Preprocesses { get; set; }
    
    public virtual DbSet<PreprocessParamValue> PreprocessParamValues { get; set; }

    public virtual DbSet<PreprocessParameter> PreprocessParameters { get; set; }

    public virtual DbSet<PreprocessMethod> PreprocessMethods { get; set; }

    public virtual DbSet<Vprocess> Processes { get; set; }

    public virtual DbSet<ProcessParamValue> ProcessParamValues { get; set; }

    public virtual DbSet<ProcessParameter> ProcessParameters { get; set; }

    public virtual DbSet<ProcessMethod> ProcessMethods { get; set; }

    public virtual DbSet<SearchZone> SearchZones { get; set; }

    public virtual DbSet<Vmodel> Vmodels { get; set; }

    public virtual DbSet<Vstep> Vsteps { get; set; }

    public virtual DbSet<LightingController> LightingControllers { get; set; }

    public virtual DbSet<LightingScene> LightingScenes { get; set; }

    public virtual DbSet<LightingPattern> LightingPatterns { get; set; }

    public virtual DbSet<CameraCalibration> Calibrations { get; set; }

    public virtual DbSet<ProcessGroup> ProcessGroups { get; set; }
    
    /// <summary>
    /// This is set only by InitializeDbContext, but it stays publicly settable, so a caller can
    /// replace the manager after construction.
    /// </summary>
    public IDbConfigurationManager Configuration { get; set; }

    /// <summary>
    /// Every relationship below is declared from the principal side, except the two ProcessGroup
    /// relationships at the end. Most principals repeat HasKey on Id explicitly. Vstep declares its
    /// relationships before its key, which is fine because EF resolves the model only after this
    /// method returns.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Configures the CameraControl entity
        modelBuilder.Entity<CameraControl>()
            .Property(e => e.Name).IsUnicode(false);

        modelBuilder.Entity<CameraControl>()
            .HasKey(x => x.Id);

        modelBuilder.Entity<CameraControl>()
            .Property(e => e.Type)
            .IsUnicode(false);

        // The process side of this relationship is optional. Deleting a CameraControl keeps its
        // processes and sets their CameraControlId to null, so the CameraControlId column must be
        // nullable.
        modelBuilder.Entity<CameraControl>()
            .HasMany(e => e.Processes)
            .WithOne(e => e.CameraControl)
            .IsRequired(false)
            .HasForeignKey(e => e.CameraControlId)
            .OnDelete(DeleteBehavior.SetNull);
        
        // ------------------------------------------------------
        
        // Configures the Camera entity
        modelBuilder.Entity<Camera>()
            .Property(e => e.Name).IsUnicode(false);

        modelBuilder.Entity<CameraCalibration>()
            .HasKey(x => x.Id);

        // IsRequired is not stated here, so optionality follows the nullability of
        // Camera.CalibrationId. SetNull only works if that column is nullable; otherwise deleting
        // a calibration with cameras fails.
        modelBuilder.Entity<CameraCalibration>()
            .HasMany(e => e.Cameras)
            .WithOne(e => e.Calibration)
            .HasForeignKey(e => e.CalibrationId)
            .OnDelete(DeleteBehavior.SetNull);
        
        // CameraControl has two separate relationships, one to processes and one to cameras
        // through DefaultPresetId. Deleting a control clears both references and removes no rows.
        modelBuilder.Entity<CameraControl>()
            .HasMany(e => e.DefaultPresetCameras)
            .WithOne(e => e.DefaultPreset)
            .IsRequired(false)
            .HasForeignKey(e => e.DefaultPresetId)
            .OnDelete(DeleteBehavior.SetNull);
        
        // ------------------------------------------------------
        
        // Configures the LightingController entity
        modelBuilder.Entity<LightingController>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<LightingController>()
            .HasMany(e => e.Processes)
            .WithOne(e => e.LightingController)
            .IsRequired(false)
            .HasForeignKey(e => e.LightingControllerId)
            .OnDelete(DeleteBehavior.SetNull);

        modelBuilder.Entity<LightingController>()
            .Property(e => e.Name)
            .IsRequired()
            .IsUnicode(false);

        modelBuilder.Entity<LightingController>()
            .Property(e => e.Conn)
            .IsRequired()
            .IsUnicode(false);
        
        // ------------------------------------------------------
        
        // Configures the LightingScene entity
        modelBuilder.Entity<LightingScene>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<LightingScene>()
            .HasMany(e => e.Processes)
            .WithOne(e => e.LightingScene)
            .IsRequired(false)
            .HasForeignKey(e => e.LightingSceneId)
            .OnDelete(DeleteBehavior.SetNull);

        // Presets are owned by their scene. Deleting a LightingScene deletes its presets, whereas
        // its processes only lose their LightingSceneId.
        modelBuilder.Entity<LightingScene>()
            .HasMany(e => e.Presets)
            .WithOne(e => e.LightingScene)
            .IsRequired()
            .HasForeignKey(e => e.LightingSceneId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<LightingScene>()
            .Property(e => e.Name)
            .IsRequired()
            .IsUnicode(false);
        
        // Configures the LightingPattern entity
        modelBuilder.Entity<LightingPattern>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<LightingPattern>()
            .Property(e => e.Address)
            .IsRequired(false);

        modelBuilder.Entity<LightingPattern>()
            .Property(e => e.Pattern)
            .IsRequired()
            .IsUnicode(false);
        
        // ------------------------------------------------------

        // Configures Camera entity
        modelBuilder.Entity<Camera>()
            .HasKey(x => x.Id);

        // No join entity is declared, so EF Core creates and manages a join table of camera and
        // process keys. Deleting either side removes only the join rows.
        modelBuilder.Entity<Camera>()
            .HasMany(e => e.Processes)
            .WithMany(e => e.Cameras);

        modelBuilder.Entity<Camera>()
            .Property(e => e.PixelType)
            .IsRequired(false);

        // Configures Color entity
        modelBuilder.Entity<Color>()
            .Property(e => e.Name)
            .IsUnicode(false);

        modelBuilder.Entity<Color>()
            .HasKey(e => e.Id);

        // The two parameter-value types both point at Color through a column named DataId.
        // Deleting a color nulls DataId in both tables rather than removing the values.
        modelBuilder.Entity<Color>()
            .HasMany(e => e.PreprocessParamValues)
            .WithOne(e => e.Color)
            .IsRequired(false)
            .HasForeignKey(e => e.DataId)
            .OnDelete(DeleteBehavior.SetNull);
        
        modelBuilder.Entity<Color>()
            .HasMany(e => e.ProcessParamValues)
            .WithOne(e => e.Color)
            .IsRequired(false)
            .HasForeignKey(e => e.DataId)
            .OnDelete(DeleteBehavior.SetNull);

        modelBuilder.Entity<Coordinate>()
            .HasKey(e => e.Id);

        // Configures the Preprocess entity
        modelBuilder.Entity<Preprocess>()
            .HasKey(e => e.Id);

        // A preprocess owns its parameter values, so deleting it cascades to them. Deleting a
        // Vprocess cascades to its preprocesses and from there to their values.
        modelBuilder.Entity<Preprocess>()
            .HasMany(e => e.PreprocessParamValues)
            .WithOne(e => e.Preprocess)
            .IsRequired()
            .HasForeignKey(e => e.PreprocessId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<PreprocessParamValue>()
            .Property(e => e.Value)
            .IsUnicode(false);

        // The composite key allows exactly one value per preprocess and parameter pair. A second
        // value for the same pair is rejected as a duplicate key.
        modelBuilder.Entity<PreprocessParamValue>()
            .HasKey(e => new { e.PreprocessId, e.PreprocessParameterId });

        // Configures the PreprocessParameter entity
        modelBuilder.Entity<PreprocessParameter>()
            .Property(e => e.Name)
            .IsUnicode(false);

        modelBuilder.Entity<PreprocessParameter>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<PreprocessParameter>()
            .Property(e => e.DefaultValue)
            .IsUnicode(false);

        modelBuilder.Entity<PreprocessParameter>()
            .Property(e => e.MinValue)
            .IsUnicode(false);

        modelBuilder.Entity<PreprocessParameter>()
            .Property(e => e.MaxValue)
            .IsUnicode(false);

        // NoAction means deleting a PreprocessParameter that still has stored values is refused by
        // the database instead of cascading. All values must be removed first.
        modelBuilder.Entity<PreprocessParameter>()
            .HasMany(e => e.PreprocessParamValues)
            .WithOne(e => e.PreprocessParameter)
            .IsRequired()
            .HasForeignKey(e => e.PreprocessParameterId)
            .OnDelete(DeleteBehavior.NoAction);

        // Configures the Vprocess entity
        modelBuilder.Entity<Vprocess>()
            .Property(e => e.Name)
            .IsUnicode(false);

        modelBuilder.Entity<Vprocess>()
            .HasKey(e => e.Id);

        // Deletes chain downward. For example, deleting a Vmodel removes its Vprocesses, each
        // Vprocess removes its Vsteps, and each Vstep removes its ProcessParamValues and
        // SearchZones, whose Coordinates cascade in turn.
        modelBuilder.Entity<Vprocess>()
            .HasMany(e => e.Vsteps)
            .WithOne(e => e.Process)
            .IsRequired()
            .HasForeignKey(e => e.ProcessId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<Vprocess>()
            .HasMany(e => e.Preprocesses)
            .WithOne(e => e.Process)
            .IsRequired()
            .HasForeignKey(e => e.ProcessId)
            .OnDelete(DeleteBehavior.Cascade);
        
        // Configures the ProcessParamValue entity
        modelBuilder.Entity<ProcessParamValue>()
            .Property(e => e.Value)
            .IsUnicode(false);

        // This is keyed like the preprocess values, with one row per step and parameter pair. The
        // key uses VstepId, not VstepResultId, so a value is identified by the step that owns it.
        modelBuilder.Entity<ProcessParamValue>()
            .HasKey(e => new { e.VstepId, e.ProcessParameterId });

        // Configures the ProcessParameter entity
        modelBuilder.Entity<ProcessParameter>()
            .Property(e => e.Name)
            .IsUnicode(false);

        modelBuilder.Entity<ProcessParameter>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<ProcessParameter>()
            .Property(e => e.DefaultValue)
            .IsUnicode(false);

        modelBuilder.Entity<ProcessParameter>()
            .Property(e => e.MinValue)
            .IsUnicode(false);

        modelBuilder.Entity<ProcessParameter>()
            .Property(e => e.MaxValue)
            .IsUnicode(false);

        modelBuilder.Entity<ProcessParameter>()
            .HasMany(e => e.ProcessParamValues)
            .WithOne(e => e.ProcessParameter)
            .IsRequired()
            .HasForeignKey(e => e.ProcessParameterId)
            .OnDelete(DeleteBehavior.NoAction);

        // Configures the ProcessMethod entity
        modelBuilder.Entity<ProcessMethod>()
            .HasKey(e => e.Id);

        // Type is persisted through a conversion to int, so the column holds an integer.
        // Renumbering the CLR values changes the meaning of rows already stored.
        modelBuilder.Entity<ProcessMethod>()
            .Property(c => c.Type)
            .HasConversion<int>();

        // ProcessMethod is reference data. Deleting a method that processes or parameters still
        // use is blocked by NoAction rather than cascading through them.
        modelBuilder.Entity<ProcessMethod>()
            .HasMany(e => e.Processes)
            .WithOne(e => e.ProcessMethod)
            .IsRequired()
            .HasForeignKey(e => e.ProcessMethodId)
            .OnDelete(DeleteBehavior.NoAction);

        modelBuilder.Entity<ProcessMethod>()
            .HasMany(e => e.ProcessParameters)
            .WithOne(e => e.ProcessMethod)
            .IsRequired()
            .HasForeignKey(e => e.ProcessMethodId)
            .OnDelete(DeleteBehavior.NoAction);

        // Configures the PreprocessMethod entity
        modelBuilder.Entity<PreprocessMethod>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<PreprocessMethod>()
            .Property(c => c.Type)
            .HasConversion<int>();

        modelBuilder.Entity<PreprocessMethod>()
            .HasMany(e => e.Preprocesses)
            .WithOne(e => e.PreprocessMethod)
            .IsRequired()
            .HasForeignKey(e => e.PreprocessMethodId)
            .OnDelete(DeleteBehavior.NoAction);

        // The foreign key is the property spelled PreprocessMethodid. Renaming it on the entity
        // requires changing this line and the mapped column as well.
        modelBuilder.Entity<PreprocessMethod>()
            .HasMany(e => e.PreprocessParameters)
            .WithOne(e => e.PreprocessMethod)
            .IsRequired()
            .HasForeignKey(e => e.PreprocessMethodid)
            .OnDelete(DeleteBehavior.NoAction);

        // Configures the SearchZone entity
        modelBuilder.Entity<SearchZone>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<SearchZone>()
            .HasMany(e => e.Coordinates)
            .WithOne(e => e.SearchZone)
            .IsRequired()
            .HasForeignKey(e => e.SearchZoneId)
            .OnDelete(DeleteBehavior.Cascade);

        // Configures the Vmodel entity
        modelBuilder.Entity<Vmodel>()
            .Property(e => e.Name)
            .IsUnicode(false);

        modelBuilder.Entity<Vmodel>()
            .HasKey(e => e.Id);

        modelBuilder.Entity<Vmodel>()
            .HasMany(e => e.Processes)
            .WithOne(e => e.Vmodel)
            .IsRequired()
            .HasForeignKey(e => e.VmodelId)
            .OnDelete(DeleteBehavior.Cascade);
        
        // Vmodels form a tree through VmodelParentId. Deleting a parent sets its children's
        // VmodelParentId to null, making them top-level, and does not delete them.
        modelBuilder.Entity<Vmodel>()
            .HasMany(e => e.VmodelChildren)
            .WithOne(e => e.VmodelParent)
            .IsRequired(false)
            .HasForeignKey(e => e.VmodelParentId)
            .OnDelete(DeleteBehavior.SetNull);

        // Configures the Vstep entity
        modelBuilder.Entity<Vstep>()
            .HasMany(e => e.ProcessParamValues)
            .WithOne(e => e.Vstep)
            .IsRequired()
            .HasForeignKey(e => e.VstepId)
            .OnDelete(DeleteBehavior.Cascade);
        
        // A ProcessParamValue can also point at a second step through VstepResultId. Deleting that
        // step only nulls the link, while deleting the owning step through VstepId deletes the
        // value.
        modelBuilder.Entity<Vstep>()
            .HasMany(e => e.ResultProcessParamValues)
            .WithOne(e => e.VstepResult)
            .IsRequired(false)
            .HasForeignKey(e => e.VstepResultId)
            .OnDelete(DeleteBehavior.SetNull);

        modelBuilder.Entity<Vstep>()
            .HasMany(e => e.SearchZones)
            .WithOne(e => e.VStep)
            .IsRequired()
            .HasForeignKey(e => e.VstepId)
            .OnDelete(DeleteBehavior.Cascade);

        modelBuilder.Entity<Vstep>()
            .HasKey(e => e.Id);
        
        modelBuilder.Entity<Vstep>()
            .Property(e => e.Name)
            .IsUnicode(false);
        
        // Configures the ProcessGroup entity
        modelBuilder.Entity<ProcessGroup>().ToTable("process_group");

        modelBuilder.Entity<ProcessGroup>()
            .HasKey(e => e.Id);

        // Name is required, non-Unicode and limited to 128 characters. Longer values are rejected
        // by the database, and EF does not truncate them.
        modelBuilder.Entity<ProcessGroup>()
            .Property(e => e.Name)
            .IsRequired()
            .HasMaxLength(128)
            .IsUnicode(false);

        modelBuilder.Entity<ProcessGroup>()
            .Property(e => e.VmodelId)
            .HasColumnName("Vmodel_id");

        // A group belongs to one Vmodel and is deleted with it. This is in addition to the
        // processes that the same Vmodel delete removes.
        modelBuilder.Entity<ProcessGroup>()
            .HasOne(e => e.Vmodel)
            .WithMany(e => e.ProcessGroups)
            .HasForeignKey(e => e.VmodelId)
            .OnDelete(DeleteBehavior.Cascade);

        // The alternate key on (VmodelId, Id) gives the group a second unique key. The composite
        // foreign key below can point at it, which the single-column primary key cannot offer.
        modelBuilder.Entity<ProcessGroup>()
            .HasAlternateKey(e => new { e.VmodelId, e.Id });

        modelBuilder.Entity<Vprocess>()
            .Property(e => e.GroupId)
            .HasColumnName("group_id");

        // The foreign key pairs the process's own VmodelId with GroupId, so a process can only
        // join a group of the same model. For example, a process with VmodelId 3 and GroupId 7
        // needs a group row with VmodelId 3 and Id 7, and group 7 under model 4 does not satisfy
        // it. Restrict refuses to delete a group while processes still reference it.
        modelBuilder.Entity<Vprocess>()
            .HasOne(e => e.Group)
            .WithMany(e => e.Processes)
            .HasForeignKey(e => new { e.VmodelId, e.GroupId })
            .HasPrincipalKey(e => new { e.VmodelId, e.Id })
            .OnDelete(DeleteBehavior.Restrict);
    }

    /// <summary>
    /// This explicit interface implementation forwards to the base LoadCollection. A caller holding
    /// the context as IDbContextBase loads a collection navigation for one entity through the base
    /// logic.
    /// </summary>
    void IDbContextBase.LoadCollection<TEntity, TProperty>(TEntity entity, System.Linq.Expressions.Expression<Func<TEntity, IEnumerable<TProperty>>> propertyExpression)
    {
        base.LoadCollection(entity, propertyExpression);
    }
}
