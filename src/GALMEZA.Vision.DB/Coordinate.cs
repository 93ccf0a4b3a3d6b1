/*
 * Stores one point of a search zone: X and Y, optional radii R1 and R2, optional start and end
 * angles, and an ordering Position. Constructors build it from a bare PointD, from another
 * coordinate retargeted to a given zone, or as a full copy for Clone. The first two share
 * AssignBasicProperties for Id, X, Y and SearchZoneId. ApplyRounding, CopyPosition and ToString
 * then work on the geometric values.
 */
using GALMEZA.CommonModels.Geometry;
using GALMEZA.CommonModels.Interfaces;
using System;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("coordinate")]
    public class Coordinate : IKeyData, System.ICloneable
    {
        //Database first
        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Search_zone_id")]
        public int SearchZoneId { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double? R1 { get; set; }

        public double? R2 { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Position")]
        public int Position { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Theta_start")]
        public double? ThetaStart { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Column("Theta_end")]
        public double? ThetaEnd { get; set; }

        //Navigation property
        public virtual SearchZone SearchZone { get; set; }

        public Coordinate() { }

        /// <summary>
        /// Only X, Y, the zone, Id and Position are set; the radii and angles stay null.
        /// </summary>
        public Coordinate(PointD refPoint, int searchZoneId, int coordIdx = -1, int position = 0)
        {
            AssignBasicProperties(refPoint, coordIdx, searchZoneId);
            Position = position;
        }

        /// <summary>
        /// Copies geometry and Position but takes Id and the zone from the arguments; when
        /// includeSearchZone is true, the source's SearchZone and SearchZoneId replace the
        /// searchZoneId argument.
        /// </summary>
        public Coordinate(Coordinate coordRef, int searchZoneId, int coordIdx = -1, bool includeSearchZone = false)
        {
            AssignBasicProperties(new PointD(coordRef.X, coordRef.Y), coordIdx, searchZoneId);
            R1 = coordRef.R1;
            R2 = coordRef.R2;
            ThetaStart = coordRef.ThetaStart;
            ThetaEnd = coordRef.ThetaEnd;
            Position = coordRef.Position;

            if (includeSearchZone)
            {
                SearchZone = coordRef.SearchZone;
                SearchZoneId = coordRef.SearchZoneId;
            }
        }

        /// <summary>
        /// Keeps the source Id and SearchZoneId but not the SearchZone navigation object.
        /// </summary>
        public Coordinate(Coordinate basedOn)
        {
            Id = basedOn.Id;
            X = basedOn.X;
            Y = basedOn.Y;
            R1 = basedOn.R1;
            R2 = basedOn.R2;
            Position = basedOn.Position;
            ThetaEnd = basedOn.ThetaEnd;
            ThetaStart = basedOn.ThetaStart;
            SearchZoneId = basedOn.SearchZoneId;
        }

        private void AssignBasicProperties(PointD coordRef, int coordIdx, int searchZoneId)
        {
            Id = coordIdx;
            X = coordRef.X;
            Y = coordRef.Y;
            SearchZoneId = searchZoneId;
        }

        /// <summary>
        /// Rounds each value with Math.Round's default midpoint-to-even rule and skips null
        /// optionals; for example, 0.125 with 2 decimals becomes 0.12.
        /// </summary>
        public void ApplyRounding(int decimals)
        {
            X = Math.Round(X, decimals);
            Y = Math.Round(Y, decimals);
            if (ThetaStart != null)
                ThetaStart = Math.Round((double)ThetaStart, decimals);
            if (ThetaEnd != null)
                ThetaEnd = Math.Round((double)ThetaEnd, decimals);
            if (R1 != null)
                R1 = Math.Round((double)R1, decimals);
            if (R2 != null)
                R2 = Math.Round((double)R2, decimals);
        }

        /// <summary>
        /// Copies only the geometry; Id, Position and the zone link stay as they were.
        /// </summary>
        public void CopyPosition(Coordinate source)
        {
            X = source.X;
            Y = source.Y;
            R1 = source.R1;
            R2 = source.R2;
            ThetaEnd = source.ThetaEnd;
            ThetaStart = source.ThetaStart;
        }

        public PointD GetPoint() => new(X, Y);

        public object Clone() => new Coordinate(this);

        /// <summary>
        /// Rounds to 4 decimals for display only and writes null for missing optionals; for
        /// example, X 1.234567 shows as X=1.2346.
        /// </summary>
        public override string ToString()
        {
            var r1 = (R1 == null) ? "null" : $"{Math.Round((double)R1, 4)}";
            var r2 = (R2 == null) ? "null" : $"{Math.Round((double)R2, 4)}";
            var ts = (ThetaStart == null) ? "null" : $"{Math.Round((double)ThetaStart, 4)}";
            var te = (ThetaEnd == null) ? "null" : $"{Math.Round((double)ThetaEnd, 4)}";
            return $"X={Math.Round(X, 4)}, Y={Math.Round(Y, 4)}, R1={r1}, R2={r2}, TS={ts}, TE={te}, Pos={Position}";
        }
    }
}
