/*
 * Message object carrying a login name and an integer type.
 */
using System;

namespace MivaLia.ViewModels
{
    public class LoginEvent
    {
        public string LoginName { get; set; }
        public int Type { get; set; }
    }
}
