/*
 * Describes a vision method as a keyed record with an enum-typed kind and its parameters.
 */
namespace GALMEZA.Vision.DB.Interfaces;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.MVVM;

public interface IVisionMethod<TMethodTypeEnum> : IKeyData where TMethodTypeEnum : struct, Enum
{
    TMethodTypeEnum Type { get; }
    IEnumerable<IParameter> Parameters { get; }
}
