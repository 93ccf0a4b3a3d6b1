/*
 * Entity for the process_parameter table describing one parameter of a process method: its name,
 * data type, bounds and default kept as strings, parity, enum source, position, judgement flag and
 * stored values. It can be built from any IParameter, which copies both the judgement and
 * user-changeable flags from the source. It can also be duplicated with Clone through the copy
 * constructor. Delay and DataSourceOptions are not stored in the table.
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

    [Table( "process_parameter" )]
    public class ProcessParameter : IKeyData, INameData, ILocalizedParameter, IParameter, IJudgementParameter, ICloneable
    {
        /// <summary>
        /// Gets/Sets delay time. When updating the value of parameter, wait for the specified delay time. 
        /// </summary>
        [NotMapped]
        public int Delay { get; set; } = 500;

        public ProcessParameter()
        {
            ProcessParamValues = new HashSet<ProcessParamValue>();
        }

        public int Id { get; set; }

        /// <summary>
        /// Foreign key to the owning ProcessMethod, stored in the Process_method_id column.
        /// </summary>
        [Column( "Process_method_id" )]
        public int ProcessMethodId { get; set; }

        [Required, StringLength( 64 )]
        public string Name { get; set; }

        [Column( "Data_type" )]
        public DataType DataType { get; set; }

        /// <summary>
        /// Default, min and max are strings of up to 64 characters, so callers must parse them
        /// according to DataType.
        /// </summary>
        [Required, StringLength( 64 ), Column( "Default_value" )]
        public string DefaultValue { get; set; }

        [StringLength( 64 ), Column( "Min_value" )]
        public string MinValue { get; set; }

        [StringLength( 64 ), Column( "Max_value" )]
        public string MaxValue { get; set; }

        public ParityType Parity { get; set; }

        [Column( "Is_user_changeable" )]
        public bool IsUserChangeable { get; set; }

        /// <summary>
        /// Unlike the preprocess parameter, the judgement flag here is a stored column and is
        /// copied in both constructors.
        /// </summary>
        [Column( "Is_judgement" )]
        public bool IsJudgement { get; set; }

        [StringLength( 64 ), Column( "Enum_source" )]
        public string EnumSource { get; set; }

        [Column( "Position" )]
        public int Position { get; set; }

        public virtual ICollection<ProcessParamValue> ProcessParamValues { get; set; }

        public virtual ProcessMethod ProcessMethod { get; set; }

        [NotMapped]
        public ObservableCollection<ObjectWrapperModel> DataSourceOptions { get; set; }

        [NotMapped]
        public string LocalizedName => Properties.Resource.ResourceManager.GetString( Name );

        /// <summary>
        /// The values are exposed through IParameter as IParamValue without copying the collection.
        /// </summary>
        IEnumerable<IParamValue> IParameter.ParameterValues => ProcessParamValues;

        public ProcessParameter( IParameter parameter, int processMethodId, int newProcessParamIdx = -1 ) : this()
        {
            // The null check has to happen here because Initialize dereferences the parameter
            // directly.
            if (parameter == null)
                throw new ArgumentNullException( nameof( parameter ) );

            Initialize( parameter, processMethodId, newProcessParamIdx );
        }

        /// <summary>
        /// This constructor does not chain to this(), so a null source leaves ProcessParamValues
        /// null and every other member at its default, except Delay, which is 500.
        /// </summary>
        public ProcessParameter( ProcessParameter basedOn )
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
            Parity = basedOn.Parity;
            EnumSource = basedOn.EnumSource;
            Position = basedOn.Position;
            IsJudgement = basedOn.IsJudgement;
            IsUserChangeable = basedOn.IsUserChangeable;
            ProcessMethodId = basedOn.ProcessMethodId;
            // ToList gives the copy a separate list. DataSourceOptions and the ProcessMethod
            // navigation are left unset.
            ProcessParamValues = basedOn.ProcessParamValues.GetCopy().ToList();
        }

        /// <summary>
        /// Initializes <see cref="ProcessParameter"/> instance with the specified <see cref="IParameter"/> instance.
        /// </summary>
        /// <param name="parameter"><see cref="IParameter"/> instance to initialize this instance.</param>
        /// <param name="processMethodId"></param>
        /// <param name="newParameterIdx"></param>
        private void Initialize( IParameter parameter, int processMethodId, int newParameterIdx )
        {
            // Id comes from the caller's index, -1 by default, and not from the source parameter.
            Id = newParameterIdx;
            Name = parameter.Name;
            ProcessMethodId = processMethodId;
            MinValue = parameter.MinValue;
            MaxValue = parameter.MaxValue;
            DefaultValue = parameter.DefaultValue;
            IsJudgement = parameter.IsJudgement;
            // Unlike PreprocessParameter, which always sets true, this keeps the source's
            // user-changeable flag.
            IsUserChangeable = parameter.IsUserChangeable;
            Position = parameter.Position;
            // A null EnumSource is stored as an empty string.
            EnumSource = parameter?.EnumSource ?? string.Empty;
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
            // The clone is built through the copy constructor, so it shares no value list with
            // this instance.
            return new ProcessParameter( this );
        }
    }
}
