/*
 * A contract for a plugin that holds an arbitrary settable Data object, along with settable
 * enabled and visibility flags.
 */
using System.ComponentModel;

namespace MivaLia.Interfaces
{
    [Description("插件接口")]
    public interface IPlugin
    {
        object Data
        {
            get; set;
        }

        bool IsEnable
        {
            get; set;
        }

        bool IsVisibility
        {
            get; set;
        }
    }
}
