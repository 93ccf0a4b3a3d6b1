/*
 * Declares the Entity Framework Core contract for vision data, with one DbSet per mapped entity.
 * It covers cameras and camera controls, colors, coordinates, preprocesses and processes with
 * their methods, parameters and parameter values, search zones, models, steps and process groups.
 * It also inherits the base context interfaces, so consumers use this single abstraction.
 */
namespace GALMEZA.Vision.DB.Interfaces;

using System.Data.Common;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Databases.Interfaces;
using GALMEZA.Vision.DB.Models.DB.Mapped;
using Microsoft.EntityFrameworkCore;

/// <summary>
/// Database interface for accessing vision application data including cameras, processes, and vision models.
/// </summary>
public interface IVDatabaseService : IDbContextBase, IBasicContext
{
    DbSet<Camera> Cameras { get; set; }

    DbSet<CameraControl> CameraControls { get; set; }

    DbSet<Color> Colors { get; set; }

    DbSet<Coordinate> Coordinates { get; set; }

    DbSet<Preprocess> Preprocesses { get; set; }

    DbSet<PreprocessParamValue> PreprocessParamValues { get; set; }

    DbSet<PreprocessParameter> PreprocessParameters { get; set; }

    DbSet<PreprocessMethod> PreprocessMethods { get; set; }

    /// <summary>
    /// The Vprocess entity is exposed as Processes, so the set name differs from its type name.
    /// </summary>
    DbSet<Vprocess> Processes { get; set; }

    DbSet<ProcessParamValue> ProcessParamValues { get; set; }

    DbSet<ProcessParameter> ProcessParameters { get; set; }

    DbSet<ProcessMethod> ProcessMethods { get; set; }

    DbSet<SearchZone> SearchZones { get; set; }

    DbSet<Vmodel> Vmodels { get; set; }

    DbSet<Vstep> Vsteps { get; set; }

    DbSet<ProcessGroup> ProcessGroups { get; set; }
}
