using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZA.Vision.DB.Models.DB.Mapped
{
    /// <summary>
    /// يمثل جدول process_group
    /// </summary>
    [Table("process_group")]
    public class ProcessGroups
    {
        public int Id { get; set; }

        /// <summary>
        /// المفتاح الخارجي لجدول vmodels
        /// </summary>
        [Column("vmodel_id")]
        public int VmodelId { get; set; }

        /// <summary>
        /// اسم المجموعة
        /// </summary>
        [Required]
        [StringLength(128)]
        [Column("Name")]
        public string Name { get; set; } = null!;

        /// <summary>
        /// الترتيب
        /// </summary>
        [Column("position")]
        public int Position { get; set; }


        // =================================================== العلاقات

        /// <summary>
        /// المرجع إلى الـ VModel التابع لها
        /// </summary>
        public virtual Vmodel Vmodel { get; set; } = null!;

        /// <summary>
        /// قائمة العمليات التابعة لهذه المجموعة
        /// </summary>
        public virtual ICollection<Vprocess> Processes { get; set; } = new HashSet<Vprocess>();
    }
}
