/*
 * Holds a machine identifier that XML serialization reads and writes as an attribute, with a
 * preset default value.
 */
#region using

using System.Xml.Serialization;

#endregion using

namespace MivaLia.ConfigModel
{
    public class MachineInfo
    {
        #region 設定編號

        /// <summary>
        /// 設定編號
        /// </summary>
        [XmlAttribute]
        public string MachineId { get; set; } = "12345678901234567";

        #endregion 設定編號
    }
}
