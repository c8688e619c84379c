/*
 * Attribute that exports the type it marks through MEF. Being a metadata attribute, it also
 * exposes its five constructor strings as export metadata readable through IPluginAttribute.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace MivaLia.Interfaces
{
    [MetadataAttribute()]
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class Plugin : ExportAttribute, IPluginAttribute
    {
        public string Key { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public string Author { get; private set; }

        public string Version { get; private set; }

        /// <summary>
        /// The base ExportAttribute is built without arguments, so the contract comes from the
        /// marked type. Values are fixed here because the setters are private.
        /// </summary>
        public Plugin(string key, string name, string description, string author, string version)
        {
            this.Key = key;
            this.Name = name;
            this.Description = description;
            this.Author = author;
            this.Version = version;
        }
    }
}
