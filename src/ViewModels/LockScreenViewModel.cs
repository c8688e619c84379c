/*
 * Shared singleton lock screen that installs the keyboard hook once its view has loaded. UnLock
 * clears IsLock, announces the unlock on the UI thread with a LockScreenEvent, removes the hook
 * and closes the window that hosts the sender.
 */
using ZallavoControl.Class;
using ZallavoControl.Language;
using MivaLia.Core.Attributes;
using MivaLia.Core.Common;
using MivaLia.Core.Events;
using MivaLia.Core.Interfaces;
using System;
using System.Windows;
using Stylet;
using StyletIoC;

namespace MivaLia.ViewModels
{
    [Singleton]
    public class LockScreenViewModel : Screen, IHandle<LockScreenEvent>
    {
        private bool isLock;

        public bool IsLock
        {
            get
            {
                return isLock;
            }
            set
            {
                if (isLock == value)
                    return;
                isLock = value;
                OnPropertyChanged(nameof(IsLock));
            }
        }

        private Hook hook = new Hook();

        public LockScreenViewModel(IEventAggregator eventAggregator)
        {
            // The aggregator is kept because UnLock publishes the unlock event through it.
            this.eventAggregator = eventAggregator;
            eventAggregator.Subscribe(this);
        }

        protected override void OnViewLoaded()
        {
            hook.Hook_Start();
        }

        private IEventAggregator eventAggregator;

        public void UnLock(object o, EventArgs e)
        {
            IsLock = false;
            // The event goes out before the hook is removed, so listeners hear of the unlock while
            // the listed keys are still blocked.
            eventAggregator.PublishOnUIThread(new LockScreenEvent { IsLock = false });
            hook.Hook_Clear();
            // Only a UIElement sender can locate its window, so any other sender leaves the window
            // open.
            if (o is UIElement)
            {
                ViewHelper.CloseWindow(o as UIElement);
            }
        }

        public void Handle(LockScreenEvent message)
        {
        }
    }
}
