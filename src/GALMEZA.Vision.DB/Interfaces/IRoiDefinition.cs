namespace GALMEZA.Vision.DB.Interfaces;

using System;
using System.Collections.Generic;
using System.Drawing;
using GALMEZA.CommonModels.Geometry;

/// <summary>
/// Represents the geometry of a Region of Interest regardless of its shape type.
/// </summary>
public interface IRoiDefinition : ICloneable
{
    int Id { get; }
    ShapeType RoiType { get; }

    /// <summary>
    /// Indicates whether this region serves as the primary coordinate reference frame.
    /// </summary>
    bool IsReferenceRoi { get; }

    IRoiDefinition ToLocalDefinition();

    IEnumerable<Coordinate> ToDbCoordinates();

    IEnumerable<PointD> ToPolygonCoordinates();

    Rectangle ToIntegerEnclosingRectangle();
}
