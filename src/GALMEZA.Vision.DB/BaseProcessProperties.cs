/*
 * Carries the settings a new process is created with: its tree position, method id and optional
 * camera, lighting and group ids. The constructor for capturing processes enables capture and
 * turns a null camera id list into an empty one. The path constructor disables capture and leaves
 * the device ids null. Both reject a negative position.
 */
using System.ComponentModel.DataAnnotations.Schema;
using GALMEZA.Vision.Interfaces;

namespace GALMEZA.Vision.DB
{
    public class BaseProcessProperties : IBaseProcessProperties
    {
        public string Path { get; set; }

        public int Position { get; set; }

        public int ProcessMethodId { get; set; }

        public IEnumerable<int> CameraIds { get; set; }

        public int? CameraControlId { get; set; } = null;

        public bool IsCaptureEnabled { get; set; } = false;

        public int? LightingControllerId { get; set; } = null;

        public int? LightingSceneId { get; set; } = null;

        public int? GroupId { get; set; } = null;

        /// <summary>
        /// Leaves CameraIds null and capture off; callers set the properties themselves.
        /// </summary>
        public BaseProcessProperties()
        {
        }

        public BaseProcessProperties(int position, int processMethodId, int? cameraControlId = null, IEnumerable<int> cameraIds = null, int? lightingControllerId = null, 
            int? lightingSceneId = null, int? groupId = null)
        {
            ValidatePosition(position);

            IsCaptureEnabled = true;
            
            Position = position;
            // Null becomes an empty sequence, so readers can enumerate it without a null check.
            CameraIds = cameraIds ?? Enumerable.Empty<int>();
            ProcessMethodId = processMethodId;
            CameraControlId = cameraControlId;
            LightingControllerId = lightingControllerId;
            LightingSceneId = lightingSceneId;
            GroupId = groupId;
        }

        /// <summary>
        /// Used for image preprocesses that only call preprocessing methods
        /// </summary>
        /// <param name="position"> Hierarchical tree position. </param>
        /// <param name="processMethodId"> Desired, vision process method id. </param>
        public BaseProcessProperties(int position, int processMethodId, string path)
        {
            ValidatePosition(position);

            IsCaptureEnabled = false;
            Path = path;
            Position = position;
            ProcessMethodId = processMethodId;
        }

        private static void ValidatePosition(int position)
        {
            // Zero is allowed; -1 throws ArgumentOutOfRangeException.
            ArgumentOutOfRangeException.ThrowIfNegative(position);
        }
    }
}
