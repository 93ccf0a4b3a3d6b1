/*
 * Declares settable settings common to processes: path, position, method id, capture flag,
 * optional control, lighting and group ids, and camera ids.
 */
namespace GALMEZA.Vision.Interfaces;

using System.Collections.Generic;

public interface IBaseProcessProperties
{
    string Path { get; set; }

    int Position { get; set; }

    int ProcessMethodId { get; set; }

    bool IsCaptureEnabled { get; set; }

    int? CameraControlId { get; set; }

    int? LightingControllerId { get; set; }

    int? LightingSceneId { get; set; }

    int? GroupId { get; set; }

    IEnumerable<int> CameraIds { get; set; }
}
