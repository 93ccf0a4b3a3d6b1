/*
 * Carries the position and fiducial flag used when a step is created. Both are read-only after
 * construction and default to position 0 and not fiducial.
 */
namespace GALMEZA.Vision.DB
{
    public class VstepCreationOptions
    {
        public int Position { get; }
        public bool IsFiducial { get; }

        public VstepCreationOptions(int pos, bool fiducial)
        {
            Position = pos;
            IsFiducial = fiducial;
        }

        /// <summary>
        /// Chains to the default constructor first, so a null step yields those defaults.
        /// </summary>
        public VstepCreationOptions(Vstep vstep)
            : this()
        {
            if (vstep == null) return;

            Position = vstep.Position;
            IsFiducial = vstep.IsFiducial;
        }

        public VstepCreationOptions()
        {
            Position = 0;
            IsFiducial = false;
        }

        /// <summary>
        /// Only Position is overridden, so IsFiducial stays false.
        /// </summary>
        public VstepCreationOptions(int pos)
        : this()
        {
            Position = pos;
        }
    }
}
