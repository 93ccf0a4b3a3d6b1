/*
 * Tests creating process and preprocess methods and parameters through VDatabaseService, and
 * checks that steps and preprocesses already stored get values for parameters added afterwards.
 * Each test starts from a recipe made by Recipes.Create, whose main step holds values 10 and 11
 * for parameters A and B, and checks the stored values through a fresh service after each save.
 * StepValues gives one process's parameter values by name, for either its fiducial step or its
 * other steps.
 */
using GALMEZA.Vision.DB.Services;
using GALMEZA.Vision.Models;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// Process and preprocess methods, their parameters and the values the steps and preprocesses keep for them.
/// </summary>
[Collection(DatabaseCollection.Name)]
public class MethodServiceTests
{
    /// <summary>
    /// Include loads each parameter so its name can key the dictionary; duplicate names within the
    /// chosen steps would make ToDictionary throw.
    /// </summary>
    private static Dictionary<string, string> StepValues(VDatabaseService db, int processId, bool fiducial) =>
        db.ProcessParamValues.Include(v => v.ProcessParameter)
            .Where(v => v.Vstep.ProcessId == processId && v.Vstep.IsFiducial == fiducial)
            .ToDictionary(v => v.ProcessParameter.Name, v => v.Value);

    [Fact]
    public void ProcessMethods_GetParameters_AndExistingStepsGetTheirValues()
    {
        var recipe = Recipes.Create();
        var fiducialName = DatabaseFixture.Unique("F");
        using (var db = new VDatabaseService())
        {
            Assert.Equal(new[] { "A", "B" }, db.ProcessParameters.Where(p => p.ProcessMethodId == recipe.MethodId).Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(new Dictionary<string, string> { ["A"] = "10", ["B"] = "11" }, StepValues(db, recipe.ProcessId, false));

            // A new parameter C on the recipe's method is expected to add a C value to the
            // existing main step, and the new fiducial parameter a value to the fiducial step
            // only.
            var created = db.CreateProcessParameters(recipe.MethodId, Recipes.Parameters("C"));
            var fiducialMethod = db.ProcessMethods.Single(m => m.Type == ProcessType.FiducialAngledTemplateMatch);
            db.CreateProcessParameters(fiducialMethod, Recipes.Parameters(fiducialName));
            // The returned parameters are linked to their method, here the recipe's GetBlobCount
            // method.
            Assert.Equal(ProcessType.GetBlobCount, created.Single().ProcessMethod.Type);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            Assert.Equal(new[] { "A", "B", "C" }, StepValues(db, recipe.ProcessId, false).Keys.OrderBy(k => k));
            var fiducialValues = StepValues(db, recipe.ProcessId, true);
            Assert.Equal("10", fiducialValues[fiducialName]);
            // Each method's new parameter reaches only the steps that use that method.
            Assert.DoesNotContain("C", fiducialValues.Keys);
            Assert.DoesNotContain(fiducialName, StepValues(db, recipe.ProcessId, false).Keys);
        }
    }

    [Fact]
    public void EnsureProcessParamValues_AddsOnlyTheMissingValues()
    {
        var recipe = Recipes.Create();
        using (var db = new VDatabaseService())
        {
            // A's value is removed from the main step so EnsureProcessParamValues has exactly one
            // gap to fill.
            db.DeleteProcParamValue(db.ProcessParamValues.Single(v => v.Vstep.ProcessId == recipe.ProcessId && !v.Vstep.IsFiducial && v.ProcessParameter.Name == "A"));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var method = db.ProcessMethods.Include(m => m.ProcessParameters).Single(m => m.Id == recipe.MethodId);
            // Returns true because a value was added.
            Assert.True(db.EnsureProcessParamValues(method, method.ProcessParameters.ToList()));
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var method = db.ProcessMethods.Include(m => m.ProcessParameters).Single(m => m.Id == recipe.MethodId);
            // A is back at 10 and B still holds 11, so only the missing value was added and the
            // existing one kept.
            Assert.Equal(new Dictionary<string, string> { ["A"] = "10", ["B"] = "11" }, StepValues(db, recipe.ProcessId, false));
            // A second run finds nothing missing and returns false, as does a new method given no
            // parameters.
            Assert.False(db.EnsureProcessParamValues(method, method.ProcessParameters.ToList()));
            Assert.False(db.EnsureProcessParamValues(db.CreateProcessMethod(ProcessType.GetBlobInfo), []));
        }
    }

    [Fact]
    public void ProcessMethods_RefuseMissingMethodsAndBlankParameterNames()
    {
        using var db = new VDatabaseService();

        // An unknown method id throws ArgumentNullException and a blank parameter name
        // ArgumentException, for process and preprocess methods alike.
        Assert.Throws<ArgumentNullException>(() => db.CreateProcessParameters(int.MaxValue, Recipes.Parameters("A")));
        Assert.Throws<ArgumentException>(() => db.CreateProcessMethod(ProcessType.GetBlobCount, Recipes.Parameters(" ")));
        Assert.Throws<ArgumentNullException>(() => db.CreatePreprocessParameters(int.MaxValue, Recipes.Parameters("A")));
        Assert.Throws<ArgumentException>(() => db.CreatePreprocessMethod(PreprocessType.Denoise, Recipes.Parameters("")));
    }

    [Fact]
    public void PreprocessMethods_GetParameters_AndExistingPreprocessesGetTheirValues()
    {
        // The recipe holds a single LineThinning preprocess, so the process has exactly one
        // preprocess to check.
        var recipe = Recipes.Create(preprocesses: [PreprocessType.LineThinning]);
        var name = DatabaseFixture.Unique("P");
        int methodId;
        using (var db = new VDatabaseService())
        {
            var method = Recipes.PreprocessMethodOf(db, PreprocessType.LineThinning);
            methodId = method.Id;
            var created = db.CreatePreprocessParameters(methodId, Recipes.Parameters(name));
            // New preprocess parameters come back user changeable.
            Assert.True(created.Single().IsUserChangeable);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var value = db.PreprocessParamValues.Single(v => v.Preprocess.ProcessId == recipe.ProcessId && v.PreprocessParameter.Name == name);
            Assert.Equal("10", value.Value);
            // The value is removed straight through the DbSet to leave a gap for the ensure call.
            db.PreprocessParamValues.Remove(value);
            db.SaveChanges();
        }

        using (var db = new VDatabaseService())
        {
            var method = db.PreprocessMethods.Include(m => m.PreprocessParameters).Single(m => m.Id == methodId);
            // True when the gap is filled; after saving, a second call finds nothing missing and
            // returns false.
            Assert.True(db.EnsurePreprocessParamValues(method, method.PreprocessParameters.ToList()));
            db.SaveChanges();
            Assert.False(db.EnsurePreprocessParamValues(method, method.PreprocessParameters.ToList()));
        }

        using (var db = new VDatabaseService())
        {
            var preprocess = db.Preprocesses.Include(p => p.PreprocessParamValues).ThenInclude(v => v.PreprocessParameter).Single(p => p.ProcessId == recipe.ProcessId);
            Assert.Contains(preprocess.PreprocessParamValues, v => v.PreprocessParameter.Name == name);
            // The preprocess ends with one value for each parameter of its method.
            Assert.Equal(preprocess.PreprocessParamValues.Count, db.PreprocessParameters.Count(p => p.PreprocessMethodid == methodId));
        }
    }
}
