using System.Resources;

namespace GALMEZA.Vision.DB.Properties
{
    /// <summary>
    /// The display texts of parameter names (Resource.resx).
    /// </summary>
    internal static class Resource
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("GALMEZA.Vision.DB.Properties.Resource", typeof(Resource).Assembly);
    }
}
