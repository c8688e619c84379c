/*
 * A page that also exposes a ParameterHelper through a get-only property.
 */
using ZallavoControl.Tools;
using MivaLia.Core.Interfaces;

namespace MivaLia.Interfaces
{
    public interface IParameterPage : IPage
    {
        ParameterHelper ParameterHelper
        {
            get;
        }
    }
}
