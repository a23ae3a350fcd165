/*
 * Deep-copies a serializable object by writing it with BinaryFormatter to a memory stream and
 * reading it back, so the copy is a separate object graph.
 */
namespace GameEngine_Pet
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    // Token: 0x02000085 RID: 133
    public static class PetDataCopier_v2
    {
        // Token: 0x060008C8 RID: 2248 RVA: 0x0000CB98 File Offset: 0x0000AD98
        public static T Clone<T>(this T source)
        {
            // The serializable check runs before the null check, so a null source of a
            // non-serializable type still throws.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            if (source == null)
            {
                return default(T);
            }

            IFormatter formatter = new BinaryFormatter();
            Stream stream = new MemoryStream();
            T result;
            using (stream)
            {
                formatter.Serialize(stream, source);
                stream.Seek(0L, SeekOrigin.Begin);
                result = (T)formatter.Deserialize(stream);
            }
            return result;
        }
    }
}
