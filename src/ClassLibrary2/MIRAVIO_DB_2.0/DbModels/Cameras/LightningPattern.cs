using System.ComponentModel.DataAnnotations.Schema;
using GALMEZA.CommonModels.Interfaces;

namespace GALMEZA.Vision.DB
{
    [Table("lightning_pattern")]

    public class LightningPattern : IKeyData
    {
        public LightningPattern()
        {

        }
        public int Id { get; set; }
        public int? Address { get; set; }
        public string Pattern { get; set; }
        public int LightningControlId { get; set; }

        public virtual LightningControl LightningControl { get; set; }
    }
}
