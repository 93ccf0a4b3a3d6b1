/*
 * Lists process group kinds on a byte base, running from MachineLearning at 0 to Others at 7.
 */
namespace GALMEZA.Vision.DB;

using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

public enum ProcessGroupType : byte
{
    MachineLearning,
    TemplateMatching,
    BlobDetection,
    EdgeDetection,
    LineDetection,
    ColorFiltering,
    FeatureMatching,
    Others
}
