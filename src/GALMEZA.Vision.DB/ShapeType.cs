/*
 * Lists shape kinds with explicit values, from Point at 0 to Polygon at 5.
 */
namespace GALMEZA.Vision.DB;

public enum ShapeType
{
    Point = 0,
    Rectangle = 1,
    Annulus = 2,
    DualRectangle = 3,
    Circle = 4,
    Polygon = 5,
}
