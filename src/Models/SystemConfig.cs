/*
 * Serializable settings with defaults: a topmost window, key-combination disable flags that all
 * start true, a security password string, and a nullable device-init flag that starts true.
 */
using System;
using System.Xml.Serialization;

namespace MivaLia.Models
{
    /// <summary>
    /// 系统配置类
    /// </summary>

    [Serializable]
    public class SystemConfig
    {
        public bool IsTopMost = true;

        public bool DisableWin = true;

        public bool DisableAltWithTab = true;

        public bool DisableAltWithF4 = true;

        public bool DisableCtrlWithAltDel = true;

        public bool DisableCtrlWithShiftEsc = true;

        public bool DisableCtrlWithCtrlZ = true;

        public string SecurityPassword = "000";

        public Boolean? IsInitDevice = true;
    }
}
