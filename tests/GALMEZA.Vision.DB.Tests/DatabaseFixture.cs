using GALMEZA.Vision.DB.Services;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// The tests that use the one `blind-dog` database run one at a time, on a migrated database.
/// Each makes its own rows under unique names, so none depends on another or on their order.
/// </summary>
[CollectionDefinition(Name)]
public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
    public const string Name = "blind-dog database";
}

public class DatabaseFixture
{
    public DatabaseFixture()
    {
        VDatabaseService.ApplyPendingMigrations();
    }

    public static string Unique(string prefix) => $"{prefix}_{Guid.NewGuid():N}"[..(prefix.Length + 9)];
}

/// <summary>
/// What the service tests build their recipes from.
/// </summary>
public static class Recipes
{
    public static List<GALMEZA.CommonModels.Parameter.ParameterBase> Parameters(params string[] names) =>
        names.Select((name, i) => new GALMEZA.CommonModels.Parameter.ParameterBase
        {
            Name = name,
            DefaultValue = $"{10 + i}",
            MinValue = "0",
            MaxValue = "100",
            Position = i,
            DataType = DataType.Percentage,
            Parity = GALMEZA.CommonModels.ParityType.Any,
            IsUserChangeable = true,
        }).ToList();

    /// <summary>
    /// A saved model with one process (default steps) of the given process method, else a new one with parameters A and B.
    /// </summary>
    public static (int ModelId, int ProcessId, int MethodId) Create(string modelName = null, IEnumerable<PreprocessType> preprocesses = null, int? methodId = null)
    {
        using var db = new Services.VDatabaseService();
        if (preprocesses != null)
        {
            foreach (var type in preprocesses)
            {
                PreprocessMethodOf(db, type);
            }
        }

        var method = methodId.HasValue ? db.ProcessMethods.Find(methodId.Value) : db.CreateProcessMethod(GALMEZA.Vision.Models.ProcessType.GetBlobCount, Parameters("A", "B"));
        var model = db.CreateVModel(modelName ?? DatabaseFixture.Unique("model"), "recipe");
        var process = db.CreateProcess("proc", model, new BaseProcessProperties(0, method.Id), true, preprocesses);
        db.SaveChanges();
        return (model.Id, process.Id, method.Id);
    }

    /// <summary>
    /// The preprocess method of the type (created with a parameter "Level" if there is none yet), with its parameters.
    /// </summary>
    public static PreprocessMethod PreprocessMethodOf(Services.VDatabaseService db, PreprocessType type)
    {
        var method = db.PreprocessMethods.Include(m => m.PreprocessParameters).FirstOrDefault(m => m.Type == type);
        if (method == null)
        {
            method = db.CreatePreprocessMethod(type, Parameters("Level"));
            db.SaveChanges();
        }

        return method;
    }
}
