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
