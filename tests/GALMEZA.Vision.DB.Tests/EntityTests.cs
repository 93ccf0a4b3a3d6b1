/*
 * Tests entity classes in memory, with no database: copying a step for processing, result hooks,
 * explicit capture paths, rounding, preset equality, enum-value selection, change notification,
 * name de-duplication and deep cloning. BuildProcess wires a small recipe by hand, a model with
 * one process holding a fiducial step, a main step and one preprocess, all with fixed ids, so
 * copies can be compared by value and by reference. Each test calls entity methods directly and
 * checks both the result and whether the originals were left alone or changed.
 */
using System.Collections.ObjectModel;
using GALMEZA.CommonModels.Extensions;
using GALMEZA.MVVM;
using GALMEZA.Vision.Camera;
using GALMEZA.Vision.Camera.Models;
using GALMEZA.Vision.DB;
using GALMEZA.Vision.DB.Interfaces;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// The entity logic that the service's jobs rest on, without a database.
/// </summary>
public class EntityTests
{
    /// <summary>
    /// Records the last value passed to SetPassedState, so a test can see what a step reported to
    /// its hook.
    /// </summary>
    private sealed class ResultRecorder : IVstepResultHook
    {
        public bool? Reported { get; private set; }

        public void SetPassedState(bool? passed) => Reported = passed;
    }

    /// <summary>
    /// Both directions of each link are set by hand, the child collection and the back reference,
    /// because no context is there to fix them up.
    /// </summary>
    private static Vprocess BuildProcess(out Vstep fiducial, out Vstep main)
    {
        var model = new Vmodel("model", "description", 7);
        // The preset and lighting ids 4, 5 and 6 are set so the copied step's PresetId,
        // LightingControllerId and LightingSceneId can be checked as 4, 5 and 6.
        var process = new Vprocess("proc", model.Id, 0, 11) { Vmodel = model, CameraControlId = 4, LightingControllerId = 5, LightingSceneId = 6 };
        model.Processes.Add(process);
        var parameter = new ProcessParameter { Id = 3, Name = "Percentage", Position = 1 };
        fiducial = new Vstep("Fiducials", process.Id, 0, true, 21) { Process = process };
        main = new Vstep("MainStep", process.Id, 1, false, 22) { Process = process };
        foreach (var step in new[] { fiducial, main })
        {
            // Both steps share one ProcessParameter object, so the copy test can check that the
            // copy gets its own instance; zone and coordinate ids are derived from the step id, so
            // they differ between the steps.
            step.ProcessParamValues.Add(new ProcessParamValue(step.Id, parameter.Id, "80") { ProcessParameter = parameter, Vstep = step });
            var zone = new SearchZone(step.Id, ShapeType.Rectangle, 0, 30 + step.Id);
            zone.Coordinates.Add(new Coordinate { Id = 40 + step.Id, X = 1, Y = 2 });
            step.SearchZones.Add(zone);
            process.Vsteps.Add(step);
        }

        var pparam = new PreprocessParameter { Id = 5, Name = "Threshold", Position = 0 };
        var preprocess = new Preprocess(process.Id, 6, 0, false, 51) { Process = process, PreprocessMethod = new PreprocessMethod(PreprocessType.Binarize, 6) };
        preprocess.PreprocessParamValues.Add(new PreprocessParamValue(preprocess.Id, pparam.Id, "128") { PreprocessParameter = pparam });
        process.Preprocesses.Add(preprocess);
        return process;
    }

    [Fact]
    public void FullyProcessableCopy_HoldsFiducialAndStep_AndReportsResultsToTheOriginals()
    {
        var process = BuildProcess(out var fiducial, out var main);

        // With true, the copy brings its process, the fiducial step, the preprocesses and the
        // model, and each copied step is hooked back to its original so results flow back.
        var copy = main.GenerateFullyProcessableCopy(true);

        Assert.NotSame(main, copy);
        Assert.NotSame(process, copy.Process);
        Assert.Equal(new[] { "Fiducials", "MainStep" }, copy.Process.Vsteps.Select(s => s.Name).OrderBy(n => n));
        Assert.Equal(3, copy.ProcessParamValues.Single().ProcessParameter.Id);
        // The copied parameter has the same id but is a new object, so edits made through the copy
        // cannot reach the original parameter.
        Assert.NotSame(main.ProcessParamValues.Single().ProcessParameter, copy.ProcessParamValues.Single().ProcessParameter);
        Assert.Equal("Threshold", copy.Process.Preprocesses.Single().PreprocessParamValues.Single().PreprocessParameter.Name);
        Assert.Equal((7, "model"), (copy.Process.Vmodel.Id, copy.Process.Vmodel.Name));
        // The copied step exposes the process's preset and lighting ids directly.
        Assert.Equal((4, 5, 6), (copy.PresetId, copy.LightingControllerId, copy.LightingSceneId));
        Assert.NotSame(main.SearchZones.Single().Coordinates.Single(), copy.SearchZones.Single().Coordinates.Single());

        // Results set on the copies are forwarded through the hooks: the main copy's true reaches
        // main and the fiducial copy's false reaches fiducial.
        copy.SetPassedState(true);
        copy.Process.Vsteps.Single(s => s.IsFiducial).SetPassedState(false);
        Assert.True(main.Passed);
        Assert.False(fiducial.Passed);
    }

    [Fact]
    public void FullyProcessableCopy_WithoutHooks_LeavesTheOriginalsAlone()
    {
        BuildProcess(out var fiducial, out var main);

        // The fiducial step is copied without hooks; since it is the fiducial step itself, the
        // copied process holds only that one step.
        var copy = fiducial.GenerateFullyProcessableCopy(false);
        copy.SetPassedState(true);

        Assert.True(copy.Passed);
        // Passed stays null until a result is set, so null here shows that nothing was forwarded.
        Assert.Null(fiducial.Passed);
        Assert.Null(main.Passed);
        Assert.Single(copy.Process.Vsteps);
    }

    [Fact]
    public void ResultHook_ReceivesTheStepsResult_AndMustNotBeNull()
    {
        BuildProcess(out _, out var main);
        var recorder = new ResultRecorder();

        // A hook that has been set receives the value the step is given; SetResultHook refuses
        // null with ArgumentNullException.
        main.SetResultHook(recorder);
        main.SetPassedState(false);

        Assert.False(recorder.Reported);
        Assert.Throws<ArgumentNullException>(() => main.SetResultHook(null));
    }

    [Fact]
    public void ExplicitCapturePaths_AreSetReplacedAndCleared()
    {
        var process = new Vprocess("proc", 1, 0);
        // Setting the same index twice replaces its path, while index 2 keeps its own.
        process.SetExplicitCapturePath(1, "a.png");
        process.SetExplicitCapturePath(1, "b.png");
        process.SetExplicitCapturePath(2, "c.png");
        process.ExplicitReferencePath = "ref";
        process.ImageReference = new Vprocess();

        Assert.Equal("b.png", process.GetExplicitCapturePath(1));
        // An index that was never set gives null, and a blank path throws ArgumentException.
        Assert.Null(process.GetExplicitCapturePath(3));
        Assert.Throws<ArgumentException>(() => process.SetExplicitCapturePath(3, " "));

        process.ClearExplicitCapturePath(1);
        // Clearing an index that was never set does not throw.
        process.ClearExplicitCapturePath(5);
        Assert.False(process.HasExplicitCapturePath(1));
        Assert.True(process.HasExplicitCapturePath(2));
        // Clone keeps the explicit capture paths.
        Assert.Equal("c.png", ((Vprocess)process.Clone()).GetExplicitCapturePath(2));

        // EmptyExplicitPathReferences clears the capture paths, the reference path and the image
        // reference in one call.
        process.EmptyExplicitPathReferences();
        Assert.False(process.HasExplicitCapturePath(2));
        Assert.False(process.HasExplicitReferencePath);
        Assert.Null(process.ImageReference);
    }

    [Fact]
    public void ApplyRounding_RoundsEveryValueThatIsSet()
    {
        var coordinate = new Coordinate { X = 1.23456, Y = -2.98765, R1 = 3.33333, ThetaStart = 0.55555 };

        // Each value that is set is rounded to two decimals, e.g. -2.98765 to -2.99 and 0.55555 to
        // 0.56, while unset nullable values stay null.
        coordinate.ApplyRounding(2);

        Assert.Equal((1.23, -2.99, 3.33, 0.56), (coordinate.X, coordinate.Y, coordinate.R1.Value, coordinate.ThetaStart.Value));
        Assert.Null(coordinate.R2);
        Assert.Null(coordinate.ThetaEnd);
    }

    [Fact]
    public void CameraControlEquals_ComparesEveryPresetProperty()
    {
        var preset = new CameraControl("preset") { Exposure = 10, Gain = 2, GainRed = 1, GainGreen = 1.5, GainBlue = 0.5, Gamma = 1.2, BinningX = 2, BinningY = 2, BalanceWhiteAuto = BalanceWhiteAuto.Once };
        // The copy differs only in name and shutter, which the comparison ignores, so it still
        // counts as equal.
        var same = new BaseCameraPresetProperties(new CameraControl(preset) { Name = "other", Shutter = 99 });

        Assert.True(preset.Equals(same));
        // Changing any one of exposure, binning Y, white balance mode or blue gain makes the
        // presets unequal.
        foreach (var change in new Action<CameraControl>[] { c => c.Exposure = 11, c => c.BinningY = 1, c => c.BalanceWhiteAuto = BalanceWhiteAuto.Off, c => c.GainBlue = 0 })
        {
            var other = new CameraControl(preset);
            change(other);
            Assert.False(preset.Equals(new BaseCameraPresetProperties(other)));
        }

        // Comparing with null throws rather than returning false.
        Assert.Throws<ArgumentNullException>(() => preset.Equals((GALMEZA.Vision.Camera.Interfaces.ICameraPresetProperties)null));
    }

    [Fact]
    public void SelectedEnumValue_StoresAByteAsValue_AndAColorAsData()
    {
        var color = new Color("red", 255, 0, 0, 4);
        var processValue = new ProcessParamValue(1, 2, "0");
        var preprocessValue = new PreprocessParamValue(1, 2, "0");

        processValue.SelectedEnumValue = new ObjectWrapperModel { Context = (byte)2 };
        preprocessValue.SelectedEnumValue = new ObjectWrapperModel { Context = (byte)2 };
        // A byte context is written as its number into Value.
        Assert.Equal(("2", "2"), (processValue.Value, preprocessValue.Value));

        processValue.SelectedEnumValue = new ObjectWrapperModel { Context = color };
        preprocessValue.SelectedEnumValue = new ObjectWrapperModel { Context = color };
        // A Color context sets DataId to the colour's id and Color to the same object, and leaves
        // Value as it was.
        Assert.Equal((4, 4), (processValue.DataId, preprocessValue.DataId));
        Assert.Same(color, processValue.Color);
        Assert.Same(color, preprocessValue.Color);
        Assert.Equal(("2", "2"), (processValue.Value, preprocessValue.Value));

        // A string context and null both leave Value unchanged.
        preprocessValue.SelectedEnumValue = new ObjectWrapperModel { Context = "text" };
        processValue.SelectedEnumValue = null;
        Assert.Equal(("2", "2"), (processValue.Value, preprocessValue.Value));
    }

    [Fact]
    public void PropertyChanged_IsRaisedOnlyWhenAValueChanges()
    {
        var value = new PreprocessParamValue(1, 2, "a");
        var raised = new List<string>();
        // Only the change from a to b should raise PropertyChanged; assigning the value it already
        // holds should not.
        value.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        value.Value = "a";
        value.Value = "b";
        value.Value = "b";

        Assert.Equal(new[] { nameof(PreprocessParamValue.Value) }, raised);
    }

    [Fact]
    public void SetValidName_MakesAClashingNameUnique_AndGetElementFindsByName()
    {
        // Red and Red_1 are taken, so the clashing red becomes red_2: the clash check ignores case
        // and the suffix counts up past used ones.
        var existing = new List<Color> { new("Red", 1, 0, 0), new("Red_1", 2, 0, 0), new("Blue", 0, 0, 1) };
        var clashing = new Color("red", 3, 0, 0);
        var fresh = new Color("Green", 0, 1, 0);

        existing.SetValidName(clashing);
        existing.SetValidName(fresh);
        existing.Add(clashing);
        // Once the renamed colour is in the list, validating it again keeps red_2, so an element
        // is not renamed against itself.
        existing.SetValidName(clashing);

        Assert.Equal("red_2", clashing.Name);
        Assert.Equal("Green", fresh.Name);
        // GetElement returns null for Green, which was only validated and never added.
        Assert.Same(existing[2], existing.GetElement("Blue"));
        Assert.Null(existing.GetElement("Green"));
    }

    [Fact]
    public void Clone_CopiesARecipeDeeply()
    {
        var process = BuildProcess(out _, out _);
        var parent = new Vmodel("parent", null, 2);
        process.Vmodel.VmodelParentId = parent.Id;
        process.Vmodel.VmodelParent = parent;
        parent.VmodelChildren.Add(process.Vmodel);
        var scene = new LightingScene("scene", 3);
        scene.Presets.Add(new LightingPattern("1 2 3 4 5 6 7 8", scene.Id, 1, 9));

        // Cloning the model copies its process, steps and preprocesses into new objects, keeps the
        // parent id and leaves process groups empty; cloning the scene copies its pattern but
        // brings no processes.
        var modelCopy = (Vmodel)process.Vmodel.Clone();
        var sceneCopy = (LightingScene)scene.Clone();

        var processCopy = modelCopy.Processes.Single();
        Assert.Equal(parent.Id, modelCopy.VmodelParentId);
        Assert.Empty(modelCopy.ProcessGroups);
        Assert.Empty(sceneCopy.Processes);
        Assert.NotSame(process, processCopy);
        Assert.Equal(process.Vsteps.Count, processCopy.Vsteps.Count);
        Assert.DoesNotContain(processCopy.Vsteps, s => process.Vsteps.Contains(s));
        Assert.NotSame(process.Preprocesses.Single(), processCopy.Preprocesses.Single());
        Assert.Equal(PreprocessType.Binarize, processCopy.Preprocesses.Single().PreprocessMethod.Type);
        Assert.NotSame(scene.Presets.Single(), sceneCopy.Presets.Single());
        Assert.Equal("1 2 3 4 5 6 7 8", sceneCopy.Presets.Single().Pattern);
    }
}
