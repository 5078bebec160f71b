using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PCLStorage;

namespace Com.Fenretix
{
    /// <summary>
    /// Keeps one object as an XML file in the phone's storage folder.
    /// </summary>
    public static class XmlDataIO<T> where T : class
    {
        /// <summary>
        /// Null when the file is missing or cannot be read. The work runs off the calling thread,
        /// so a caller may block on the result from the main thread.
        /// </summary>
        public static Task<T> ReadXmlFile(string fileName)
        {
            return Task.Run(() =>
            {
                string path = Path.Combine(FileSystem.Current.LocalStorage.Path, fileName);
                if (!File.Exists(path))
                {
                    return null;
                }
                try
                {
                    using (var stream = File.OpenRead(path))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
                catch (System.InvalidOperationException)
                {
                    return null;
                }
            });
        }

        public static Task<bool> WriteXmlFile(T data, string fileName)
        {
            return Task.Run(() =>
            {
                string path = Path.Combine(FileSystem.Current.LocalStorage.Path, fileName);
                using (var stream = File.Create(path))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, data);
                }
                return true;
            });
        }

        public static T DeepCopy(T data)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, data);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
