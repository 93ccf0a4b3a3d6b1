using System.Collections.Generic;
using GALMEZA.Vision.DB;

namespace GALMEZA.CommonModels.Interfaces
{
    /// <summary>
    /// An object stored under an integer key.
    /// </summary>
    public interface IKeyData
    {
        int Id { get; }
    }

    /// <summary>
    /// An object that carries a name.
    /// </summary>
    public interface INameData
    {
        string Name { get; set; }
    }

    /// <summary>
    /// A node of the recipe tree.
    /// </summary>
    public interface ITreeGroupable
    {
        bool IsRootTreeNode { get; }

        ITreeGroupable ParentNode { get; }
    }

    public interface ITreePositionable
    {
    }

    public interface IPositionable
    {
    }

    public interface IPropertyEditable
    {
    }

    public interface IParamValue
    {
    }

    public interface ILocalizedParameter
    {
    }

    public interface IJudgementParameter
    {
    }

    /// <summary>
    /// The definition of a method parameter.
    /// </summary>
    public interface IParameter
    {
        string Name { get; }
        string MinValue { get; }
        string MaxValue { get; }
        string DefaultValue { get; }
        string EnumSource { get; }
        int Position { get; }
        ParityType Parity { get; }
        DataType DataType { get; }
        bool IsJudgement { get; }
        bool IsUserChangeable { get; }
        IEnumerable<IParamValue> ParameterValues { get; }
    }

    public interface IVisionLightingDeviceDefinition : INameData
    {
    }

    public interface IVisionLightingPattern
    {
    }

    public interface IVisionLightingScene : INameData
    {
        IEnumerable<IVisionLightingPattern> Presets { get; }
    }
}
