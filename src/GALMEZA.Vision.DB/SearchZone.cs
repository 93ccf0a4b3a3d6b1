/*
 * Describes one search zone of a step: its shape type, its position, an enabled flag and the
 * coordinates linked to it, stored in search_zone. A newly built zone starts enabled and not
 * dirty. A copy takes its coordinates from GetCopy into a new list rather than sharing the
 * source's collection.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZA.Vision.DB
{
    [Table("search_zone")]
    public  class SearchZone : IKeyData, ICloneable
    {
        public SearchZone()
        {
            Coordinates = new HashSet<Coordinate>();
        }

        public int Id { get; set; }

        [Column("Vstep_id")]
        public int VstepId { get; set; }

        [Column("Shape_type")]
        public ShapeType ShapeType { get; set; }

        public int Position { get; set; }

        [Column("Is_enabled")]
        public bool IsEnabled { get; set; }

        public virtual Vstep VStep { get; set; }

        public virtual ICollection<Coordinate> Coordinates { get; set; }

        [NotMapped]
        public bool IsDirty { get; set; }


        /// <summary>
        /// Id is -1 when no index is passed.
        /// </summary>
        public SearchZone(int vstepId, ShapeType type, int position, int newSearchZoneIdx = -1)
            : this()
        {
            Id = newSearchZoneIdx;
            ShapeType = type;
            Position = position;
            IsEnabled = true;
            IsDirty = false;
            VstepId = vstepId;
        }

        /// <summary>
        /// This constructor does not chain to the parameterless one. Coordinates becomes a List
        /// built from GetCopy, while VStep and IsDirty keep their defaults.
        /// </summary>
        public SearchZone(SearchZone basedOn)
        {
            Id = basedOn.Id;
            Position = basedOn.Position;
            IsEnabled = basedOn.IsEnabled;
            ShapeType = basedOn.ShapeType;
            VstepId = basedOn.VstepId;

            Coordinates = basedOn.Coordinates.GetCopy().ToList();
        }
        #region Cloneable

        public object Clone()
        {
            return new SearchZone(this);
        }

        #endregion

    }
}
