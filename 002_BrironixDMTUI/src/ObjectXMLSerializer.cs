using System.IO;
using System.Xml.Serialization;

namespace Brironix.DMT.UI
{
    /// <summary>
    /// Saves an object to an XML file and loads it back with the XmlSerializer.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        public static T Load(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Save(T serializableObject, string path)
        {
            using (var writer = new StreamWriter(path, false))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, serializableObject);
            }
        }
    }
}
