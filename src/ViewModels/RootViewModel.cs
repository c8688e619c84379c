/*
 * Shows the login screen at start and swaps the conducted screen whenever a LoginStatusChanged
 * arrives. A login goes through the splash loader to the main view, and a logout or maintenance
 * stop returns to login.
 */
using MivaLia.Core.Common;
using MivaLia.Core.Events;
using Stylet;

using System;

namespace MivaLia.ViewModels
{
    public class RootViewModel : Conductor<Screen>, IHandle<LoginStatusChanged>
    {
        public RootViewModel(LoginViewModel loginViewModel, IEventAggregator eventAggregator)
        {
            DisplayName = IoC.Get<MivaLia.Common.CommonInfo>().Title;
            _loginViewModel = loginViewModel;
            ActivateItem(loginViewModel);
            eventAggregator.Subscribe(this);
        }

        private LoginViewModel _loginViewModel;
        private SplashViewModel splash;

        /// <summary>
        /// In both branches the user rights list is refreshed last, so it follows the new login
        /// state.
        /// </summary>
        public void Handle(LoginStatusChanged message)
        {
            if (message.IsLogin)
            {
                // The splash raises these callbacks from a background task, so each one marshals
                // onto the UI thread before it touches screens.
                Splash.OnComplete = () =>
                {
                    Stylet.Execute.OnUIThread(() =>
                    {
                        MainViewModel mainVM = IoC.Get<MainViewModel>();
                        ActivateItem(mainVM);
                        MivaLia.Common.Router router = IoC.Get<MivaLia.Common.Router>();
                        router.GoBack();
                    });
                };
                // Fires after the splash has rolled its tasks back, and the root screen then asks
                // to close.
                Splash.OnBack = () =>
                {
                    Stylet.Execute.OnUIThread(() => RequestClose());
                };
                ActivateItem(Splash);
            }
            else
            {
                if (message.IsMaintain)
                    this._loginViewModel.MaintainInfo = ZallavoControl.Language.LangGet.GetMessage("RootNoActWhenRepairing");
                else
                    this._loginViewModel.MaintainInfo = "";
                ActivateItem(this._loginViewModel);
            }
            UserRightHelper.UpdateRightList();
        }

        /// <summary>
        /// Filled by StyletIoC property injection after construction, so it is not yet set inside
        /// the constructor.
        /// </summary>
        [StyletIoC.Inject]
        public SplashViewModel Splash
        {
            get
            {
                return splash;
            }

            set
            {
                if (Equals(splash, value))
                    return;
                splash = value;
                OnPropertyChanged(nameof(Splash));
            }
        }
    }
}
