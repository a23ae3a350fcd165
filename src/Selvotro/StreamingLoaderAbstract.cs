namespace Selvotro
{
    /// <summary>
    /// Reads a text file shipped with the app (streaming assets); null when it is absent.
    /// </summary>
    public abstract class StreamingLoaderAbstract
    {
        public abstract string LoadText(string fileName);
    }
}
