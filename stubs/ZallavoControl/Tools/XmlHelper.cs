// Stand-in for the vendor WPF control library ZallavoControl (not served here): XmlHelper, reading and writing
// objects as XmlSerializer files. No WPF type here: the tests run through it on plain .NET.
using System;
using System.IO;
using System.Xml.Serialization;

namespace ZallavoControl.Tools
{
    public static class XmlHelper
    {
        // default(T) on any failure. The callers give the flag no meaning; it is not used.
        public static T Deserialize<T>(string path, bool flag = false)
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        // Serialized in memory first, so a failure leaves the file as it was.
        public static bool Serialize<T>(T obj, string path)
        {
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, obj);
                    File.WriteAllBytes(path, stream.ToArray());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
