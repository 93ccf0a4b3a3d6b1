namespace GALMEZA.CommonModels.Geometry
{
    /// <summary>
    /// A point with double precision coordinates.
    /// </summary>
    public readonly struct PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
