/*
 * Defines the data entity for one row of the lighting_pattern table. Id, Address and Pattern raise
 * change notifications through SetProperty from BindableBase. A pattern refers to its owning scene
 * through both the LightingSceneId key and the LightingScene navigation property. Clone wraps the
 * copy constructor.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.MVVM;
using System;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("lighting_pattern")]
    public class LightingPattern :
        BindableBase,
        IVisionLightingPattern,
        ICloneable
    {
        private int _id;
        private int? _address;
        private string _pattern;

        public const char PatternDelimiter = ' ';
        public const int PatternValueCount = 8;

        public LightingPattern()
        {
        }

        public int Id { get => _id; set { SetProperty(ref _id, value); } } //Database first

        public int? Address { get => _address; set { SetProperty(ref _address, value); } }

        /// <summary>
        /// The StringLength attribute caps the stored pattern text at 45 characters.
        /// </summary>
        [System.ComponentModel.DataAnnotations.StringLength(45)]
        public string Pattern { get => _pattern; set { SetProperty(ref _pattern, value); } }

        [System.ComponentModel.DataAnnotations.Schema.Column("Lighting_scene_Id")]
        public int LightingSceneId { get; set; } //Database first

        public virtual LightingScene LightingScene { get; set; }

        /// <summary>
        /// Id falls back to -1 when no index is passed. For example, new LightingPattern(p, 3)
        /// gives Id -1, Address null and LightingSceneId 3.
        /// </summary>
        public LightingPattern(string pattern, int sceneId, int? address = null, int patternIdx = -1) : this()
        {
            Address = address;
            LightingSceneId = sceneId;
            Pattern = pattern;
            Id = patternIdx;
        }

        /// <summary>
        /// Copies the scalar fields and the scene key but not the LightingScene navigation, so the
        /// copy names its scene only by id.
        /// </summary>
        public LightingPattern(LightingPattern basedOn)
        {
            if (basedOn == null)
                throw new ArgumentNullException(nameof(basedOn));

            Id = basedOn.Id;
            Address = basedOn.Address;
            LightingSceneId = basedOn.LightingSceneId;
            Pattern = basedOn.Pattern;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2201:Do not raise reserved exception types", Justification = "<Pending>")]
        public object Clone() => new LightingPattern(this);
    }
}
