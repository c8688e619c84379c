/*
 * Holds the process-wide plugin list and the per-plugin record in it: the plugin instance, its
 * descriptive strings, and visibility and enable flags.
 */
using MivaLia.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MivaLia.Models
{
       public class Global
    {
        public static List<PluginModel> Plugins { get; set; } = new List<PluginModel>();
    }

    public class PluginModel
    {
        /// <summary>
        /// Excluded from XML serialization, so a deserialized record has a null Plugin.
        /// </summary>
        [XmlIgnore]
        public IPlugin Plugin { get; set; }

        public string Key { get; set; }
        public string Name { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public string Version { get; set; }

        public bool IsVisibility { get; set; }
        public bool IsEnable { get; set; }
    }
}
