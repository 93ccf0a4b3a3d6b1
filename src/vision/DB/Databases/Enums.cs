namespace GALMEZA.Vision.DB
{
    /// <summary>
    /// This is a list of all available Preprocessing methods.
    /// </summary>
    public enum PreProcessMethod : byte
    {
        None = 0,
        ExtractPlane = 1,
        GrayScale = 2,
        Binarize = 3,
        BCG = 4,
        Blur = 5,
        Morphological = 6,
        Bitwise = 7,
        Comparison = 8,
        MathOperation = 9,
        AdvancedMorphological = 10,
        EdgeDetection = 11,
        ImageTransform = 12,
        SharpenImage = 13,
        HistEqualization = 14,
        BCGPerChannel = 15,
        ColorThreshold = 16,
        GrayThreshold = 17,
        Thinning = 18,
        NiBlackThreshold = 19,
        BCGLegacy = 20,
        BCGPerChannelLegacy = 21,

        MethodCount
    }
}

namespace GALMEZA.Vision.Models
{
    /// <summary>
    /// This is a list of all available process methods.
    /// </summary>
    public enum ProcessType : byte
    {
        TemplateMatch = 0,
        GetBlobCount = 1,
        HoughTransform = 2,
        GetBlobColor = 3,
        GetBlobInfo = 4,
        GetBlobIntensity = 5,
        ChessboardTilesCount = 6,
        TextRecognition = 7,
        GetPointerAngle = 8,
        FiducialAngledTemplateMatch = 9,

        // special cases
        GetCenterLine = 10,

        MethodCount
    }
}
