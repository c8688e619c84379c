/*
 * Read-only string metadata that describes a plugin, such as its identifying key, display name and
 * version; nothing can be set through this interface.
 */
using System.ComponentModel;

namespace MivaLia.Interfaces
{
    [Description("插件接口特性")]
    public interface IPluginAttribute
    {
        string Key
        {
            get;
        }

        string Name
        {
            get;
        }

        string Description
        {
            get;
        }

        string Author
        {
            get;
        }

        string Version
        {
            get;
        }
    }
}
