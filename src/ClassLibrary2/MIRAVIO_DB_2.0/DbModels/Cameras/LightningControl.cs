using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using GALMEZA.CommonModels.Interfaces;

namespace GALMEZA.Vision.DB
{
    [Table("lightning_control")]
    public class LightningControl : IKeyData
    {
        public LightningControl()
        {
            LightningPatterns = new HashSet<LightningPattern>();
            Processes = new HashSet<Vprocess>();
        }
        public int Id { get; set; }

        [StringLength(64)]
        public string Name { get; set; }
        public virtual ICollection<Vprocess> Processes { get; set; }
        public virtual ICollection<LightningPattern> LightningPatterns { get; set; }
    }
}
