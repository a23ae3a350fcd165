using System.Collections.Generic;

namespace HA
{
    /// <summary>
    /// The NGUI atlases loaded for the current scene, by name. MainGameMono empties it before
    /// every scene switch except to the user-guide scene.
    /// </summary>
    public class KeepAtlas
    {
        static KeepAtlas instance;

        public static KeepAtlas GetInstance()
        {
            if (instance == null)
            {
                instance = new KeepAtlas();
            }
            return instance;
        }

        public Dictionary<string, UIAtlas> atlases = new Dictionary<string, UIAtlas>();

        /// <summary>
        /// Drops every cached atlas so the engine may free it.
        /// </summary>
        public void UnloadAll()
        {
            atlases.Clear();
        }
    }
}
