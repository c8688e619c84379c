using MivaLia.Common;
using MivaLia.Core.Tools;
using MivaLia.Models;
using MivaLia.UserManager;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MivaLia.Tests
{
    public class ConfigAndLicenceTests : ProgramFolder
    {
        [Fact]
        public void ConfigFilesRoundTrip()
        {
            // A null IsInitDevice has to survive the round trip as well.
            var system = new SystemConfig { IsTopMost = false, DisableCtrlWithAltDel = false, SecurityPassword = "123", IsInitDevice = null };
            SerializerHelper.BinarySerialize(system, Path.Combine(Folder, "Configuration", "SystemConfig.bin"));
            // This passes only if LoadSystemConfig reads the file just written, which relies on
            // the config path that ProgramFolder set.
            Assert.Equivalent(system, new ProjectManager(new CommonInfo()).LoadSystemConfig(), true);

            var users = new UserManagerConfig { IsVisitorEnabled = true, AutoLogoutCount = 3, IsAdminEnabled = true, IsEnabledMessageBox = true };
            string usersPath = Path.Combine(Folder, "Configuration", "UserManagerSetting.bin");
            SerializerHelper.BinarySerialize(users, usersPath);
            Assert.Equivalent(users, SerializerHelper.BinaryDeserialize<UserManagerConfig>(usersPath), true);
        }

        [Fact]
        public void MissingOrUnreadableConfigGivesDefaults()
        {
            var projectManager = new ProjectManager(new CommonInfo());
            // There is no file yet, so the defaults come back.
            Assert.Equivalent(new SystemConfig(), projectManager.LoadSystemConfig(), true);
            string path = Path.Combine(Folder, "Configuration", "SystemConfig.bin");
            // A file that holds no serialized config must also give the defaults, and must not
            // throw.
            File.WriteAllText(path, "not a config");
            Assert.Equivalent(new SystemConfig(), projectManager.LoadSystemConfig(), true);
        }

        [Fact]
        public void DecryptRefusesMalformedAndForeignCodesWithoutThrowing()
        {
            // Text that is not Base64, a 16-byte code, and 128 bytes of 0xFF (not below any
            // 1024-bit modulus) must each give null rather than throw.
            Assert.Null(SecurityHelper.Decrypt("no code!"));
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(new byte[16])));
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(Enumerable.Repeat((byte)0xFF, 128).ToArray())));
            // Well formed and below the modulus, but made for no key of this product.
            byte[] foreign = Enumerable.Range(0, 128).Select(i => (byte)(i * 37 + 11)).ToArray();
            Assert.Null(SecurityHelper.Decrypt(Convert.ToBase64String(foreign)));
        }
    }
}
