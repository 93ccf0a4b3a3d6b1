/*
 * Defines the data entity for the lighting_scene table: a named scene that holds its pattern
 * presets and the Vprocess records that use it. Constructors that chain to the default one start
 * with both collections empty rather than null. The explicit IVisionLightingScene.Presets member
 * returns the same Presets collection as the interface type.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.MVVM;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GALMEZA.Vision.DB
{
    [System.ComponentModel.DataAnnotations.Schema.Table("lighting_scene")]
    public class LightingScene :
        BindableBase,
        IVisionLightingScene
    {
        private int _id;
        private string _name;

        public LightingScene()
        {
            Processes = new ObservableCollection<Vprocess>();
            Presets = new ObservableCollection<LightingPattern>();
        }
        public int Id { get => _id; set { SetProperty(ref _id, value); } } //Database first

        [System.ComponentModel.DataAnnotations.StringLength(64)]
        public string Name { get => _name; set { SetProperty(ref _name, value); } }

        public virtual ObservableCollection<Vprocess> Processes { get; set; }

        public virtual ObservableCollection<LightingPattern> Presets { get; set; }

        /// <summary>
        /// Fixed at true for every scene; nothing here can change it.
        /// </summary>
        public bool ArePercentageValues => true;

        IEnumerable<IVisionLightingPattern> IVisionLightingScene.Presets => Presets;

        public LightingScene(string name, int newSceneIdx = -1) : this()
        {
            Id = newSceneIdx;
            Name = name;
        }

        /// <summary>
        /// Chains to this(), so Processes stays a new empty collection on the copy. A null basedOn
        /// throws NullReferenceException at the first read of Id.
        /// </summary>
        public LightingScene(LightingScene basedOn) : this()
        {
            Id = basedOn.Id;
            Name = basedOn.Name;
            // Presets is replaced with a new collection built from basedOn.Presets.GetCopy(), so
            // adding or removing presets on the copy does not change the source's list.
            Presets = new ObservableCollection<LightingPattern>(basedOn.Presets.GetCopy());
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2201:Do not raise reserved exception types", Justification = "<Pending>")]
        public object Clone() => new LightingScene(this);
    }
}
