using System.Collections.Generic;
using UnityEngine;

namespace HA
{
    /// <summary>
    /// The fonts loaded for the current scene, by name. MainGameMono empties it before every scene
    /// switch except to the user-guide scene.
    /// </summary>
    public class KeepFont
    {
        static KeepFont instance;

        public static KeepFont GetInstance()
        {
            if (instance == null)
            {
                instance = new KeepFont();
            }
            return instance;
        }

        public Dictionary<string, Font> fonts = new Dictionary<string, Font>();

        /// <summary>
        /// Drops every cached font so the engine may free it.
        /// </summary>
        public void UnloadAll()
        {
            fonts.Clear();
        }
    }
}
