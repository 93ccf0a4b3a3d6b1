/*
 * Tests VDatabaseService's recipe operations against a shared database: creating, loading,
 * listing, duplicating and deleting models, creating and deleting processes, copying preprocessing
 * between processes, and grouping processes. Each test builds its own recipe through
 * Recipes.Create, with names made unique by DatabaseFixture.Unique. Most tests use several
 * short-lived service instances in sequence. One writes and saves, and a fresh one reads back, so
 * the assertions check stored rows rather than the tracked in-memory graph. Furnish adds a search
 * zone, a changed parameter value and a camera to a recipe's process, which gives the load and
 * duplicate tests nested data to check.
 */
using GALMEZA.Vision.DB.Services;
using Microsoft.EntityFrameworkCore;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// Recipes (models), their processes and process groups through VDatabaseService.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class RecipeServiceTests
{
    /// <summary>
    /// Serilog sink that keeps the rendered message of each Error-level event and ignores every
    /// other level. The process-creation test installs it as the global logger to count the errors
    /// logged for an unknown camera id.
    /// </summary>
    private sealed class ErrorRecorder : ILogEventSink
    {
        public List<string> Errors { get; } = [];

        public void Emit(LogEvent logEvent)
        {
            if (logEvent.Level == LogEventLevel.Error) Errors.Add(logEvent.RenderMessage());
        }
    }

    /// <summary>
    /// Adds a camera, a search zone with coordinates and values that differ from the defaults to a saved recipe.
    /// </summary>
    private static void Furnish(int processId)
    {
        using var db = new VDatabaseService();
        // The include chain down to ProcessParameter is needed because the next steps filter steps
        // by IsFiducial and values by parameter name. A plain service doesn't load navigations on
        // access.
        var process = db.Processes.Include(p => p.Vsteps).ThenInclude(s => s.ProcessParamValues).ThenInclude(v => v.ProcessParameter).Single(p => p.Id == processId);
        // Single expects exactly one non-fiducial step, matching the two default steps (Fiducials
        // and MainStep) that the load test checks.
        var main = process.Vsteps.Single(s => !s.IsFiducial);
        // RectangleRoi(5, 6, 10, 20) is stored as the corners (5, 6) and (15, 26), which the
        // duplicate test reads back.
        db.CreateSearchZone(new RectangleRoi(5, 6, 10, 20), main);
        // 77 is a value no fresh step has, so a reloaded or copied step can be told apart from a
        // newly created one.
        main.ProcessParamValues.Single(v => v.ProcessParameter.Name == "A").Value = "77";
        var camera = new Camera { Width = 640 };
        // The same Camera object fills all three camera arguments. Its Width of 640 is what the
        // load test reads back through process.Cameras.
        process.AddCamera(db.CreateCamera(DatabaseFixture.Unique("cam"), "conn", 0, camera, camera, camera));
        db.SaveChanges();
    }

    [Fact]
    public void Models_AreCreatedWithUniqueNames_LoadedSimpleAndWhole_Listed_AndDeleted()
    {
        var name = DatabaseFixture.Unique("model");
        var recipe = Recipes.Create(name);
        Furnish(recipe.ProcessId);
        int clashId;
        using (var db = new VDatabaseService())
        {
            // Reusing an existing model name doesn't fail. The service appends a suffix, so the
            // second model is named name_1.
            var clash = db.CreateVModel(name, "second");
            db.SaveChanges();
            clashId = clash.Id;
            Assert.Equal(name + "_1", clash.Name);
        }

        using (var db = new VDatabaseService())
        {
            // With false, only the model row is loaded, and its Processes collection stays empty.
            var simple = db.LoadVModel(recipe.ModelId, false);
            Assert.Equal((name, "recipe"), (simple.Name, simple.Description));
            Assert.Empty(simple.Processes);
            Assert.Contains(db.GetExistingModels(), m => m.Id == clashId);
        }

        using (var db = new VDatabaseService())
        {
            // The default overload loads the whole tree: process, both steps, parameter values
            // with their parameters, search zones with coordinates, and cameras.
            var model = db.LoadVModel(recipe.ModelId);
            var process = model.Processes.Single();
            var main = process.Vsteps.Single(s => !s.IsFiducial);
            Assert.Equal(2, process.Vsteps.Count);
            Assert.Equal("77", main.ProcessParamValues.Single(v => v.ProcessParameter.Name == "A").Value);
            Assert.Equal(2, main.SearchZones.Single().Coordinates.Count);
            Assert.Equal(640, process.Cameras.Single().Width);
            // The pattern yields 0 when ParentNode isn't a Vmodel, so the assertion also fails if
            // the parent link is missing or of another type.
            Assert.Equal(model.Id, process.ParentNode is Vmodel parent ? parent.Id : 0);

            // DeleteModel is exercised once by id and once with the entity returned by Find.
            db.DeleteModel(recipe.ModelId);
            db.DeleteModel(db.Vmodels.Find(clashId));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Vmodels.Find(recipe.ModelId));
            Assert.Null(db.Vmodels.Find(clashId));
            // Deleting a model also removes the steps of its process.
            Assert.False(db.Vsteps.Any(s => s.ProcessId == recipe.ProcessId));
            // Once the row is gone, loading the id throws InvalidOperationException and deleting
            // it by id throws ArgumentNullException.
            Assert.Throws<InvalidOperationException>(() => db.LoadVModel(recipe.ModelId));
            Assert.Throws<ArgumentNullException>(() => db.DeleteModel(recipe.ModelId));
        }
    }

    [Fact]
    public void DuplicateModel_CopiesProcessesPreprocessesStepsValuesZonesAndCoordinates()
    {
        // One GrayScale preprocess is added so that copying of preprocess parameter values can be
        // checked.
        var recipe = Recipes.Create(preprocesses: [PreprocessType.GrayScale]);
        Furnish(recipe.ProcessId);
        var copyName = DatabaseFixture.Unique("copy");
        int copyId, freshCopyId;
        using (var db = new VDatabaseService())
        {
            var original = db.LoadVModel(recipe.ModelId);
            // The preprocess parameter is set to 42 and saved, so the copy must carry 42.
            original.Processes.Single().Preprocesses.Single().PreprocessParamValues.Single().Value = "42";
            db.SaveChanges();
            var copy = db.DuplicateModel(recipe.ModelId, copyName);
            // Within the same context, the copied process points back to the original process
            // object through ImageReference.
            Assert.Same(original.Processes.Single(), copy.Processes.Single().ImageReference);
            db.SaveChanges();
            copyId = copy.Id;
        }

        using (var db = new VDatabaseService())
        {
            // A duplicate made in a fresh context, where nothing of the original is tracked yet,
            // must still copy step values; freshCopyId is checked for 77 below.
            var freshCopy = db.DuplicateModel(recipe.ModelId, DatabaseFixture.Unique("copy"));
            db.SaveChanges();
            freshCopyId = freshCopy.Id;
        }

        using (var db = new VDatabaseService())
        {
            var copy = db.LoadVModel(copyId);
            var original = db.LoadVModel(recipe.ModelId);
            var process = copy.Processes.Single();
            var main = process.Vsteps.Single(s => !s.IsFiducial);
            Assert.Equal((copyName, "recipe"), (copy.Name, copy.Description));
            // The copy's process is a new row but keeps the name proc and the same process method.
            Assert.NotEqual(recipe.ProcessId, process.Id);
            Assert.Equal(("proc", recipe.MethodId), (process.Name, process.ProcessMethodId));
            Assert.Equal(new[] { "Fiducials", "MainStep" }, process.Vsteps.Select(s => s.Name).OrderBy(n => n));
            Assert.Equal("77", main.ProcessParamValues.Single(v => v.ProcessParameter.Name == "A").Value);
            Assert.Equal("42", process.Preprocesses.Single().PreprocessParamValues.Single().Value);
            // Cameras are shared rather than copied: the copy's only camera has the same id as the
            // original's.
            Assert.Equal(process.Cameras.Single().Id, original.Processes.Single().Cameras.Single().Id);
            var coordinates = main.SearchZones.Single().Coordinates.OrderBy(c => c.Position).Select(c => (c.X, c.Y));
            // (15, 26) is the far corner of Furnish's rectangle: 5 + 10 and 6 + 20.
            Assert.Equal(new[] { (5d, 6d), (15d, 26d) }, coordinates);
            Assert.Equal("77", db.LoadVModel(freshCopyId).Processes.Single().Vsteps.Single(s => !s.IsFiducial).ProcessParamValues.Single(v => v.ProcessParameter.Name == "A").Value);
            // A model id with no row throws ArgumentNullException. A blank name throws
            // ArgumentException.
            Assert.Throws<ArgumentNullException>(() => db.DuplicateModel(int.MaxValue, "name"));
            Assert.Throws<ArgumentException>(() => db.DuplicateModel(copy, " "));
        }
    }

    [Fact]
    public void CreateProcess_MakesDefaultStepsAndPreprocesses_AndSkipsUnknownCameras()
    {
        var recorder = new ErrorRecorder();
        var previous = Log.Logger;
        // The global logger is replaced by one that writes only to the recorder, and the finally
        // block restores the previous logger even if a call or assertion throws.
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(recorder).CreateLogger();
        int processId;
        try
        {
            using var db = new VDatabaseService();
            var grayScale = Recipes.PreprocessMethodOf(db, PreprocessType.GrayScale);
            var binarize = Recipes.PreprocessMethodOf(db, PreprocessType.Binarize);
            var method = db.CreateProcessMethod(GALMEZA.Vision.Models.ProcessType.GetBlobCount, Recipes.Parameters("A"));
            var camera = new Camera();
            var known = db.CreateCamera(DatabaseFixture.Unique("cam"), "conn", 0, camera, camera, camera);
            var model = db.CreateVModel(DatabaseFixture.Unique("model"), null);
            db.SaveChanges();

            // Position 3, the method id and two camera ids are passed, and int.MaxValue matches no
            // camera row. The preprocess list sets the order in which the preprocesses are
            // created.
            var process = db.CreateProcess("proc", model, new BaseProcessProperties(3, method.Id, null, [known.Id, int.MaxValue]), true,
                [PreprocessType.GrayScale, PreprocessType.Binarize]);
            // A second process named proc in the same model is given the name proc_1.
            Assert.Equal("proc_1", db.CreateProcess("proc", model, new BaseProcessProperties(0, method.Id), false).Name);
            db.SaveChanges();
            processId = process.Id;
        }
        finally
        {
            Log.Logger = previous;
        }

        // The unknown camera id doesn't fail CreateProcess; exactly one logged error names it, and
        // the process keeps only the known camera.
        Assert.Single(recorder.Errors, e => e.Contains(int.MaxValue.ToString()));
        using (var db = new VDatabaseService())
        {
            var process = db.Processes.Include(p => p.Vsteps).Include(p => p.Cameras).Include(p => p.Preprocesses).ThenInclude(p => p.PreprocessMethod)
                .Single(p => p.Id == processId);
            Assert.Equal(3, process.Position);
            Assert.True(process.CaptureEnabled);
            Assert.Single(process.Cameras);
            // Each new process gets the fiducial step Fiducials at position 0 and the main step
            // MainStep at position 1.
            Assert.Equal(new[] { ("Fiducials", 0, true), ("MainStep", 1, false) }, process.Vsteps.OrderBy(s => s.Position).Select(s => (s.Name, s.Position, s.IsFiducial)));
            Assert.Equal(new[] { PreprocessType.GrayScale, PreprocessType.Binarize }, process.Preprocesses.OrderBy(p => p.Position).Select(p => p.PreprocessMethod.Type));
            Assert.Throws<ArgumentException>(() => db.CreateProcess(" ", process.Vmodel, new BaseProcessProperties()));
            // CreatePreprocess refuses PreprocessType.MethodCount with InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => db.CreatePreprocess(process, 0, PreprocessType.MethodCount, false));
        }
    }

    [Fact]
    public void Processes_AreDeleted_AndTheirPreprocessingCopied()
    {
        var first = Recipes.Create(preprocesses: [PreprocessType.ExtractPlane]);
        var second = Recipes.Create();
        Color color;
        using (var db = new VDatabaseService())
        {
            var source = db.LoadVModel(first.ModelId).Processes.Single();
            color = db.CreateColor(DatabaseFixture.Unique("color"), 1, 2, 3);
            // The value, the color chosen through SelectedEnumValue and the disabled flag are all
            // changed on the source, so each of them must arrive at the target.
            source.Preprocesses.Single().PreprocessParamValues.Single().Value = "3";
            source.Preprocesses.Single().PreprocessParamValues.Single().SelectedEnumValue = new GALMEZA.MVVM.ObjectWrapperModel { Context = color };
            source.Preprocesses.Single().IsEnabled = false;
            var target = db.LoadVModel(second.ModelId).Processes.Single();
            // The target comes first and the source second.
            db.CopyProcessPreprocessing(target, source);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var copied = db.Preprocesses.Include(p => p.PreprocessParamValues).Single(p => p.ProcessId == second.ProcessId);
            // The color chosen through the wrapper object is stored as the value's DataId.
            Assert.Equal(("3", color.Id, false), (copied.PreprocessParamValues.Single().Value, copied.PreprocessParamValues.Single().DataId, copied.IsEnabled));

            var model = db.LoadVModel(first.ModelId);
            // DeleteProcess also removes the process from the tracked model's Processes collection
            // before anything is saved.
            db.DeleteProcess(first.ProcessId);
            Assert.Empty(model.Processes);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Processes.Find(first.ProcessId));
            Assert.False(db.Preprocesses.Any(p => p.ProcessId == first.ProcessId));
            // Deleting a process leaves its model in place.
            Assert.NotNull(db.Vmodels.Find(first.ModelId));
            Assert.Throws<ArgumentNullException>(() => db.DeleteProcess(first.ProcessId));
        }
    }

    [Fact]
    public void ProcessGroups_TakeAndReleaseProcesses_AndAreRemovedOnlyWhenEmpty()
    {
        var recipe = Recipes.Create();
        int groupId;
        using (var db = new VDatabaseService())
        {
            var model = db.LoadVModel(recipe.ModelId);
            // The name is given with spaces around it; the stored name is expected trimmed to
            // Station 1.
            var group = db.CreateProcessGroup("  Station 1 ", model, 0);
            // Position 2 becomes the process's Position in the group.
            db.AddProcessToGroup(model.Processes.Single(), group, 2);
            // A group that holds a process can't be removed, even before saving.
            Assert.Throws<InvalidOperationException>(() => db.RemoveProcessGroup(group));
            db.SaveChanges();
            groupId = group.Id;
        }

        using (var db = new VDatabaseService())
        {
            var group = db.ProcessGroups.Find(groupId);
            Assert.Equal(("Station 1", recipe.ModelId), (group.Name, group.VmodelId));
            Assert.Throws<InvalidOperationException>(() => db.RemoveProcessGroup(group));
            var process = db.Processes.Include(p => p.Group).Single(p => p.Id == recipe.ProcessId);
            Assert.Equal((groupId, 2), (process.GroupId.Value, process.Position));

            // Removing the process from the group clears GroupId and sets the process's Position
            // to 1.
            db.RemoveProcessFromGroup(process, 1);
            // Removal is still refused before SaveChanges. It succeeds only after the release has
            // been saved.
            Assert.Throws<InvalidOperationException>(() => db.RemoveProcessGroup(group));
            db.SaveChanges();
            db.RemoveProcessGroup(group);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.ProcessGroups.Find(groupId));
            var process = db.Processes.Find(recipe.ProcessId);
            Assert.Equal((null, 1), (process.GroupId, process.Position));
        }
    }

    [Fact]
    public void ProcessGroups_RefuseBadNamesPositionsAndProcessesOfAnotherModel()
    {
        var recipe = Recipes.Create();
        // Nothing in this test is saved; the other model and the groups exist only in this
        // context.
        using var db = new VDatabaseService();
        var model = db.LoadVModel(recipe.ModelId);
        var otherModel = db.CreateVModel(DatabaseFixture.Unique("other"), null);
        var otherGroup = db.CreateProcessGroup("other", otherModel, 0);

        // A process can't join a group that belongs to another model.
        Assert.Throws<InvalidOperationException>(() => db.AddProcessToGroup(model.Processes.Single(), otherGroup, 0));
        Assert.Throws<ArgumentNullException>(() => db.CreateProcessGroup("g", null, 0));
        Assert.Throws<ArgumentException>(() => db.CreateProcessGroup(" ", model, 0));
        // A 129-character name is refused.
        Assert.Throws<ArgumentException>(() => db.CreateProcessGroup(new string('g', 129), model, 0));
        // Negative positions throw ArgumentOutOfRangeException in all three group calls.
        Assert.Throws<ArgumentOutOfRangeException>(() => db.CreateProcessGroup("g", model, -1));
        Assert.Throws<ArgumentOutOfRangeException>(() => db.AddProcessToGroup(model.Processes.Single(), db.CreateProcessGroup("g", model, 0), -1));
        Assert.Throws<ArgumentOutOfRangeException>(() => db.RemoveProcessFromGroup(model.Processes.Single(), -1));
        Assert.Throws<ArgumentNullException>(() => db.RemoveProcessGroup(null));
    }
}
