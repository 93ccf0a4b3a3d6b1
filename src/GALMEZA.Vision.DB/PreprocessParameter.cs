/*
 * Entity for the preprocess_parameter table describing one parameter of a preprocess method: its
 * name, data type, default and bounds kept as strings, parity, enum source, position and stored
 * values. An instance is built from any IParameter through the converting constructor, which
 * always marks it user-changeable. It can also be duplicated through Clone and the copy
 * constructor. As preprocess parameters never take part in judgement, IsJudgement is a constant
 * false.
 */
namespace GALMEZA.Vision.DB
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Linq;
    using CommonModels;
    using CommonModels.Interfaces;
    using Extensions;
    using MVVM;

    [Table("preprocess_parameter")]
    public class PreprocessParameter : IKeyData, INameData, ILocalizedParameter, IParameter, ICloneable
    {
        /// <summary>
        /// Gets/Sets delay time. When updating the value of parameter, wait for the specified delay time. 
        /// </summary>
        [NotMapped]
        public int Delay { get; set; } = 500;

        public PreprocessParameter()
        {
            PreprocessParamValues = new HashSet<PreprocessParamValue>();
        }

        public int Id { get; set; }

        /// <summary>
        /// Foreign key to the owning PreprocessMethod, stored in the Preprocess_method_id column.
        /// </summary>
        [Column("Preprocess_method_id")]
        public int PreprocessMethodid { get; set; }

        [Required, StringLength(64)]
        public string Name { get; set; }

        [Column("Data_type")]
        public DataType DataType { get; set; }

        /// <summary>
        /// Default, min and max are kept as strings of up to 64 characters whatever DataType says,
        /// so callers must parse them against DataType.
        /// </summary>
        [Required, StringLength(64), Column("Default_value")]
        public string DefaultValue { get; set; }

        [StringLength(64), Column("Min_value")]
        public string MinValue { get; set; }

        [StringLength(64), Column("Max_value")]
        public string MaxValue { get; set; }

        public ParityType Parity { get; set; }

        [Column("Is_user_changeable")]
        public bool IsUserChangeable { get; set; }

        [StringLength(64), Column("Enum_source")]
        public string EnumSource { get; set; }

        [Column("Position")]
        public int Position { get; set; }

        public virtual ICollection<PreprocessParamValue> PreprocessParamValues { get; set; }

        public virtual PreprocessMethod PreprocessMethod { get; set; }

        [NotMapped]
        public ObservableCollection<ObjectWrapperModel> DataSourceOptions { get; set; }

        /// <summary>
        /// This is a constant false and is not stored, because this table has no judgement column.
        /// </summary>
        [NotMapped]
        public bool IsJudgement => false;

        /// <summary>
        /// The values are exposed through IParameter as IParamValue without building a new
        /// collection.
        /// </summary>
        IEnumerable<IParamValue> IParameter.ParameterValues => PreprocessParamValues;

        [NotMapped]
        public string LocalizedName => Properties.Resource.ResourceManager.GetString(Name);

        /// <summary>
        /// The parameter is checked for null here because Initialize reads its members without
        /// checking.
        /// </summary>
        public PreprocessParameter(IParameter parameter, int preprocessMethodId, int newPreprocessParamIdx = -1) : this()
        {
            if (parameter == null)
                throw new System.ArgumentNullException(nameof(parameter));

            Initialize(parameter, preprocessMethodId, newPreprocessParamIdx); 
        }

        /// <summary>
        /// This constructor does not chain to this(). A null source therefore leaves
        /// PreprocessParamValues null, while Delay still gets 500 from its initializer.
        /// </summary>
        public PreprocessParameter( PreprocessParameter basedOn )
        {
            if (basedOn == null)
            {
                return;
            }

            Id = basedOn.Id;
            Name = basedOn.Name;
            DataType = basedOn.DataType;
            MinValue = basedOn.MinValue;
            MaxValue = basedOn.MaxValue;
            DefaultValue = basedOn.DefaultValue;
            Position = basedOn.Position;
            Parity = basedOn.Parity;
            EnumSource = basedOn.EnumSource;
            IsUserChangeable = basedOn.IsUserChangeable;
            PreprocessMethodid = basedOn.PreprocessMethodid;

            // ToList gives the copy its own value list. DataSourceOptions and the PreprocessMethod
            // navigation are not carried over.
            PreprocessParamValues = basedOn.PreprocessParamValues.GetCopy().ToList();
        }

        /// <summary>
        /// Initializes <see cref="PreprocessParameter"/> instance with the specified <see cref="IParameter"/> instance.
        /// </summary>
        /// <param name="parameter"><see cref="IParameter"/> instance to initialize this instance.</param>
        /// <param name="preprocessMethodId"></param>
        /// <param name="newParameterIdx"></param>
        private void Initialize( IParameter parameter, int preprocessMethodId, int newParameterIdx )
        {
            // Id is the passed index, -1 by default, and not the source's Id.
            Id = newParameterIdx;
            PreprocessMethodid = preprocessMethodId;
            Name = parameter.Name;
            MinValue = parameter.MinValue;
            MaxValue = parameter.MaxValue;
            DefaultValue = parameter.DefaultValue;
            // IsUserChangeable is set to true whatever the source parameter holds.
            IsUserChangeable = true;
            // A null EnumSource becomes an empty string. For example, a source with no enum source
            // stores "" rather than null.
            EnumSource = parameter?.EnumSource ?? string.Empty;
            Position = parameter.Position;
            SetParity( parameter.Parity );
            SetDataType( parameter.DataType );
        }

        /// <summary>
        /// Sets the parity of this parameter.
        /// </summary>
        public void SetParity( ParityType newParity )
        {
            Parity = newParity;
        }

        /// <summary>
        /// Sets the data type of this parameter.
        /// </summary>
        public void SetDataType( DataType newDataType )
        {
            DataType = newDataType;
        }

        public object Clone()
        {
            return new PreprocessParameter( this );
        }
    }
}
