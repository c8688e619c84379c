/*
 * Installs a low-level keyboard hook through user32 that swallows a fixed set of keys, among them
 * Tab, Ctrl, Alt, Esc and Delete, and passes all other keys down the hook chain. The hook handle
 * is a static field, so every instance shares one installation. Hook_Start installs the hook only
 * when none exists, and Hook_Clear removes it and resets the handle. The callback delegate is held
 * in a field so Windows can keep calling it.
 */
#region using

using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

#endregion using

namespace MivaLia.ViewModels
{
    public class Hook
    {
        #region 常量

        /// <summary>
        /// Hook type id that SetWindowsHookEx uses for low-level keyboard hooks.
        /// </summary>
        public const int WH_KEYBOARD_LL = 13;        // 鍵盤

        #endregion 常量

        #region member

        /// <summary>
        /// 0 means no hook is installed; Hook_Start, Hook_Clear and the failure path all test
        /// against it.
        /// </summary>
        private static int hHook = 0;              // 鉤子

        // 鉤子函數的返回值
        public delegate int HookProc(int nCode, int wParam, IntPtr lparam);

        private HookProc KeyBoardHookProcedure;    // 鍵盤鉤子函數

        // 定義的結構
        [StructLayout(LayoutKind.Sequential)]
        public class KeyBoardHookStruct
        {
            public int vkCode;                      // 定義一個虛擬鍵

            public int scanCode;                    // 指定硬體掃描碼
            public int flags;                       // 一些標記
            public int time;                        // 時間戳記
            public int dwExtraInfo;                 // 其他訊息
        }

        #endregion member

        #region function

        [DllImport("user32.dll")]
        public static extern int SetWindowsHookEx(
            int idHook,               // 鉤子類型
            HookProc lpfn,            // 鉤子函數程序地址
            IntPtr hInstance,         // 鉤子函數所在實體的實體句柄
            int threadId              // 線程號
            );

        [DllImport("user32.dll")]
        public static extern bool UnhookWindowsHookEx(
            int idHook				// hook handle
            );

        [DllImport("user32.dll")]
        public static extern int CallNextHookEx(
            int idHook,               // hook handle
            int nCode,                // hook code
            int wParam,               // wparam
            IntPtr lParam             // lparam
            );

        [DllImport("kernel32.dll")]
        public static extern int GetCurrentThreadId();

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetModuleHandle(string name);

        #endregion function

        #region 開始鉤子

        public void Hook_Start()
        {
            // 安裝鍵盤鉤子
            if (hHook == 0)
            {
                // Keeping the delegate in a field stops the garbage collector from freeing it
                // while the hook is active. A delegate held only as a local could be collected,
                // and the native callback would then fail.
                KeyBoardHookProcedure = new HookProc(KeyboardHookProc);

                hHook = SetWindowsHookEx(
                  WH_KEYBOARD_LL,
                  KeyBoardHookProcedure,
                  GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName),
                  0);
                        //WH_KEYBOARD_LL為全局鉤子
                        //鉤子子函數必須在應用程序中，（.dll可替代）
                        //最後一個參數必須為NULL
                //將子程序添加到鉤子函數鏈表後

                if (hHook == 0)
                {
                    Hook_Clear();
                    // The clear before throwing does nothing, because hHook is still 0, so it
                    // neither unhooks nor throws.
                    throw new Exception();
                }
            }
        }

        #endregion 開始鉤子

        #region 卸載鉤子

        public void Hook_Clear()
        {
            bool retKeyboard = true;

            if (hHook != 0)
            {
                retKeyboard = UnhookWindowsHookEx(hHook);
                // The handle is reset even when unhooking fails, so a later Hook_Start will try to
                // install a fresh hook.
                hHook = 0;
            }

            if (!(retKeyboard)) throw new Exception("");
        }

        #endregion 卸載鉤子

        #region 鉤子實作

        public static int KeyboardHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // By the Win32 hook contract, a negative nCode means the message must go straight to
            // the next hook without processing.
            if (nCode >= 0)
            {
                // 返回結構
                KeyBoardHookStruct keyData = (KeyBoardHookStruct)Marshal.PtrToStructure(lParam, typeof(KeyBoardHookStruct));
                // vkCode is the virtual-key code. Returning nonzero for a listed key keeps it from
                // reaching other hooks and applications, while any other key falls through to
                // CallNextHookEx.
                switch (keyData.vkCode)
                {
                    case 9:// tab
                    case 10:
                    case 17:// Ctrl
                    case 18:// Alt
                    case 162:// left Ctrl, as the low-level hook reports it
                    case 163:// right Ctrl
                    case 164:// left Alt
                    case 165:// right Alt
                    case 27:// esc
                    case 46:// Del
                    case 91:
                    case 115:
                    case 241:
                        return 1;    //如果返回為真，按鍵無效
                    default:
                        break;
                }
            }
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }

        #endregion 鉤子實作
    }
}
