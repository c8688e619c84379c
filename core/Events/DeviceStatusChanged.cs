using MivaLia.Core.Data;

namespace MivaLia.Core.Events
{
    public class DeviceStatusChanged
    {
        /// <summary>
        /// Matched with a status light's Binding.
        /// </summary>
        public string Name { get; set; }

        public StatusType Status { get; set; }
    }
}
