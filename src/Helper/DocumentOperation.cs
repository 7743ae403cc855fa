namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// The operations that a ProgressForm shows; each names the resource of its line of text.
    /// </summary>
    public enum DocumentOperation
    {
        RunWordRake
    }
}
