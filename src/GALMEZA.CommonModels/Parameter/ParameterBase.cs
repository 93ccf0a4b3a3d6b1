using System.Collections.Generic;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.Vision.DB;

namespace GALMEZA.CommonModels.Parameter
{
    /// <summary>
    /// A parameter definition that a caller builds to create method parameters.
    /// </summary>
    public class ParameterBase : IParameter
    {
        public string Name { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
        public string DefaultValue { get; set; }
        public string EnumSource { get; set; }
        public int Position { get; set; }
        public ParityType Parity { get; set; }
        public DataType DataType { get; set; }
        public bool IsJudgement { get; set; }
        public bool IsUserChangeable { get; set; }
        public IEnumerable<IParamValue> ParameterValues { get; set; }

        /// <summary>
        /// The value that a new value of <paramref name="parameter"/> starts with: its default value.
        /// </summary>
        public static string GetParameterInitialValue(IParameter parameter)
        {
            return parameter?.DefaultValue ?? string.Empty;
        }
    }
}
