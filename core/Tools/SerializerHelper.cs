using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace MivaLia.Core.Tools
{
    /// <summary>
    /// Reads and writes config files: XmlSerializer form, or BinaryFormatter form for [Serializable] types.
    /// </summary>
    public static class SerializerHelper
    {
        /// <summary>
        /// Null when the file is missing or not a T.
        /// </summary>
        public static T XmlDeserialize<T>(string path) where T : class
        {
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(stream) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Null when the file is missing or not a T; never throws.
        /// </summary>
        public static T BinaryDeserialize<T>(string path) where T : class
        {
            try
            {
                if (!File.Exists(path))
                    return null;
                using (FileStream stream = File.OpenRead(path))
                {
#pragma warning disable SYSLIB0011
                    return new BinaryFormatter().Deserialize(stream) as T;
#pragma warning restore SYSLIB0011
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes obj to path, making its folder when missing; throws when the write fails.
        /// </summary>
        public static void BinarySerialize(object obj, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (FileStream stream = File.Create(path))
            {
#pragma warning disable SYSLIB0011
                new BinaryFormatter().Serialize(stream, obj);
#pragma warning restore SYSLIB0011
            }
        }
    }
}
