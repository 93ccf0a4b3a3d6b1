/*
 * Entity for the vmodel table that heads a tree: it holds processes, process groups and child
 * models, and always reports itself as a root node. Constructors build an empty instance, a named
 * new one, or a copy of another model, and Clone reuses the copy path. EmptyExplicitPathReferences
 * hands its work down to every process.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.Vision.DB.Models.DB.Mapped;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZA.Vision.DB
{
    [Table("vmodel")]
    public class Vmodel: IKeyData, INameData, ITreePositionable, ITreeGroupable, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Starts each navigation collection empty; both other constructors chain here, so their
        /// instances never begin with null collections.
        /// </summary>
        public Vmodel()
        {
            VmodelChildren = new HashSet<Vmodel>();
            Processes = new HashSet<Vprocess>();
            ProcessGroups = new HashSet<ProcessGroup>();
        }

        /// <summary>
        /// Id falls back to -1 when no index is given, CreateDate takes the local clock time and
        /// Position starts at 0.
        /// </summary>
        public Vmodel(string name, string description, int newModelIdx = -1)
           : this()
        {
            Name = name;
            Description = description;
            Id = newModelIdx;
            
            CreateDate = DateTime.Now;
            Position = 0;
        }

        /// <summary>
        /// Copies the scalar fields and the parent id, and fills Processes and VmodelChildren from
        /// GetCopy on the source's collections. VmodelParent is left unset, and ProcessGroups stays
        /// the empty set from the default constructor.
        /// </summary>
        public Vmodel(Vmodel basedOn)
            : this()
        {
            Id = basedOn.Id;
            Name = basedOn.Name;
            Description = basedOn.Description;
            CreateDate = basedOn.CreateDate;
            Position = basedOn.Position;
            
            Processes = basedOn.Processes.GetCopy().ToList();

            VmodelParentId = basedOn.VmodelParentId;
            VmodelChildren = basedOn.VmodelChildren.GetCopy().ToList();
        }

        #endregion

        /// <summary>
        /// Yields an empty sequence when the children are null or have no items, so callers can
        /// enumerate the result without checks.
        /// </summary>
        public IEnumerable<Vmodel> GetExistingReferences()
        {
            if (VmodelChildren is null || VmodelChildren.Count <= 0) return Enumerable.Empty<Vmodel>();

            return VmodelChildren;
        }

        /// <summary>
        /// Does nothing when Processes is null or empty.
        /// </summary>
        public void EmptyExplicitPathReferences()
        {
            if (Processes is null || !Processes.Any()) return;

            foreach (var p in Processes)
            {
                p.EmptyExplicitPathReferences();
            }
        }

        #region Cloneable & Copyable

        public object Clone()
        {
            return new Vmodel(this);
        }

        /// <summary>
        /// Nullable, so a model can be stored without a parent id.
        /// </summary>
        [Column("Vmodel_ref_id")]
        public int? VmodelParentId { get; set; }

        public int Id { get; set; }

        [Required]
        [StringLength(64)]
        public string Name { get; set; }

        [StringLength(300)]
        [Column("Description")]
        public string Description { get; set; }

        [Column("Create_date", TypeName = "datetime")]
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// This property is not mapped to the database, as it is not used in the database.
        /// Points to the position of the VMODEL in the TREE structure.
        /// </summary>
        [NotMapped]
        public int Position { get; set; }

        public virtual Vmodel VmodelParent { get; set; }
        public virtual ICollection<Vprocess> Processes { get; set; }
        public virtual ICollection<Vmodel> VmodelChildren { get; set; }
        public virtual ICollection<ProcessGroup> ProcessGroups { get; set; }
        #endregion

        #region ChildObject based implementation

        /// <summary>
        /// A Vmodel is a root whatever VmodelParentId holds, and ParentNode is null to match.
        /// </summary>
        public bool IsRootTreeNode => true;

        public ITreeGroupable ParentNode => null;

        #endregion
    }
}
