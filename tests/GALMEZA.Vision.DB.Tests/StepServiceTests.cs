/*
 * Tests VDatabaseService below the process level: preprocesses, steps, process parameter values,
 * search zones and coordinates. It also covers the lazy-loading database and the explicit
 * SaveChanges and DeleteItem calls. Each test makes its own recipe through Recipes.Create, changes
 * it in one service instance, and reads it back in fresh instances. A recurring rule is that
 * deleting a positioned item renumbers the ones left. Fiducial and non-fiducial preprocesses keep
 * separate position sequences.
 */
using GALMEZA.Databases.Models;
using GALMEZA.Vision.DB.Services;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// Preprocesses, steps, search zones and coordinates through VDatabaseService.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class StepServiceTests
{
    [Fact]
    public void Preprocesses_AreCreatedCopiedAndDeleted_WithPositionsRenumbered()
    {
        var recipe = Recipes.Create();
        int copyId;
        Color color;
        using (var db = new VDatabaseService())
        {
            var process = db.LoadVModel(recipe.ModelId).Processes.Single();
            color = db.CreateColor(DatabaseFixture.Unique("color"), 1, 2, 3);
            var level = Recipes.PreprocessMethodOf(db, PreprocessType.Morphological).PreprocessParameters.Single(p => p.Name == "Level");
            // The first preprocess is created through the process-id overload; the next two use
            // the process entity.
            var first = db.CreatePreprocess(recipe.ProcessId, 0, PreprocessType.Morphological, false);
            db.CreatePreprocess(process, 1, PreprocessType.Morphological, false);
            // The fiducial preprocess also takes position 0, because fiducial and non-fiducial
            // preprocesses are numbered separately.
            var fiducial = db.CreatePreprocess(process, 0, PreprocessType.Morphological, true);
            // The Level value is removed from both the collection and the DbSet, so
            // AddPreprocessParamValue can be shown to recreate it with the value 10.
            var value = first.PreprocessParamValues.Single(v => v.PreprocessParameterId == level.Id);
            first.PreprocessParamValues.Remove(value);
            db.PreprocessParamValues.Remove(value);
            Assert.Equal("10", db.AddPreprocessParamValue(first, level).Value);
            first.PreprocessParamValues.Single(v => v.PreprocessParameterId == level.Id).Value = "9";
            first.PreprocessParamValues.Single(v => v.PreprocessParameterId == level.Id).SelectedEnumValue = new GALMEZA.MVVM.ObjectWrapperModel { Context = color };
            first.IsEnabled = false;
            // The copy asks for position 2. After first is deleted it ends up at 1, and the second
            // preprocess moves from 1 to 0.
            var copy = db.CopyPreprocess(first, 2);
            Assert.Throws<ArgumentNullException>(() => db.AddPreprocessParamValue(null, level));
            Assert.Throws<ArgumentNullException>(() => db.AddPreprocessParamValue(first, null));
            Assert.Throws<ArgumentNullException>(() => db.CreatePreprocess(int.MaxValue, 0, PreprocessType.Morphological, false));
            db.SaveChanges();

            copyId = copy.Id;
            // Ids are assigned only when the changes are saved.
            Assert.True(copyId > 0 && fiducial.Id > 0);
            db.DeletePreprocess(first);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var preprocesses = db.Preprocesses.Include(p => p.PreprocessParamValues).ThenInclude(v => v.PreprocessParameter).Where(p => p.ProcessId == recipe.ProcessId).ToList();
            Assert.Equal(new[] { (false, 0), (false, 1), (true, 0) }, preprocesses.OrderBy(p => p.IsFiducial).ThenBy(p => p.Position).Select(p => (p.IsFiducial, p.Position)));
            var copy = preprocesses.Single(p => p.Id == copyId);
            var copiedValue = copy.PreprocessParamValues.Single(v => v.PreprocessParameter.Name == "Level");
            Assert.Equal((1, false, "9", color.Id), (copy.Position, copy.IsEnabled, copiedValue.Value, copiedValue.DataId));
            Assert.Throws<ArgumentNullException>(() => db.DeletePreprocess(null));
        }
    }

    [Fact]
    public void Steps_AreCreatedCopiedAndDeleted_WithTheirValuesZonesAndCoordinates()
    {
        var source = Recipes.Create();
        // The target uses the source's process method, so the copied parameter values match the
        // target's parameters.
        var target = Recipes.Create(methodId: source.MethodId);
        int extraId;
        using (var db = new VDatabaseService())
        {
            var process = db.LoadVModel(source.ModelId).Processes.Single();
            var main = process.Vsteps.Single(s => !s.IsFiducial);
            db.CreateSearchZone(new RectangleRoi(1, 2, 3, 4), main).IsEnabled = false;
            // 55 differs from the 10 and 11 that a new step gets, so copied values are
            // recognisable.
            main.ProcessParamValues.Single(v => v.ProcessParameter.Name == "B").Value = "55";
            var extra = db.CreateVStep("Extra", source.ProcessId, new VstepCreationOptions(2));
            Assert.Equal(new[] { "10", "11" }, extra.ProcessParamValues.Select(v => v.Value).OrderBy(v => v));
            db.CopyStepProcessParamValues(extra, main);
            db.CopySearchZones(extra, main, true);
            db.SaveChanges();
            extraId = extra.Id;
            db.CopyStepProcessParamValues(extra, main, true);
            db.SaveChanges();
            // Because Extra already exists in this process, these conditions yield Extra_1. That
            // step is never saved.
            Assert.Equal("Extra_1", db.CreateVStep("Extra", process, new VstepCreationOptions(3), new DbNameAddConditions(false, true)).Name);
        }

        using (var db = new VDatabaseService())
        {
            var from = db.LoadVModel(source.ModelId).Processes.Single();
            var to = db.LoadVModel(target.ModelId).Processes.Single();
            // The loop iterates over a copy, so it stays valid if DeleteVStep removes the step
            // from to.Vsteps.
            foreach (var step in to.Vsteps.ToList())
            {
                db.DeleteVStep(step);
            }

            // All three source steps are copied, Extra included, with values and zones, and each
            // copy records its source in CopyReference.
            db.CopyVstepsFromProcess(to, from, true, true);
            Assert.All(to.Vsteps, s => Assert.NotNull(s.CopyReference));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var steps = db.LoadVModel(target.ModelId).Processes.Single().Vsteps.ToDictionary(s => s.Name);
            Assert.Equal(new[] { "Extra", "Fiducials", "MainStep" }, steps.Keys.OrderBy(k => k));
            foreach (var name in new[] { "Extra", "MainStep" })
            {
                Assert.Equal("55", steps[name].ProcessParamValues.Single(v => v.ProcessParameter.Name == "B").Value);
                // (4, 6) is the far corner of RectangleRoi(1, 2, 3, 4), and the disabled zone is
                // copied disabled.
                Assert.Equal(new[] { (1d, 2d), (4d, 6d) }, steps[name].SearchZones.Single().Coordinates.OrderBy(c => c.Position).Select(c => (c.X, c.Y)));
                Assert.False(steps[name].SearchZones.Single().IsEnabled);
            }

            db.DeleteVStep(extraId);
            db.SaveChanges();
            // Deleting the same id again throws InvalidOperationException instead of doing
            // nothing.
            Assert.Throws<InvalidOperationException>(() => db.DeleteVStep(extraId));
            Assert.Throws<ArgumentNullException>(() => db.DeleteVStep(null));
            Assert.Throws<ArgumentNullException>(() => db.CreateVStep("step", int.MaxValue, new VstepCreationOptions()));
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Vsteps.Find(extraId));
            Assert.False(db.ProcessParamValues.Any(v => v.VstepId == extraId));
            Assert.False(db.SearchZones.Any(z => z.VstepId == extraId));
            // extraId belongs to the source process, so the target's three copied steps all
            // remain.
            Assert.Equal(3, db.Vsteps.Count(s => s.ProcessId == target.ProcessId));
        }
    }

    [Fact]
    public async Task LoadRunContent_LoadsPreprocessesValuesZonesAndTheFiducialStep()
    {
        var recipe = Recipes.Create(preprocesses: [PreprocessType.BCG]);
        using (var db = new VDatabaseService())
        {
            var process = db.LoadVModel(recipe.ModelId).Processes.Single();
            db.CreateSearchZone(new RectangleRoi(0, 0, 8, 8), process.GetFiducialStep());
            db.CreateSearchZone(new RectangleRoi(1, 1, 2, 2), process.Vsteps.Single(s => !s.IsFiducial));
            db.SaveChanges();
        }

        foreach (var loadAsync in new[] { false, true })
        {
            using var db = new VDatabaseService();
            // Only steps and their zones are included. LoadRunContent must bring in the
            // preprocesses, the values and the coordinates itself.
            var process = db.Processes.Include(p => p.Vsteps).ThenInclude(s => s.SearchZones).Single(p => p.Id == recipe.ProcessId);
            var main = process.Vsteps.Single(s => !s.IsFiducial);
            // The sync and async variants are run against the same stored data, each in a fresh
            // context.
            if (loadAsync) await db.LoadRunContentAsync(main); else db.LoadRunContent(main);

            Assert.Single(process.Preprocesses.Single().PreprocessParamValues);
            Assert.Equal(2, main.ProcessParamValues.Count);
            // The fiducial step's values and coordinates are loaded too, although only the main
            // step was passed.
            Assert.Equal(2, process.GetFiducialStep().ProcessParamValues.Count);
            Assert.Equal(2, main.SearchZones.Single().Coordinates.Count);
            Assert.Equal(2, process.GetFiducialStep().SearchZones.Single().Coordinates.Count);
        }

        using (var db = new VDatabaseService())
        {
            Assert.Throws<ArgumentNullException>(() => db.LoadRunContent(null));
            // A new step that was never stored throws InvalidOperationException in both variants.
            Assert.Throws<InvalidOperationException>(() => db.LoadRunContent(new Vstep("orphan", 0, 0)));
            await Assert.ThrowsAsync<InvalidOperationException>(() => db.LoadRunContentAsync(new Vstep("orphan", 0, 0)));
        }
    }

    [Fact]
    public void ProcessParamValues_AreDeletedOneByOneAndPerStep()
    {
        var recipe = Recipes.Create();
        using (var db = new VDatabaseService())
        {
            var steps = db.LoadVModel(recipe.ModelId).Processes.Single().Vsteps;
            var main = steps.Single(s => !s.IsFiducial);
            db.DeleteProcParamValue(main.ProcessParamValues.Single(v => v.ProcessParameter.Name == "A"));
            // A null value is accepted without throwing.
            db.DeleteProcParamValue((ProcessParamValue)null);
            db.DeleteProcParamValuesForStep(steps.Single(s => s.IsFiducial).Id);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            // Only B is left: A was deleted from the main step, and all of the fiducial step's
            // values went.
            Assert.Equal(new[] { "B" }, db.ProcessParamValues.Where(v => v.Vstep.ProcessId == recipe.ProcessId).Select(v => v.ProcessParameter.Name));
            var main = db.LoadVModel(recipe.ModelId).Processes.Single().Vsteps.Single(s => !s.IsFiducial);
            db.DeleteProcParamValuesForStep(main);
            // An id with no step doesn't throw.
            db.DeleteProcParamValuesForStep(int.MaxValue);
            db.SaveChanges();
            Assert.False(db.ProcessParamValues.Any(v => v.Vstep.ProcessId == recipe.ProcessId));
            Assert.Throws<ArgumentNullException>(() => db.DeleteProcParamValuesForStep(null));
        }
    }

    [Fact]
    public void SearchZones_AndCoordinates_AreCreatedCopiedAndDeleted_WithPositionsRenumbered()
    {
        var recipe = Recipes.Create();
        int stepId;
        using (var db = new VDatabaseService())
        {
            var main = db.LoadVModel(recipe.ModelId).Processes.Single().Vsteps.Single(s => !s.IsFiducial);
            stepId = main.Id;
            // The zones get positions 0 to 3 in creation order, whichever overload creates them.
            var first = db.CreateSearchZone(new RectangleRoi(0, 0, 1, 1), main.Id);
            var second = db.CreateSearchZone([new Coordinate { X = 7, Y = 8, R1 = 2, R2 = 3, ThetaStart = 0, ThetaEnd = 1.5 }], ShapeType.Annulus, main.Id);
            var third = db.CreateSearchZone([new Coordinate { X = 1, Y = 1 }], ShapeType.Point, main);
            var fourth = db.CreateSearchZone(new RectangleRoi(2, 2, 2, 2), main);
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { first, second, third, fourth }.Select(z => z.Position));

            // CreateCoordinates returns the two rectangle corners added to the point zone, next to
            // its original coordinate.
            var added = db.CreateCoordinates(new RectangleRoi(10, 10, 1, 1), third);
            db.CopyCoordinates(fourth, second, true);
            // Deleting the original (1, 1) leaves the point zone with (10, 10) and (11, 11).
            db.DeleteCoordinate(third.Coordinates.Single(c => c.X == 1));
            // The rectangle's own corners (2, 2) and (4, 4) have X below 7 and are removed. The
            // copied annulus centre at X 7 stays.
            db.DeleteCoordinates(fourth.Coordinates.Where(c => c.X < 7).ToList());
            db.SaveChanges();

            // Deleting first renumbers the remaining zones 0, 1 and 2. The null that Find returns
            // for a missing id is tolerated in the list.
            db.DeleteSearchZone(first);
            db.DeleteSearchZones(new[] { db.SearchZones.Find(int.MaxValue) });
            db.SaveChanges();
            Assert.Equal(2, added.Count());
        }

        using (var db = new VDatabaseService())
        {
            var zones = db.SearchZones.Include(z => z.Coordinates).Where(z => z.VstepId == stepId).OrderBy(z => z.Position).ToList();
            Assert.Equal(new[] { (0, ShapeType.Annulus), (1, ShapeType.Point), (2, ShapeType.Rectangle) }, zones.Select(z => (z.Position, z.ShapeType)));
            Assert.Equal(new[] { 10d, 11d }, zones[1].Coordinates.Select(c => c.X).OrderBy(x => x));
            var copied = zones[2].Coordinates.Single();
            Assert.Equal((7d, 2d, 3d, 1.5), (copied.X, copied.R1.Value, copied.R2.Value, copied.ThetaEnd.Value));

            var main = db.LoadVModel(recipe.ModelId).Processes.Single().Vsteps.Single(s => s.Id == stepId);
            // One zone is deleted by id and one by entity. The remaining point zone moves to
            // position 0 in the tracked step.
            db.DeleteSearchZones(new[] { zones[0].Id });
            db.DeleteSearchZones(new[] { zones[2] });
            db.SaveChanges();
            Assert.Equal(0, main.SearchZones.Single().Position);
        }

        using (var db = new VDatabaseService())
        {
            Assert.Equal(ShapeType.Point, db.SearchZones.Single(z => z.VstepId == stepId).ShapeType);
            db.DeleteSearchZones(db.LoadVModel(recipe.ModelId).Processes.Single().Vsteps.Single(s => s.Id == stepId).SearchZones);
            db.SaveChanges();
            Assert.False(db.SearchZones.Any(z => z.VstepId == stepId));
            Assert.Throws<ArgumentNullException>(() => db.CreateSearchZone([], ShapeType.Point, int.MaxValue));
            // Null arguments to the coordinate helpers throw ArgumentNullException. The ToList
            // forces the enumeration that raises it.
            Assert.Throws<ArgumentNullException>(() => db.CreateCoordinates<RectangleRoi>(null, new SearchZone()));
            Assert.Throws<ArgumentNullException>(() => db.CreateCoordinates((IEnumerable<Coordinate>)null, new SearchZone()).ToList());
            Assert.Throws<ArgumentNullException>(() => db.CreateCoordinate(new Coordinate(), null));
            Assert.Throws<ArgumentNullException>(() => db.DeleteCoordinates(null));
            Assert.Throws<ArgumentNullException>(() => db.CopyCoordinates(null, new SearchZone()));
        }
    }

    [Fact]
    public void LazyLoadedDatabase_LoadsNavigationsOnAccess_AndAPlainServiceDoesNot()
    {
        var recipe = Recipes.Create();
        using (var db = new VDatabaseService())
        {
            db.CreateSearchZone(new RectangleRoi(1, 2, 3, 4), db.Vsteps.First(s => s.ProcessId == recipe.ProcessId && !s.IsFiducial));
            db.SaveChanges();
        }

        // From Find's result, the lazy database loads Processes, Vsteps, SearchZones and
        // Coordinates as they are accessed.
        using (var db = VDatabaseService.GetLazyLoadedDatabase())
        {
            var steps = db.Vmodels.Find(recipe.ModelId).Processes.Single().Vsteps;
            Assert.Equal(2, steps.Count);
            Assert.Equal(2, steps.SelectMany(s => s.SearchZones).Single().Coordinates.Count);
        }

        using (var db = new VDatabaseService())
        {
            // A plain service doesn't load navigations on access, so Processes stays empty.
            Assert.Empty(db.Vmodels.Find(recipe.ModelId).Processes);
        }
    }

    [Fact]
    public async Task SaveChanges_WithAutoDetectOff_SavesTheNamedEntries_AndDeleteItemDeletesTheTypesItKnows()
    {
        var recipe = Recipes.Create();
        var name = DatabaseFixture.Unique("color");
        int colorId;
        using (var db = new VDatabaseService())
        {
            colorId = db.CreateColor(name, 1, 2, 3).Id;
            db.SaveChanges();
            colorId = db.Colors.Single(c => c.Name == name).Id;
        }

        using (var db = VDatabaseService.GetLazyLoadedDatabase())
        {
            // Automatic change detection is off here, so the new Red value is saved because the
            // color is passed to SaveChanges explicitly.
            Assert.False(db.ChangeTracker.AutoDetectChangesEnabled);
            Assert.True(db.Configuration.LazyLoadingEnabled);
            Assert.False(db.Configuration.ValidateOnSaveEnabled || db.Configuration.ProxyCreationEnabled);
            var color = db.Colors.Find(colorId);
            color.Red = 200;
            db.SaveChanges(new[] { color });
            Assert.Throws<ArgumentNullException>(() => db.SaveChanges(new object[] { null }));
        }

        using (var db = new VDatabaseService())
        {
            Assert.Equal(200, db.Colors.Find(colorId).Red);
            var model = db.LoadVModel(recipe.ModelId);
            var camera = new Camera();
            var scene = db.CreateLightingScene(DatabaseFixture.Unique("scene"));
            // Each item is of a different type that DeleteItem handles, and each one is saved
            // before it is deleted.
            var items = new object[]
            {
                db.Colors.Find(colorId),
                db.CreateCamera(DatabaseFixture.Unique("cam"), "c", 0, camera, camera, camera),
                db.CreateCameraControl(DatabaseFixture.Unique("preset"), new GALMEZA.Vision.Camera.Models.BaseCameraPresetProperties(new CameraControl())),
                db.CreateLightingController(DatabaseFixture.Unique("ctrl"), "c", GALMEZA.CommonModels.LightingControlType.Ethernet, 1),
                db.CreateLightingPreset("1 2", scene),
                scene,
                db.CreatePreprocess(model.Processes.Single(), 0, Recipes.PreprocessMethodOf(db, PreprocessType.Bitwise).Type, false),
            };
            db.SaveChanges();

            // The model is appended last, after its own preprocess has been deleted.
            foreach (var item in items.Append(model))
            {
                Assert.True(await db.DeleteItem(item));
            }
            // DeleteItem returns false for a step, which is not among the types it deletes.
            Assert.False(await db.DeleteItem(model.Processes.Single().Vsteps.First()));
            db.SaveChanges();
            // After saving, every deleted item is detached from the context.
            Assert.All(items.Append(model), item => Assert.Equal(EntityState.Detached, db.Entry(item).State));
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Colors.Find(colorId));
            Assert.Null(db.Vmodels.Find(recipe.ModelId));
        }
    }
}
