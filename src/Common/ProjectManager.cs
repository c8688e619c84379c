using MivaLia.Core.Data;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Tools;
using MivaLia.Models;
using MivaLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace MivaLia.Common
{
    /// <summary>
    /// The shell's project services: the modules' start-up tasks, the emergency stop, and the system
    /// settings (top-most main window, blocked key combinations, Ctrl+Alt+Del through winlogon).
    /// </summary>
    public class ProjectManager : IProjectManager
    {
        /// <summary>
        /// The program's folder; Configuration/ and Plugins/ lie under it.
        /// </summary>
        public static string baseConfigPath = AppDomain.CurrentDomain.BaseDirectory;

        private readonly CommonInfo commonInfo;
        private readonly List<InitTask> initTasks = new List<InitTask>();
        private Hook.HookProc keyboardProc;
        private int keyboardHook;
        private SystemConfig keyConfig;
        private bool winLogonSuspended;

        public ProjectManager(CommonInfo commonInfo)
        {
            this.commonInfo = commonInfo;
        }

        public Action EmergencyStop { get; set; }

        /// <summary>
        /// The module the splash screen is running or undoing.
        /// </summary>
        public InitTask curTask;

        /// <summary>
        /// One task per module, added by the modules' PrepareForInit; the same list on every call.
        /// </summary>
        public List<InitTask> GetInitTasks()
        {
            return initTasks;
        }

        private static string SystemConfigPath => Path.Combine(baseConfigPath, "Configuration", "SystemConfig.bin");

        /// <summary>
        /// The stored system settings; defaults when the file is missing or unreadable.
        /// </summary>
        public SystemConfig LoadSystemConfig()
        {
            return SerializerHelper.BinaryDeserialize<SystemConfig>(SystemConfigPath) ?? new SystemConfig();
        }

        /// <summary>
        /// Applies newConfig (oldConfig may be null), makes it CommonInfo.SystemConfig and stores it.
        /// </summary>
        public void ApplySystemConfig(SystemConfig oldConfig, SystemConfig newConfig)
        {
            // The settings page does not carry the security password: the current one is kept.
            if (commonInfo.SystemConfig?.SecurityPassword != null)
            {
                newConfig.SecurityPassword = commonInfo.SystemConfig.SecurityPassword;
            }
            if (Application.Current?.MainWindow != null)
            {
                Application.Current.MainWindow.Topmost = newConfig.IsTopMost;
            }

            // One low-level keyboard hook (Hook.cs's calls) serves every blocked combination; it
            // reads keyConfig at each key.
            keyConfig = newConfig;
            bool blockKeys = newConfig.DisableWin || newConfig.DisableAltWithTab || newConfig.DisableAltWithF4
                || newConfig.DisableCtrlWithShiftEsc || newConfig.DisableCtrlWithCtrlZ;
            if (blockKeys && keyboardHook == 0)
            {
                keyboardProc = KeyboardProc;
                keyboardHook = Hook.SetWindowsHookEx(Hook.WH_KEYBOARD_LL, keyboardProc, Hook.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
            }
            else if (!blockKeys && keyboardHook != 0)
            {
                Hook.UnhookWindowsHookEx(keyboardHook);
                keyboardHook = 0;
            }

            // Ctrl+Alt+Del never reaches a keyboard hook: winlogon handles it, so its threads are
            // suspended instead.
            if (newConfig.DisableCtrlWithAltDel != winLogonSuspended)
            {
                SetWinLogonSuspended(newConfig.DisableCtrlWithAltDel);
            }

            commonInfo.SystemConfig = newConfig;
            SerializerHelper.BinarySerialize(newConfig, SystemConfigPath);
        }

        /// <summary>
        /// Resumes winlogon's threads if the settings suspended them (called on exit).
        /// </summary>
        public void ResumeWinLogon()
        {
            if (winLogonSuspended)
            {
                SetWinLogonSuspended(false);
            }
        }

        private int KeyboardProc(int nCode, int wParam, IntPtr lParam)
        {
            // A non-zero return swallows the key; a negative nCode must be passed on untouched.
            if (nCode >= 0 && IsBlocked((Hook.KeyBoardHookStruct)Marshal.PtrToStructure(lParam, typeof(Hook.KeyBoardHookStruct))))
            {
                return 1;
            }
            return Hook.CallNextHookEx(keyboardHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Whether the key, with the modifiers held, makes a combination the settings block.
        /// </summary>
        private bool IsBlocked(Hook.KeyBoardHookStruct key)
        {
            SystemConfig c = keyConfig;
            bool alt = (key.flags & 0x20) != 0; // LLKHF_ALTDOWN
            bool ctrl = (GetAsyncKeyState(0x11) & 0x8000) != 0;
            bool shift = (GetAsyncKeyState(0x10) & 0x8000) != 0;
            return (c.DisableWin && (key.vkCode == 0x5B || key.vkCode == 0x5C))
                || (c.DisableAltWithTab && alt && key.vkCode == 0x09)
                || (c.DisableAltWithF4 && alt && key.vkCode == 0x73)
                || (c.DisableCtrlWithShiftEsc && ctrl && shift && key.vkCode == 0x1B)
                || (c.DisableCtrlWithCtrlZ && ctrl && key.vkCode == 0x5A);
        }

        private void SetWinLogonSuspended(bool suspend)
        {
            foreach (Process process in Process.GetProcessesByName("winlogon"))
            {
                foreach (ProcessThread thread in process.Threads)
                {
                    IntPtr handle = OpenThread(ThreadAccess.SUSPEND_RESUME, false, (uint)thread.Id);
                    if (handle == IntPtr.Zero)
                        continue;
                    if (suspend)
                        SuspendThread(handle);
                    else
                        ResumeThread(handle);
                    CloseHandle(handle);
                }
            }
            winLogonSuspended = suspend;
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr OpenThread(ThreadAccess dwDesiredAccess, bool bInheritHandle, uint dwThreadId);

        [DllImport("kernel32.dll")]
        private static extern uint SuspendThread(IntPtr hThread);

        [DllImport("kernel32.dll")]
        private static extern int ResumeThread(IntPtr hThread);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);
    }
}
