using System;
using System.Management;
using System.Numerics;
using System.Text;

namespace MivaLia.Core.Tools
{
    /// <summary>
    /// Machine code and licence check. The register code's first part is base64 of an RSA block
    /// (PKCS#1 v1.5 type 1) made with a private key kept outside the product; only the public key is here.
    /// </summary>
    public static class SecurityHelper
    {
        private const string PublicModulus = "zbjbD37xmr/LtMyhM4WJhRI/EY7E2sB/BghC7ybyg1JrS/jtHWLmZlL5G/tXV5c+IhP5vxKMlE+pZVGyGTpAfskp6bwMZjfTfG5Rf7iUXbdpiIxwivLxzCk5EJXeK+ejAunFZsrwWtZBq87MyHdHfsyc2af3x4XsUl6jlwlQ/yk=";
        private const int PublicExponent = 65537;

        /// <summary>
        /// This machine's code: the first processor's ProcessorId; empty when it cannot be read.
        /// </summary>
        public static string GetCpuInfo()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                using (ManagementObjectCollection processors = searcher.Get())
                {
                    foreach (ManagementBaseObject processor in processors)
                    {
                        object id = processor["ProcessorId"];
                        if (id != null)
                            return id.ToString().Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// The text a register code's first part carries; null for anything not made for this key.
        /// </summary>
        public static string Decrypt(string cipher)
        {
            try
            {
                byte[] modulusBytes = Convert.FromBase64String(PublicModulus);
                byte[] cipherBytes = Convert.FromBase64String(cipher.Trim());
                if (cipherBytes.Length != modulusBytes.Length)
                    return null;
                BigInteger modulus = new BigInteger(modulusBytes, true, true);
                BigInteger c = new BigInteger(cipherBytes, true, true);
                if (c >= modulus)
                    return null;
                byte[] m = BigInteger.ModPow(c, PublicExponent, modulus).ToByteArray(true, true);
                byte[] block = new byte[modulusBytes.Length];
                Array.Copy(m, 0, block, block.Length - m.Length, m.Length);
                // 00 01 FF..FF (at least eight) 00 message
                if (block[0] != 0 || block[1] != 1)
                    return null;
                int i = 2;
                while (i < block.Length && block[i] == 0xFF)
                    i++;
                if (i < 10 || i >= block.Length - 1 || block[i] != 0)
                    return null;
                return new UTF8Encoding(false, true).GetString(block, i + 1, block.Length - i - 1);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
