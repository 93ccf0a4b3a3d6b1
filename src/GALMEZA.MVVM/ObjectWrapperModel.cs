namespace GALMEZA.MVVM
{
    /// <summary>
    /// Wraps an option shown to the user; <see cref="Context"/> is the wrapped value.
    /// </summary>
    public class ObjectWrapperModel
    {
        public object Context { get; set; }
    }
}
