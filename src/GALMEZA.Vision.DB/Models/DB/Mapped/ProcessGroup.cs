/*
 * Maps a process_group row, linking one vmodel to its processes; its position is stored, while its
 * tree parent is kept only in memory.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GALMEZA.CommonModels.Interfaces;

namespace GALMEZA.Vision.DB.Models.DB.Mapped;

[Table("process_group")]
public class ProcessGroup : ITreePositionable, ITreeGroupable
{
    public int Id { get; set; }

    [Column("vmodel_id")]
    public int VmodelId { get; set; }

    [Required]
    [StringLength(128)]
    [Column("Name")]
    public string Name { get; set; }

    [Column("position")]
    public int Position { get; set; } = 0;

    public virtual Vmodel Vmodel { get; set; }

    /// <summary>
    /// Starts empty rather than null, so processes can be added to a new group directly.
    /// </summary>
    public virtual ICollection<Vprocess> Processes { get; set; } = new HashSet<Vprocess>();


    #region ITreeGroupable members implementation
    /// <summary>
    /// A group is never a tree root.
    /// </summary>
    [NotMapped]
    public bool IsRootTreeNode => false;

    [NotMapped]
    public ITreeGroupable ParentNode { get; set; }
    #endregion
}
