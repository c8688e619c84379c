/*
 * Loads a list of PluginModel entries from Plugins/plugin.xml under ProjectManager.baseConfigPath
 * into a bindable collection for the view, and Save writes that collection back to the same file.
 * The constructor calls LoadConfig, so the list is filled before the view first binds to it.
 */
using ZallavoControl.Controls;
using ZallavoControl.Language;
using ZallavoControl.Tools;
using MivaLia.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Models;
using Stylet;
using System.Collections.Generic;
using System.IO;

namespace MivaLia.ViewModels
{
    public class PluginManagerViewModel : Screen
    {
       

        public PluginManagerViewModel()
        {
            LoadConfig();
        }

        #region Properties

        List<PluginModel> pluginDeserializeList;

        BindableCollection<PluginModel> pluginList;
        public BindableCollection<PluginModel> PluginList
        {
            get
            {
                return pluginList;
            }

            set
            {
                if (Equals(pluginList, value))
                    return;
                pluginList = value;
                OnPropertyChanged(nameof(PluginList));
            }
        }

        /// <summary>
        /// Computed once, when the instance is created.
        /// </summary>
        string pluginPath = Path.Combine(ProjectManager.baseConfigPath, "Plugins", "plugin.xml");


        #endregion

        #region Methods

        public void Save()
        {
            if (PluginList != null)
            {
                // Copied into a List<PluginModel>, the same type LoadConfig deserializes, so the
                // file can be read back as written.
                bool result = XmlHelper.Serialize(new List<PluginModel>(PluginList), pluginPath);
                if (result)
                {
                    // A message box appears only on success; a failed write gives no feedback.
                    MessageBox.Show("保存成功");
                }
            }
        }

        public void LoadConfig()
        {
            // Reset to an empty collection first, so a missing file or a null deserialization
            // result leaves an empty list rather than the earlier entries.
            PluginList = new BindableCollection<PluginModel>();
          
            if (File.Exists(pluginPath))
            {
                pluginDeserializeList = XmlHelper.Deserialize<List<PluginModel>>(pluginPath);
                if (pluginDeserializeList != null)
                    PluginList = new BindableCollection<PluginModel>(pluginDeserializeList);
            }

        }

        public void CheckAll()
        {
           
        }

        public void UncheckAll()
        {
           
        }

        #endregion




    }
}
