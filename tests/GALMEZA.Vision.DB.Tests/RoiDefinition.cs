/*
 * Test IRoiDefinition for an axis-aligned rectangle with the given corner, width and height. It
 * has id 0 and is never a reference region.
 */
using System.Drawing;
using GALMEZA.CommonModels.Geometry;
using GALMEZA.Vision.DB.Interfaces;

namespace GALMEZA.Vision.DB.Tests;

/// <summary>
/// A rectangle region as a caller (the vision core) hands it to the service.
/// </summary>
public sealed class RectangleRoi(double x, double y, double width, double height) : IRoiDefinition
{
    public int Id => 0;

    public ShapeType RoiType => ShapeType.Rectangle;

    public bool IsReferenceRoi => false;

    public IRoiDefinition ToLocalDefinition() => this;

    /// <summary>
    /// Stored as two corners: (1, 2, 3, 4) gives (1, 2) at position 0 and (4, 6) at position 1.
    /// </summary>
    public IEnumerable<Coordinate> ToDbCoordinates() =>
    [
        new Coordinate { X = x, Y = y, Position = 0 },
        new Coordinate { X = x + width, Y = y + height, Position = 1 },
    ];

    public IEnumerable<PointD> ToPolygonCoordinates() => [new(x, y), new(x + width, y), new(x + width, y + height), new(x, y + height)];

    /// <summary>
    /// The left and top are cast to int and the right and bottom are rounded up, so x 1.5 with
    /// width 2 spans 1 to 4.
    /// </summary>
    public Rectangle ToIntegerEnclosingRectangle() => Rectangle.FromLTRB((int)x, (int)y, (int)Math.Ceiling(x + width), (int)Math.Ceiling(y + height));

    public object Clone() => new RectangleRoi(x, y, width, height);
}
