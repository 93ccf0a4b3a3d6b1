using GALMEZA.Vision.DB.Services;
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
