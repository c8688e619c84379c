/*
 * Serializable holder for a single registration code string.
 */
using System;

namespace MivaLia.Models
{
    [Serializable]
    public class LicenseConfig
    {
        public string RegisterCode;

    }
}
