/*
 * Drives camera, calibration, camera preset, lighting and colour operations of VDatabaseService
 * against the shared test database. Each lifecycle test works in stages on separate service
 * instances: one creates and saves, a second rereads, loads references and deletes, and a third
 * confirms the rows are gone, so each check reads stored data rather than tracked objects. Ids
 * cross the stages in local variables, and the process that devices are attached to comes from
 * Recipes.Create. The remaining tests check that blank names, null arguments and unknown ids are
 * refused with ArgumentException or ArgumentNullException.
 */
using GALMEZA.CommonModels;
using GALMEZA.Vision.Camera;
using GALMEZA.Vision.Camera.Interfaces;
using GALMEZA.Vision.Camera.Models;
using GALMEZA.Vision.DB.Services;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// Cameras, calibrations, presets, lighting and colours through VDatabaseService.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class DeviceServiceTests
{
    /// <summary>
    /// Presents a preset's values as ICameraProperties by forwarding each property unchanged, so
    /// the lookup of a preset by camera settings can be driven without a device.
    /// </summary>
    private sealed class RunningCamera(ICameraPresetProperties preset) : ICameraProperties
    {
        public double Exposure => preset.Exposure;
        public double Gain => preset.Gain;
        public double GainRed => preset.GainRed;
        public double GainGreen => preset.GainGreen;
        public double GainBlue => preset.GainBlue;
        public double Gamma => preset.Gamma;
        public int BinningX => preset.BinningX;
        public int BinningY => preset.BinningY;
        public BalanceWhiteAuto BalanceWhiteAuto => preset.BalanceWhiteAuto;
    }

    /// <summary>
    /// Each call builds a new object, so the two calibration arguments below are equal in value but
    /// separate instances; Fx 1200 and K4 0.3 are read back after the reread.
    /// </summary>
    private static CameraCalibration CalibrationData() => new()
    {
        Fx = 1200, Fy = 1210, Cx = 640, Cy = 480, K1 = 0.1, K2 = -0.05, P1 = 0.001, P2 = 0.002, K3 = 0.01, K4 = 0.3,
        ReprojectionError = 0.25, ImageWidth = 1280, ImageHeight = 960, BinningX = 1, BinningY = 1, FlipX = true,
    };

    /// <summary>
    /// Exposure is drawn from 1 to 999,999, which makes it likely that only presets made from this
    /// template match its values in the lookup by camera settings.
    /// </summary>
    private static CameraControl PresetTemplate() => new("template")
    {
        Exposure = Random.Shared.Next(1, 1_000_000), Gain = 2, GainRed = 1, GainGreen = 1, GainBlue = 1.5, Gamma = 1, BinningX = 2, BinningY = 2,
        BalanceWhiteAuto = BalanceWhiteAuto.Continuous,
    };

    [Fact]
    public async Task Cameras_AreCreatedWithPresetAndCalibration_LoadedForAProcess_AndDeleted()
    {
        // The recipe's ProcessId is used in every stage to find the same process again.
        var recipe = Recipes.Create();
        int cameraId, secondId, calibrationId;
        using (var db = new VDatabaseService())
        {
            var preset = db.CreateCameraControl(DatabaseFixture.Unique("preset"), new BaseCameraPresetProperties(PresetTemplate()));
            var calibration = db.CreateCameraCalibration(CalibrationData(), CalibrationData(), 0.5);
            var properties = new Camera { Width = 1280, Height = 960, OffsetX = 8, OffsetY = 4, FlipY = true, PixelType = 17 };
            // The same Camera object fills all three property arguments; the preset and
            // calibration passed here are expected back later as the camera's DefaultPresetId and
            // Calibration, with the Alpha 0.5 given above.
            var camera = db.CreateCamera(DatabaseFixture.Unique("cam"), "conn-1", 1, properties, properties, properties, preset, calibration);
            // The second camera has no preset or calibration and is never added to the process, so
            // the process ends with exactly one camera.
            var second = db.CreateCamera(DatabaseFixture.Unique("cam"), "conn-2", 2, properties, properties, properties);
            var process = db.Processes.Find(recipe.ProcessId);
            process.AddCamera(camera);
            // Setting the process's preset too lets the reread check that it equals the camera's
            // default preset.
            process.CameraControl = preset;
            // One save stores the preset, calibration, both cameras and the process links
            // together; the ids are read after it because before saving they are negative
            // temporary ids.
            db.SaveChanges();
            (cameraId, secondId, calibrationId) = (camera.Id, second.Id, calibration.Id);
        }

        using (var db = new VDatabaseService())
        {
            var process = db.Processes.Find(recipe.ProcessId);
            // LoadCameraReferences is what the following assertions rely on to reach the camera's
            // Calibration and the process's CameraControl.
            db.LoadCameraReferences(process);
            var camera = process.Cameras.Single();
            // One tuple assertion covers the id, the connection string and the stored Camera
            // properties, e.g. width 1280, offset X 8 and pixel type 17.
            Assert.Equal((cameraId, "conn-1", 1280, 8, true, 17), (camera.Id, camera.Conn, camera.Width, camera.OffsetX, camera.FlipY, camera.PixelType));
            Assert.Equal((1200d, 0.3, 0.5, true), (camera.Calibration.Fx, camera.Calibration.K4.Value, camera.Calibration.Alpha.Value, camera.Calibration.FlipX));
            Assert.Equal(camera.DefaultPresetId, process.CameraControl.Id);

            // Cameras are deleted once by id and once by entity, and the calibration is deleted
            // explicitly.
            db.DeleteCamera(cameraId);
            db.DeleteCamera(db.Cameras.Find(secondId));
            db.DeleteCameraCalibration(db.Calibrations.Find(calibrationId));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Cameras.Find(cameraId));
            Assert.Null(db.Cameras.Find(secondId));
            Assert.Null(db.Calibrations.Find(calibrationId));
            var process = db.Processes.Find(recipe.ProcessId);
            // The async loader on a process without cameras gives an empty collection, while the
            // process's preset survives the camera deletions.
            await db.LoadCameraReferencesAsync(process);
            Assert.Empty(process.Cameras);
            Assert.NotNull(process.CameraControl);
        }
    }

    [Fact]
    public void Cameras_RefuseMissingArguments()
    {
        using var db = new VDatabaseService();
        // A default Camera object is enough because each call below fails on another argument.
        var properties = new Camera();

        // Null property objects throw ArgumentNullException and a blank name ArgumentException; an
        // id with no row, such as int.MaxValue, also gives ArgumentNullException in DeleteCamera.
        Assert.Throws<ArgumentNullException>(() => db.CreateCamera("cam", "conn", 0, null, properties, properties));
        Assert.Throws<ArgumentNullException>(() => db.CreateCamera("cam", "conn", 0, properties, null, properties));
        Assert.Throws<ArgumentException>(() => db.CreateCamera(" ", "conn", 0, properties, properties, properties));
        Assert.Throws<ArgumentNullException>(() => db.DeleteCamera(int.MaxValue));
        Assert.Throws<ArgumentNullException>(() => db.CreateCameraCalibration(null, CalibrationData()));
        Assert.Throws<ArgumentNullException>(() => db.CreateCameraCalibration(CalibrationData(), null));
        Assert.Throws<ArgumentNullException>(() => db.DeleteCameraCalibration(null));
    }

    [Fact]
    public void Presets_AreCreatedFromPropertiesAndFromAnother_FoundByNameAndByCamera_AndDeleted()
    {
        // One template is used both to create the preset and, wrapped in RunningCamera, to find it
        // again by its values.
        var template = PresetTemplate();
        var name = DatabaseFixture.Unique("preset");
        var recipe = Recipes.Create();
        int firstId, copyId;
        using (var db = new VDatabaseService())
        {
            var first = db.CreateCameraControl(name, new BaseCameraPresetProperties(template));
            db.SaveChanges();
            // The original is saved before copying; the copy takes its values and comes back with
            // the original's name plus _1, so the two names stay distinct.
            var copy = db.CreateCameraControl(first);
            // The copy becomes the process's preset so that deleting it later shows the process's
            // CameraControlId being cleared while the process stays.
            db.Processes.Find(recipe.ProcessId).CameraControl = copy;
            db.SaveChanges();
            (firstId, copyId) = (first.Id, copy.Id);
            Assert.Equal(name + "_1", copy.Name);
        }

        using (var db = new VDatabaseService())
        {
            Assert.Equal(firstId, db.GetCameraControl(name).Id);
            // Both presets hold the template's values, so the lookup by camera settings may return
            // either; only the id set and the exposure are checked.
            var byCamera = db.GetCameraControl(new RunningCamera(template));
            Assert.Contains(byCamera.Id, new[] { firstId, copyId });
            Assert.Equal(template.Exposure, byCamera.Exposure);
            Assert.Equal(BalanceWhiteAuto.Continuous, db.CameraControls.Find(copyId).BalanceWhiteAuto);
            // An exposure of -1 matches no stored preset, so the lookup returns null rather than
            // throwing.
            Assert.Null(db.GetCameraControl(new RunningCamera(new CameraControl { Exposure = -1 })));

            db.DeleteCameraControl(firstId);
            db.DeleteCameraControl(db.CameraControls.Find(copyId));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.GetCameraControl(name));
            Assert.Null(db.CameraControls.Find(copyId));
            // Deleting the preset the process referenced leaves the process stored with a null
            // CameraControlId.
            Assert.Null(db.Processes.Find(recipe.ProcessId).CameraControlId);
            // A blank name gives ArgumentException, while null arguments and an unknown id give
            // ArgumentNullException, as in the camera methods.
            Assert.Throws<ArgumentException>(() => db.GetCameraControl(" "));
            Assert.Throws<ArgumentNullException>(() => db.GetCameraControl((ICameraProperties)null));
            Assert.Throws<ArgumentNullException>(() => db.CreateCameraControl("preset", null));
            Assert.Throws<ArgumentNullException>(() => db.DeleteCameraControl(int.MaxValue));
        }
    }

    [Fact]
    public async Task Lighting_ControllersScenesAndPresets_AreLoadedForAProcess_AndTheProcessOutlivesThem()
    {
        var recipe = Recipes.Create();
        int controllerId, sceneId;
        using (var db = new VDatabaseService())
        {
            // A serial controller with a device count of 4; the reread checks id, count and type
            // together.
            var controller = db.CreateLightingController(DatabaseFixture.Unique("ctrl"), "COM3", LightingControlType.Serial, 4);
            var scene = db.CreateLightingScene(DatabaseFixture.Unique("scene"));
            // Two presets on addresses 1 and 2 of the same scene; the pattern strings are stored
            // as given and only compared when read back.
            db.CreateLightingPreset("10 20 30 40 50 60 70 80", scene, 1);
            db.CreateLightingPreset("0 0 0 0 0 0 0 0", scene, 2);
            var process = db.Processes.Find(recipe.ProcessId);
            process.LightingController = controller;
            process.LightingScene = scene;
            db.SaveChanges();
            (controllerId, sceneId) = (controller.Id, scene.Id);
        }

        using (var db = new VDatabaseService())
        {
            var process = db.Processes.Find(recipe.ProcessId);
            // LoadLightingReferences makes the controller and the scene with its presets reachable
            // from the process.
            db.LoadLightingReferences(process);
            Assert.Equal((controllerId, 4, LightingControlType.Serial), (process.LightingController.Id, process.LightingController.DeviceCount, process.LightingController.Type));
            Assert.Equal(new int?[] { 1, 2 }, process.LightingScene.Presets.Select(p => p.Address).OrderBy(a => a));

            // Deleting the address 2 preset through the loaded scene must leave the address 1
            // preset in place.
            db.DeleteLightingPreset(process.LightingScene.Presets.Single(p => p.Address == 2));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var scene = db.LightingScenes.Find(sceneId);
            // The scene can be loaded on its own, and exactly the address 1 pattern remains.
            db.LoadLightingSceneReferences(scene);
            Assert.Equal("10 20 30 40 50 60 70 80", scene.Presets.Single().Pattern);
            var process = db.Processes.Find(recipe.ProcessId);
            await db.LoadLightingReferencesAsync(process);

            db.DeleteLightingController(process.LightingController);
            // DeleteItem returns true, and the tracked process's LightingSceneId is already null
            // before SaveChanges runs.
            Assert.True(await db.DeleteItem(scene));
            Assert.Null(process.LightingSceneId);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var process = db.Processes.Find(recipe.ProcessId);
            // The process outlives both deletions: its controller and scene ids are null, and no
            // pattern of the deleted scene is left.
            Assert.Null(process.LightingControllerId);
            Assert.Null(process.LightingSceneId);
            Assert.Null(db.LightingControllers.Find(controllerId));
            Assert.False(db.LightingPatterns.Any(p => p.LightingSceneId == sceneId));
            // Loading lighting for a process with neither controller nor scene must not throw.
            await db.LoadLightingReferencesAsync(process);
            // A scene that is created but never saved loads with an empty preset collection.
            var scene = db.CreateLightingScene(DatabaseFixture.Unique("scene"));
            await db.LoadLightingSceneReferencesAsync(scene);
            Assert.Empty(scene.Presets);
        }
    }

    [Fact]
    public void Lighting_RefusesBlankOrMissingArguments()
    {
        using var db = new VDatabaseService();
        // The scene is never saved; it only serves as a valid argument for the preset checks.
        var scene = db.CreateLightingScene("scene");

        Assert.Throws<ArgumentException>(() => db.CreateLightingController("ctrl", " ", LightingControlType.Ethernet, 1));
        Assert.Throws<ArgumentException>(() => db.CreateLightingController(null, "conn", LightingControlType.Ethernet, 1));
        Assert.Throws<ArgumentException>(() => db.CreateLightingScene(""));
        // The error for a blank scene name mentions the LightingScene type.
        Assert.Contains(nameof(LightingScene), Assert.Throws<ArgumentException>(() => db.CreateLightingScene(" ")).Message);
        Assert.Throws<ArgumentException>(() => db.CreateLightingPreset(" ", scene));
        Assert.Throws<ArgumentNullException>(() => db.CreateLightingPreset("1 2", null));
        Assert.Throws<ArgumentNullException>(() => db.DeleteLightingController(null));
        Assert.Throws<ArgumentNullException>(() => db.DeleteLightingPreset(null));
    }

    [Fact]
    public void Colors_AreCreatedFromBytesAndFromAColor_WithUniqueNames_AndDeleted()
    {
        var name = DatabaseFixture.Unique("color");
        int firstId, secondId;
        using (var db = new VDatabaseService())
        {
            var first = db.CreateColor(name, 10, 20, 30);
            db.SaveChanges();
            // The second colour reuses the name and comes back as name plus _1; a System.Drawing
            // colour is split into its channels, so Orange is read back as 255, 165 and 0.
            var second = db.CreateColor(name, System.Drawing.Color.Orange);
            db.SaveChanges();
            (firstId, secondId) = (first.Id, second.Id);
        }

        using (var db = new VDatabaseService())
        {
            var first = db.Colors.Find(firstId);
            var second = db.Colors.Find(secondId);
            Assert.Equal((name, (byte)10, (byte)20, (byte)30), (first.Name, first.Red, first.Green, first.Blue));
            Assert.Equal((name + "_1", (byte)255, (byte)165, (byte)0), (second.Name, second.Red, second.Green, second.Blue));

            db.DeleteColor(firstId);
            db.DeleteColor(second);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Null(db.Colors.Find(firstId));
            Assert.Null(db.Colors.Find(secondId));
            // Deleting a colour id that no longer exists throws ArgumentNullException, as an
            // unknown id does in the other delete methods.
            Assert.Throws<ArgumentNullException>(() => db.DeleteColor(firstId));
            Assert.Throws<ArgumentException>(() => db.CreateColor(" ", 1, 2, 3));
        }
    }
}
