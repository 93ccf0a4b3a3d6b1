/*
 * Exercises the database layer against a live server: one test drops the database and rebuilds it
 * through the migration chain, and the others check the entity model against the migrations
 * snapshot, negative temporary ids and their replacement on save, name validation and
 * connection-string lookup. The class sits in one xUnit collection, so its tests run one after
 * another and not beside the other classes in that collection, which matters because dropping the
 * database removes their rows too. Most tests open their own service or context and reread through
 * a fresh instance, so the assertions see stored rows rather than tracked objects.
 */
using GALMEZA.Vision.DB.Services;
using GALMEZA.Vision.Models;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// The database base class: the migration chain, the model against the snapshot, temporary ids and name checks.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class DatabaseTests
{
    [Fact]
    public void ApplyPendingMigrations_BuildsTheWholeSchemaOnAnEmptyServer()
    {
        using (var context = new VisionDbContext())
        {
            // EnsureDeleted drops the whole database, so every migration in the chain becomes
            // pending for the count below.
            context.Database.EnsureDeleted();
        }

        // 31 is the full length of the migration chain, so adding a migration means raising this
        // number.
        Assert.Equal(31, VDatabaseService.GetPendingMigrationsCount());
        VDatabaseService.ApplyPendingMigrations();
        Assert.Equal(0, VDatabaseService.GetPendingMigrationsCount());
        using (var context = new VisionDbContext())
        {
            // Migrate with a target name rolls the schema back to that migration by running the
            // Down steps of the ones after it. The count below fixes that exactly two come after
            // it, so the Down and then the Up of the newest two migrations are both exercised.
            context.Database.Migrate("20221021151241_ChangedDeleteBehaviorsInCameraProcessRelations");
        }

        Assert.Equal(2, VDatabaseService.GetPendingMigrationsCount());
        VDatabaseService.ApplyPendingMigrations();
        Assert.Equal(0, VDatabaseService.GetPendingMigrationsCount());

        using var db = new VDatabaseService();
        // Every DbSet property of VisionDbContext is found by reflection and counted on the
        // service, one query per set, so a missing table or column throws here. The cast to
        // IQueryable<object> works because IQueryable<T> is covariant for reference-type entities.
        var counts = typeof(VisionDbContext).GetProperties()
            .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
            .ToDictionary(p => p.Name, p => Queryable.Count((IQueryable<object>)p.GetValue(db)));
        // 20 is the number of DbSet properties, so adding or removing one means changing it.
        Assert.Equal(20, counts.Count);
        // Seeded rows are checked as well: exactly one fiducial method, and the process parameters
        // named exactly Percentage and Type.
        Assert.Equal(1, db.ProcessMethods.Count(m => m.Type == ProcessType.FiducialAngledTemplateMatch));
        Assert.Equal(new[] { "Percentage", "Type" }, db.ProcessParameters.Select(p => p.Name).OrderBy(n => n));

        // The first migration switches its session's autocommit off: no pooled connection may carry that on.
        var services = Enumerable.Range(0, 4).Select(_ => new VDatabaseService()).ToList();
        // All four services are created before any is disposed, and each opens its connection
        // explicitly, so the colour saves run on four distinct pooled connections, any of which
        // could be one the migrations used.
        var names = services.Select(service =>
        {
            service.Database.OpenConnection();
            var name = service.CreateColor(DatabaseFixture.Unique("color"), 1, 2, 3).Name;
            service.SaveChanges();
            return name;
        }).ToList();
        // Disposing returns the connections; the fresh reader then counts the four names through a
        // connection of its own, so it sees only rows that were committed.
        services.ForEach(service => service.Dispose());
        using var reread = new VDatabaseService();
        Assert.Equal(4, reread.Colors.Count(c => names.Contains(c.Name)));
    }

    [Fact]
    public void EntityModel_HasNoDifferencesFromTheSnapshot()
    {
        using var context = new VisionDbContext();

        // HasPendingModelChanges compares the current model with the migrations snapshot, so this
        // fails when an entity or its configuration changed without a matching migration.
        Assert.False(context.Database.HasPendingModelChanges());
    }

    [Fact]
    public void SaveChanges_ReplacesTemporaryIdsAndTheForeignKeysThatNameThem()
    {
        using var db = new VDatabaseService();
        var fiducialMethod = db.ProcessMethods.Single(m => m.Type == ProcessType.FiducialAngledTemplateMatch);
        var model = db.CreateVModel(DatabaseFixture.Unique("temp"), null);
        // The process is created with the fiducial method's id; the assertions below expect it to
        // come with two steps, and the fiducial step to get one value for each parameter of that
        // method.
        var process = db.CreateProcess("proc", model, new BaseProcessProperties(0, fiducialMethod.Id));
        var zone = db.CreateSearchZone(new[] { new Coordinate { X = 1, Y = 2 } }, ShapeType.Point, process.Vsteps.First());
        // Before saving, new entities carry negative temporary ids, and foreign keys already point
        // at them, e.g. process.VmodelId equals the model's negative id.
        Assert.True(model.Id < 0 && process.Id < 0 && zone.Id < 0 && process.VmodelId == model.Id);

        // SaveChanges must swap each temporary id for the stored one and rewrite every foreign key
        // that held it, across the model, process, steps, zone and coordinate.
        db.SaveChanges();

        Assert.True(model.Id > 0 && process.Id > 0 && zone.Id > 0 && zone.Coordinates.Single().Id > 0);
        Assert.Equal(model.Id, process.VmodelId);
        Assert.All(process.Vsteps, s => Assert.Equal(process.Id, s.ProcessId));
        Assert.Equal(zone.Id, zone.Coordinates.Single().SearchZoneId);
        using var reread = new VDatabaseService();
        // A fresh service rereads from the server, proving the two steps and the fiducial values
        // were stored and not only tracked.
        Assert.Equal(2, reread.Vsteps.Count(s => s.ProcessId == process.Id));
        Assert.Equal(reread.ProcessParameters.Count(p => p.ProcessMethodId == fiducialMethod.Id), reread.ProcessParamValues.Count(v => v.Vstep.ProcessId == process.Id && v.Vstep.IsFiducial));
        // No stored row in these tables may keep a negative id, not just the rows created here.
        Assert.False(reread.Vmodels.Any(m => m.Id < 0) || reread.Processes.Any(p => p.Id < 0) || reread.Vsteps.Any(s => s.Id < 0));
    }

    [Fact]
    public void TemporaryIds_AreNegativeAndUniquePerType_AndOnlyForRegisteredTypes()
    {
        using var db = new VDatabaseService();

        var first = db.GetIndexValue<Vstep>();
        var second = db.GetIndexValue<Vstep>();

        // Each call hands out a new id that is negative and lower than the one before for that
        // type.
        Assert.True(first < 0 && second < first);
        // The first Coordinate id on this instance is -1 even though the Vstep counter has moved,
        // so counters are kept per type.
        Assert.Equal(-1, db.GetIndexValue<Coordinate>());
        // ProcessParamValue is not registered for temporary ids, so asking for one throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => db.GetIndexValue<ProcessParamValue>());
    }

    [Fact]
    public void ValidateNameStringContent_RefusesNamesTheTypeCannotStore()
    {
        using var db = new VDatabaseService();

        // 64 characters is the longest Vstep name accepted and 65 is refused; null and
        // whitespace-only names are refused as well.
        db.ValidateNameStringContent<Vstep>(new string('a', 64));
        Assert.Throws<ArgumentException>(() => db.ValidateNameStringContent<Vstep>(null));
        Assert.Throws<ArgumentException>(() => db.ValidateNameStringContent<Vstep>("  "));
        Assert.Throws<ArgumentException>(() => db.ValidateNameStringContent<Vstep>(new string('a', 65)));
        // CreateVModel runs the same check on its name, so an empty name throws ArgumentException.
        Assert.Throws<ArgumentException>(() => db.CreateVModel("", "no name"));
    }

    [Fact]
    public void GetConnectionString_ReadsTheShippedSetting_AndRefusesAnUnknownOne()
    {
        // GetConnectionString reads the setting named by VisionDbContext.ConnSettingNameStr and
        // the test pins the database name in it; a setting name it does not know throws
        // InvalidOperationException.
        Assert.Contains("database=blind-dog", GALMEZA.Databases.Models.CustomDbContextBase.GetConnectionString(VisionDbContext.ConnSettingNameStr));
        Assert.Throws<InvalidOperationException>(() => GALMEZA.Databases.Models.CustomDbContextBase.GetConnectionString("Unknown"));
    }
}
