namespace GALMEZA.Vision.DB.Interfaces;

public interface IVstepResultHook
{
    /// <summary>
    /// Explicitly sets the passed state of the process step.
    /// </summary>
    /// <param name="passed">True for pass, False for fail, Null for not evaluated.</param>
    void SetPassedState(bool? passed);
}
