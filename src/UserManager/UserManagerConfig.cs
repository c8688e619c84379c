/*
 * Holds the user-manager settings that the settings view model fills, hands to the user manager
 * and saves with binary serialization. The DefaultValue attributes are metadata only; among these
 * defaults, only AutoLogoutCount's initializer actually sets a starting value.
 */
using MivaLia.Core.Base;
using System;
using System.ComponentModel;

namespace MivaLia.UserManager
{
    /// <summary>
    /// Needed because SaveAndApplyConfig writes instances to disk with binary serialization.
    /// </summary>
    [Serializable]

    public class UserManagerConfig
    {
        [DefaultValue(0)]
        public int AdminRoleId { get; set; }

        /// <summary>
        /// 开启游客账户，采用定时自动退出模式
        /// </summary>
        [DefaultValue(false)]
        public bool IsVisitorEnabled { get; set; }
        [DefaultValue(10)]
        public int AutoLogoutCount { get; set; } = 10;
        /// <summary>
        /// 开启管理员账户，采用定时锁死模式
        /// </summary>
        [DefaultValue(true)]
        public bool IsAdminEnabled { get; set; }
        /// <summary>
        /// 启用键盘
        /// </summary>
        [DefaultValue(false)]
        public bool IsLoginKeypadEnabled { get; set; }
        /// <summary>
        /// 平台键盘
        /// </summary>
        [DefaultValue(true)]
        public bool IsEnabledKeypad { get; set; }
        /// <summary>
        /// 启用输入提示框
        /// </summary>
        [DefaultValue(true)]
        public bool IsEnabledMessageBox { get; set; }

    }
}
