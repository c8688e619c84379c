// Stand-in for the vendor WPF control library ZallavoControl (not served here): LangGet, the text of a language
// key from the running application's resources (the merged language dictionaries); the key itself when there is
// none, no application, or WPF cannot load (tests on Linux). Never null.
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ZallavoControl.Language
{
    public static class LangGet
    {
        public static string GetMessage(this string key)
        {
            string text = null;
            try
            {
                text = Find(key);
            }
            catch (Exception)
            {
                // No WPF runtime here: the key stands for its text.
            }
            return text ?? key ?? string.Empty;
        }

        public static string GetMessage(string key, params object[] args)
        {
            return string.Format(GetMessage(key), args);
        }

        // Kept apart and not inlined, so that a missing WPF fails inside GetMessage's try.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string Find(string key)
        {
            Application application = Application.Current;
            return application == null ? null : application.Resources[key] as string;
        }
    }
}
