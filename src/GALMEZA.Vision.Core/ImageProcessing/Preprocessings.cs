namespace GALMEZA.Vision.Core.ImageProcessing;

using System.Runtime.CompilerServices;

public enum DataOutsideRoiCondition
{
    Untouched = 0,   // We leave the pixels covered by the filter mask as they are
    Filtered = 1,    // We apply the filter within the entire preprocessing ROI
    Cropped = 2,     // We crop to filter
}

public enum ReferenceCropMode
{
    None = 0,
    UseInnerRoi = 1,
    UseNormalRoi = 2
}

public enum RoiToMaskType : byte
{
    Rectangle = 0,
    Annulus = 1, // donut
}
