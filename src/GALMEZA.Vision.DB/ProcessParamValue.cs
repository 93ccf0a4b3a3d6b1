/*
 * Holds one step's value for one process parameter as a bindable row of process_param_value; the
 * context keys it by the step id and the parameter id together. Value, Details, VstepResult and
 * the unmapped selection properties raise change notifications through SetProperty, so a view
 * bound to them sees edits. Choosing an entry in SelectedEnumValue writes through to the stored
 * columns. Clone builds a new instance with the copy constructor, which copies the fields one by
 * one.
 */
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Extensions;
using GALMEZA.MVVM;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace GALMEZA.Vision.DB;

[Table("process_param_value")]
public class ProcessParamValue : BindableBase, IParamValue, IPropertyEditable, ICloneable
{
    #region Fields

    public string _value;
    private string _details;
    public Vstep _vstepResult;
    #endregion

    #region Properties

    [Column("Vstep_id")]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int VstepId { get; set; }

    [Column("Process_parameter_id")]
    [DatabaseGenerated(DatabaseGeneratedOption.None)]
    public int ProcessParameterId { get; set; }

    [Column("Color_id")]
    public int? DataId { get; set; }

    [Column("Vstep_result_id")]
    public int? VstepResultId { get; set; }
    [Required]
    [StringLength(400)]
    public string Value
    {
        get => _value;
        set => SetProperty(ref _value, value);
    }

    [Column("Is_editable")]
    public bool IsEditable { get; set; }

    [StringLength(400)]
    public string Details
    {
        get => _details;
        set => SetProperty(ref _details, value);
    }

    public virtual Vstep Vstep { get; set; }

    public virtual ProcessParameter ProcessParameter { get; set; }

    public virtual Color Color { get; set; }

    public virtual Vstep VstepResult
    {
        get => _vstepResult;
        set => SetProperty(ref _vstepResult, value);
    }
    #endregion
    #region Not Mapped Properties

    #region IParamSettings Properties
  
    /// <summary>
    /// Setting an IParameter that is not a ProcessParameter leaves ProcessParameter null, because
    /// of the as cast.
    /// </summary>
    [NotMapped]
    public IParameter ParameterKey
    {
        get => ProcessParameter;
        set => ProcessParameter = value as ProcessParameter;
    }
    #endregion

    [NotMapped]
    private GALMEZA.MVVM.ObjectWrapperModel _selectedEnumValue = null;

    [NotMapped]
    public GALMEZA.MVVM.ObjectWrapperModel SelectedEnumValue
    {
        get => _selectedEnumValue;
        set
        {
            SetProperty(ref _selectedEnumValue, value);

            // After the selection is stored, its Context decides which column changes. A byte such
            // as 5 becomes Value "5". A Color sets both the Color link and DataId. Any other
            // context, including a null selection, changes only the selection itself.
            switch (_selectedEnumValue?.Context)
            {
                case byte selectedByteValue:
                    Value = selectedByteValue.ToString();
                    break;
                case Color selectedColor:
                    Color = selectedColor;
                    DataId = selectedColor.Id;
                    break;
                default:
                    break;
            }
        }
    }

    [NotMapped]
    private object _customData = null;

    [NotMapped]
    public object CustomData
    {
        get => _customData;
        set => SetProperty(ref _customData, value);
    }

    #endregion

    #region Constructors
    /// <summary>
    /// A null value or details becomes an empty string, so the required Value column starts with a
    /// string.
    /// </summary>
    public ProcessParamValue(int vstepId, int processParamId, string value = null, string details = null, bool isEditable = true)
    {
        VstepId = vstepId;
        ProcessParameterId = processParamId;

        IsEditable = isEditable;

        Value = value ?? string.Empty;
        Details = details ?? string.Empty;
    }

    /// <summary>
    /// IsEditable stays false here, unlike the default of true in the constructor above.
    /// </summary>
    public ProcessParamValue()
    {
        Value = string.Empty;
        Details = string.Empty;
    }

    public ProcessParamValue(ProcessParamValue basedOn)
    {
        // A null source returns at once and leaves every property at its type default.
        if (basedOn == null) return;

        Value = basedOn.Value;
        Details = basedOn.Details;
        IsEditable = basedOn.IsEditable;
        DataId = basedOn.DataId;
        // Only the ids, the scalar fields and this Color copy carry over. The Vstep,
        // ProcessParameter and VstepResult navigations are not copied, and neither are the
        // unmapped selection and CustomData.
        Color = basedOn.Color.GetCopyOrDefault();

        VstepId = basedOn.VstepId;
        VstepResultId = basedOn.VstepResultId;
        ProcessParameterId = basedOn.ProcessParameterId;
    }
    #endregion

    public object Clone()
    {
        return new ProcessParamValue(this);
    }
}
