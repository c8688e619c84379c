using System.ComponentModel;

namespace MivaLia.Core.Common
{
    /// <summary>
    /// Change notification for types read by XmlSerializer (no public interface-typed members).
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
