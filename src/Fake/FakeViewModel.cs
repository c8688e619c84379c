/*
 * Stands in as a page when a requested view cannot be resolved. It reports a fixed OK status and
 * an empty name, and carries an error text for its view to show. SetNotFound builds that text from
 * the missing view's name.
 */
using MivaLia.Core.Data;
using MivaLia.Core.Interfaces;
using Stylet;
using System;

namespace MivaLia.Fake
{
    public class FakeViewModel : Screen, IPage, IView
    {
        /// <summary>
        /// The getter always returns an empty string and the setter never stores anything, so the
        /// only effect is a change notice for any value other than an empty string, null included.
        /// </summary>
        public string Name
        {
            get => string.Empty;
            set
            {
                if (string.Equals(Name, value, StringComparison.Ordinal))
                    return;
                OnPropertyChanged(nameof(this.Name));
            }
        }

        /// <summary>
        /// Fixed at OK; the setter stores nothing and only notifies when a status other than OK is
        /// passed.
        /// </summary>
        public StatusType Status
        {
            get => StatusType.OK;
            set
            {
                if (Status == value)
                    return;
                OnPropertyChanged(nameof(this.Status));
            }
        }

        private string _errorStr;
        public string ErrorStr
        {
            get => _errorStr;
            set
            {
                if (string.Equals(_errorStr, value, StringComparison.Ordinal))
                    return;
                this._errorStr = value;
                OnPropertyChanged(nameof(this.ErrorStr));
            }
        }

        public void SetNotFound(string viewName)
        {
            // Example: null or "" gives the message about an unset Target, while Orders gives
            // "Orders" Not Found, with the name in quotes.
            ErrorStr = string.IsNullOrEmpty(viewName) ? "\"Target\" property is not configured" : $@"""{viewName}"" Not Found";
        }

    }
}
