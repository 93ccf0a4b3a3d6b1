/*
 * Represents a named RGB color row, with one byte (0 to 255) per channel, that process and
 * preprocess parameter values refer to; ToString shows the name and Clone copies through a
 * dedicated constructor.
 */
using GALMEZA.CommonModels.Interfaces;
using System.Collections.Generic;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("color")]
    public class Color : IKeyData, INameData, System.ICloneable
    {
        public Color()
        {
            ProcessParamValues = new HashSet<ProcessParamValue>();
            PreprocessParamValues = new HashSet<PreprocessParamValue>();
        }

        /// <summary>
        /// Arguments come in red, green, blue order; Id defaults to -1.
        /// </summary>
        public Color(string name, byte red, byte green, byte blue, int newColorIdx = -1) : this()
        {
            Id = newColorIdx;
            Name = name;
            Red = red;
            Blue = blue;
            Green = green;
        }

        /// <summary>
        /// Copies Id, name and channels only; it does not chain to this(), so both parameter-value
        /// collections are left unset on the copy.
        /// </summary>
        public Color(Color basedOn)
        {
            Id = basedOn.Id;
            Name = basedOn.Name;
            Red = basedOn.Red;
            Blue = basedOn.Blue;
            Green = basedOn.Green;
        }

        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.StringLength(45)]
        [System.ComponentModel.DataAnnotations.Required]
        public string Name { get; set; }

        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }

        public virtual ICollection<PreprocessParamValue> PreprocessParamValues { get; set; }

        public virtual ICollection<ProcessParamValue> ProcessParamValues { get; set; }

        /// <summary>
        /// Falls back to the type name when Name is null.
        /// </summary>
        public override string ToString() => Name ?? base.ToString();

        public object Clone() => new Color(this);
    }
}
