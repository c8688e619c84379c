using MivaLia.Common;
using MivaLia.Core.Tools;
using MivaLia.Models;
using MivaLia.UserManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZallavoControl.Tools;

namespace MivaLia.Tests
{
    public class ConfigAndLicenceTests : ProgramFolder
    {
        [Fact]
        public void ConfigFilesRoundTrip()
        {
            var system = new SystemConfig { IsTopMost = false, DisableCtrlWithAltDel = false, SecurityPassword = "123", IsInitDevice = null };
            SerializerHelper.BinarySerialize(system, Path.Combine(Folder, "Configuration", "SystemConfig.bin"));
            Assert.Equivalent(system, new ProjectManager(new CommonInfo()).LoadSystemConfig(), true);

            var users = new UserManagerConfig { IsVisitorEnabled = true, AutoLogoutCount = 3, IsAdminEnabled = true, IsEnabledMessageBox = true };
            string usersPath = Path.Combine(Folder, "Configuration", "UserManagerSetting.bin");
            SerializerHelper.BinarySerialize(users, usersPath);
            Assert.Equivalent(users, SerializerHelper.BinaryDeserialize<UserManagerConfig>(usersPath), true);

            var plugins = new List<PluginModel> { new PluginModel { Key = "k", Name = "Plugins/p.dll", Version = "1.0", IsEnable = true } };
            string pluginPath = Path.Combine(Folder, "plugin.xml");
            Assert.True(XmlHelper.Serialize(plugins, pluginPath));
            Assert.Equivalent(plugins, XmlHelper.Deserialize<List<PluginModel>>(pluginPath, false), true);
        }

        [Fact]
        public void MissingOrUnreadableConfigGivesDefaults()
        {
            var projectManager = new ProjectManager(new CommonInfo());
            Assert.Equivalent(new SystemConfig(), projectManager.LoadSystemConfig(), true);
            string path = Path.Combine(Folder, "Configuration", "SystemConfig.bin");
            File.WriteAllText(path, "not a config");
            Assert.Equivalent(new SystemConfig(), projectManager.LoadSystemConfig(), true);
            Assert.Null(XmlHelper.Deserialize<List<PluginModel>>(path));
        }

        [Fact]
        public void DecryptRefusesMalformedAndForeignCodesWithoutThrowing()
        {
            Assert.Null(SecurityHelper.Decrypt("no code!"));
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(new byte[16])));
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(Enumerable.Repeat((byte)0xFF, 128).ToArray())));
            // Well formed and below the modulus, but made for no key of this product.
            byte[] foreign = Enumerable.Range(0, 128).Select(i => (byte)(i * 37 + 11)).ToArray();
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(foreign)));
        }
    }
}
