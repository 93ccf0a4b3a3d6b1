/*
 * Entity for the preprocess_method table that pairs a PreprocessType with its parameter rows and
 * the preprocess rows that use it. The type constructor starts both collections as empty sets.
 * Clone goes through the copy constructor, which carries over Id, Type and a new list of copied
 * parameters.
 */
namespace GALMEZA.Vision.DB
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using CommonModels.Interfaces;
    using Extensions;
    using Interfaces;
    using MVVM;

    [Table( "preprocess_method" )]
    public class PreprocessMethod : IVisionMethod<PreprocessType>, IKeyData, ICloneable
    {
        public PreprocessMethod()
        {
            Preprocesses = new HashSet<Preprocess>();
            PreprocessParameters = new HashSet<PreprocessParameter>();
        }
        public int Id { get; set; }
        public PreprocessType Type { get; set; }

        public virtual ICollection<Preprocess> Preprocesses { get; set; }

        public virtual ICollection<PreprocessParameter> PreprocessParameters { get; set; }

        #region IParameterParent Members

        /// <summary>
        /// Gets the parameters which belongs to this method instance.
        /// </summary>
        public IEnumerable<IParameter> Parameters => PreprocessParameters;

        #endregion

        /// <summary>
        /// Id is -1 unless an index is passed. Chaining to this() gives both collections empty
        /// sets.
        /// </summary>
        public PreprocessMethod( PreprocessType preProcessMethodType, int newPreprocessTypeIdx = -1 ) : this()
        {
            Id = newPreprocessTypeIdx;
            Type = preProcessMethodType;
        }

        public PreprocessMethod( PreprocessMethod basedOn )
        {
            // A null source leaves Id at 0, Type at its default and both collections null, because
            // this constructor does not chain to this().
            if (basedOn == null)
            {
                return;
            }

            Id = basedOn.Id;
            Type = basedOn.Type;
            // ToList gives the clone its own list, so adding or removing parameters on one object
            // leaves the other's collection unchanged. Preprocesses is left unset.
            PreprocessParameters = basedOn.PreprocessParameters.GetCopy().ToList();
        }

        public object Clone()
        {
            return new PreprocessMethod( this );
        }
    }
}
