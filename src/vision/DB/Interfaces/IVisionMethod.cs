using System.Collections.Generic;
using GALMEZA.CommonModels.Interfaces;

namespace GALMEZA.Vision.DB.Interfaces
{
    public interface IVisionMethod : IKeyData
    {
        int Type { get; }
        IEnumerable<IParameter> Parameters { get; }
    }
}
