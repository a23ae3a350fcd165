/*
 * Reads a named file from the app's streaming assets folder as text, giving null when the file is
 * absent or reading it throws an IOException.
 */
using System.IO;
using UnityEngine;

namespace Selvotro
{
    public class RENVIBEXStreamingLoader : StreamingLoaderAbstract
    {
        public override string LoadText(string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            // The IOException is logged as a warning and turned into null.
            try
            {
                return File.ReadAllText(path);
            }
            catch (IOException e)
            {
                Debug.LogWarning("StreamingLoader: " + e.Message);
                return null;
            }
        }
    }
}
