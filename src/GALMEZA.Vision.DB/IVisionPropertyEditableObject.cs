/*
 * Declares what an editable vision object exposes: its process, parameter values, cameras,
 * optional preset and lighting ids, and a way to add or remove cameras.
 */
namespace GALMEZA.Vision.DB;

using System.Collections.Generic;
using GALMEZA.CommonModels.Interfaces;
using GALMEZA.MVVM;

public interface IVisionPropertyEditableObject
{
    Vprocess Process { get; }

    IEnumerable<IParamValue> Parameters { get; }

    IEnumerable<Camera> CameraSet { get; }

    int? PresetId { get; }
    int? LightingSceneId { get; }
    int? LightingControllerId { get; }

    /// <summary>
    /// The interface changes the camera set only through these two methods, each returning a bool.
    /// </summary>
    bool AddCamera(Camera newCamera);

    bool RemoveCamera(Camera cameraToDelete);
}
