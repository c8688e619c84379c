using MivaLia.Models;
using Stylet;
using System.Windows.Media;

namespace MivaLia.Common
{
    /// <summary>
    /// Shell-wide state shared through the container (one instance): the system settings, and the
    /// layout with its title, logo and company link (filled by Bootstrapper.Configure).
    /// </summary>
    public class CommonInfo : PropertyChangedBase
    {
        private SystemConfig systemConfig;
        private MivaLia.Layout.Layout layout;
        private string title;
        private ImageSource logo;
        private string companyUrl;
        private string pageName;

        public SystemConfig SystemConfig
        {
            get => systemConfig;
            set => SetAndNotify(ref systemConfig, value);
        }

        public MivaLia.Layout.Layout Layout
        {
            get => layout;
            set => SetAndNotify(ref layout, value);
        }

        public string Title
        {
            get => title;
            set => SetAndNotify(ref title, value);
        }

        public ImageSource Logo
        {
            get => logo;
            set => SetAndNotify(ref logo, value);
        }

        public string CompanyUrl
        {
            get => companyUrl;
            set => SetAndNotify(ref companyUrl, value);
        }

        /// <summary>
        /// The page shown first after sign-in; empty for the layout's first page.
        /// </summary>
        public string PageName
        {
            get => pageName;
            set => SetAndNotify(ref pageName, value);
        }
    }
}
