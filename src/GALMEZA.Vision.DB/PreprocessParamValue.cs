namespace GALMEZA.Vision.DB
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using Extensions;
    using CommonModels.Interfaces;
    using MVVM;

    [Table( "preprocess_param_value" )]
    public class PreprocessParamValue : BindableBase, IParamValue, IPropertyEditable, ICloneable
    {
        public string _value;

        #region IParamValue Members

        /// <summary>
        /// Gets/Sets this parameter value's preprocess id
        /// </summary>
        [Column( "Preprocess_id" ), DatabaseGenerated( DatabaseGeneratedOption.None )]
        public int PreprocessId { get; set; }

        /// <summary>
        /// Gets/Sets this parameter value's corresponding preprocess parameter id
        /// </summary>
        [Column( "Preprocess_parameter_id" ), DatabaseGenerated( DatabaseGeneratedOption.None )]
        public int PreprocessParameterId { get; set; }

        /// <summary>
        /// Do not use this property directly. This property is used only for querying.
        /// </summary>
        [Column( "Color_id" )]
        public int? DataId { get; set; }

        /// <summary>
        /// Gets/Sets the preprocess parameter's value
        /// </summary>
        [Required, StringLength( 400 )]
        public string Value
        {
            get { return _value; }
            set { SetProperty( ref _value, value ); }
        }

        /// <summary>
        /// Foreign key relationships to a <see cref="Color"/> instance
        /// </summary>
        public virtual Color Color { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="PreprocessParameter"/> instance
        /// </summary>
        public virtual PreprocessParameter PreprocessParameter { get; set; }

        /// <summary>
        /// Foreign key relationships to a <see cref="Preprocess"/> instance
        /// </summary>
        public virtual Preprocess Preprocess { get; set; }

        #endregion IParamValue Members

        /// <summary>
        /// for a view
        /// </summary>
        [NotMapped]
        private ObjectWrapperModel _selectedEnumValue;

        [NotMapped]
        public ObjectWrapperModel SelectedEnumValue
        {
            get { return _selectedEnumValue; }
            set
            {
                SetProperty( ref _selectedEnumValue, value );

                if (_selectedEnumValue?.Context == null)
                {
                    return;
                }

                if (_selectedEnumValue.Context is byte)
                {
                    var converted = (byte)_selectedEnumValue.Context;

                    Value = converted.ToString();
                }

                if (_selectedEnumValue.Context is Color colorPart)
                {
                    Color = colorPart;
                    DataId = colorPart.Id;
                }
            }
        }

        [NotMapped]
        public object CustomData { get; set; }

        [NotMapped]
        public IParameter ParameterKey
        {
            get { return PreprocessParameter; }
            set { PreprocessParameter = value as PreprocessParameter; }
        }

        public PreprocessParamValue( int preprocessId, int preprocessParamId, string value = null )
        {
            PreprocessId = preprocessId;
            PreprocessParameterId = preprocessParamId;

            if (value == null)
            {
                Value = string.Empty;
                return;
            }

            Value = value;
        }

        /// <summary>
        /// Basic PreProcessparameter constructor
        /// </summary>
        public PreprocessParamValue()
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="basedOn"></param>
        public PreprocessParamValue( PreprocessParamValue basedOn )
        {
            if (basedOn is null)
            {
                return;
            }

            Value = basedOn.Value;
            DataId = basedOn.DataId;
            Color = basedOn.Color.GetCopyOrDefault();
            PreprocessId = basedOn.PreprocessId;
            PreprocessParameterId = basedOn.PreprocessParameterId;
        }

        public object Clone()
        {
            return new PreprocessParamValue( this );
        }
    }
}
