// Applies the migrations, saves a recipe with one process (default steps) and a search zone,
// then loads it again in a new service and prints it.
using GALMEZA.CommonModels;
using GALMEZA.CommonModels.Parameter;
using GALMEZA.Vision.DB;
using GALMEZA.Vision.DB.Services;
using GALMEZA.Vision.Models;

// Applies migrations before any context opens, so the tables exist; the next line prints how many
// are still pending afterwards.
VDatabaseService.ApplyPendingMigrations();
Console.WriteLine($"Pending migrations: {VDatabaseService.GetPendingMigrationsCount()}");

// Holds the recipe id across the two contexts; it is read after SaveChanges, so the second context
// looks up the id stored in the database.
int modelId;
using (var db = new VDatabaseService())
{
    // Gives the method one user-changeable Percentage parameter whose default, 80, lies within 0
    // to 100.
    var method = db.CreateProcessMethod(ProcessType.TemplateMatch,
    [
        new ParameterBase { Name = "Percentage", DefaultValue = "80", MinValue = "0", MaxValue = "100", DataType = DataType.Percentage, Parity = ParityType.Any, IsUserChangeable = true },
    ]);
    var model = db.CreateVModel("Example recipe", "A recipe saved by the example");
    // Position 0 passes the constructor's negative check, and a null camera id list becomes empty.
    var process = db.CreateProcess("Connector", model, new BaseProcessProperties(0, method.Id));
    // Single throws unless the new process holds exactly one step named MainStep.
    var mainStep = process.Vsteps.Single(s => s.Name == "MainStep");
    // Two corners ordered by Position describe a rectangle from (10, 20) to (110, 70).
    db.CreateSearchZone([new Coordinate { X = 10, Y = 20, Position = 0 }, new Coordinate { X = 110, Y = 70, Position = 1 }], ShapeType.Rectangle, mainStep);
    db.SaveChanges();
    modelId = model.Id;
}

// A new context, so the recipe is read back from the database, not from the first context's
// objects.
using (var db = new VDatabaseService())
{
    var model = db.LoadVModel(modelId);
    Console.WriteLine($"Recipe {model.Id} '{model.Name}': {model.Description}");
    // Processes, steps, zones and coordinates are each sorted by Position before printing.
    foreach (var process in model.Processes.OrderBy(p => p.Position))
    {
        Console.WriteLine($"  Process {process.Id} '{process.Name}' ({process.ProcessMethod.Type})");
        foreach (var step in process.Vsteps.OrderBy(s => s.Position))
        {
            var values = string.Join(", ", step.ProcessParamValues.Select(v => $"{v.ProcessParameter.Name}={v.Value}"));
            Console.WriteLine($"    Step {step.Id} '{step.Name}'{(step.IsFiducial ? " (fiducial)" : "")}: {values}");
            foreach (var zone in step.SearchZones.OrderBy(z => z.Position))
            {
                Console.WriteLine($"      Search zone {zone.Id} {zone.ShapeType} at position {zone.Position}");
                foreach (var coordinate in zone.Coordinates.OrderBy(c => c.Position))
                {
                    Console.WriteLine($"        {coordinate}");
                }
            }
        }
    }
}
