/*
 * Loading screen, registered under the MwLoading key. A caller awaits WaitingAsync until
 * StopWaiting supplies a result, or until Cancel completes the wait with false. The tip text is
 * fetched from the language table once, at construction.
 */
#region using

using ZallavoControl.Language;
using MivaLia.Core.Common;
using MivaLia.Core.Interfaces;
using Stylet;
using StyletIoC;
using System.Threading.Tasks;

#endregion using

namespace MivaLia.ViewModels
{
    [Inject("MwLoading")]
    public class LoadingViewModel : Screen, IView
    {
        public LoadingViewModel(IRouter router)
        {
            Tip = LangGet.GetMessage("LoadingContent");
        }

        private TaskCompletionSource<bool> tcs;

        private string _tip;
        public string Tip
        {
            get
            {
                return _tip;
            }
            set
            {
                if (string.Equals(_tip, value, System.StringComparison.Ordinal))
                    return;
                this._tip = value;
                OnPropertyChanged(nameof(this.Tip));
            }
        }

        public void Cancel()
        {
            // tcs exists only after WaitingAsync has run, and SetResult throws on an already
            // completed task. So Cancel and StopWaiting must each answer a single pending wait.
            tcs.SetResult(false);
        }

        public void StopWaiting(bool result)
        {
            tcs.SetResult(result);
        }

        public async Task<bool> WaitingAsync()
        {
            // Each call replaces the source, so every new wait starts out uncompleted.
            tcs = new TaskCompletionSource<bool>();

            return await tcs.Task;
        }
    }
}
