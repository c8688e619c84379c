/*
 * Interop layout of the Win32 last-input structure; cbSize must be set to the struct's size before
 * the call, and dwTime receives the tick count.
 */
using System;
using System.Runtime.InteropServices;

namespace MivaLia.UserManager
{
    internal struct LASTINPUTINFO
    {
        [MarshalAs(UnmanagedType.U4)]
        public int cbSize;
        [MarshalAs(UnmanagedType.U4)]
        public UInt32 dwTime;
    }
}
