using MivaLia.Common;
using System;

namespace MivaLia.ViewModels
{
    public class ViewEvent
    {
        /// <summary>
        /// Get or set the view type.
        /// </summary>
        public Int32 Type { get; set; }
    }
}
