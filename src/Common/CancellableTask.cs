using System.Threading;
using System.Threading.Tasks;

namespace MivaLia.Common
{
    /// <summary>
    /// A running task and the source that cancels it.
    /// </summary>
    public class CancellableTask
    {
        public CancellationTokenSource CancellationTokenSource { get; set; }

        public Task Task { get; set; }
    }
}
