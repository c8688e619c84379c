/*
 * Manages navigation for the main view model in two independent histories. Push, GoBack, BackToTop
 * and CheckPushStash keep one stack of pushed view names per main page, keyed by the name of
 * Main.SelectedPage. Jump and JumpGoBack keep a single stack of jump paths. Every navigation call,
 * dialog call and toolbox call goes through to Main, so Main must be assigned before any of them
 * runs. WaitingAsync and StopWaiting form a pair that share the Loading field: the first shows a
 * loading dialog and the second completes its wait.
 */
using ZallaVoGeneralLog.Extension;
using MivaLia.Core.Common;
using MivaLia.Core.Interfaces;
using MivaLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaLia.Common
{
    public class Router : IRouter
    {
        /// <summary>
        /// Only CheckPushStash reads this flag. When it is true, that call erases all push history
        /// instead of restoring a view.
        /// </summary>
        private bool isClearPush = false;

        public bool IsClearPush
        {
            get { return isClearPush; }
            set { isClearPush = value; }
        }

        /// <summary>
        /// Holds one stack of pushed view names for each main page, keyed by
        /// Main.SelectedPage.Name. The top of a stack is the view shown inside that page, and a
        /// missing or empty stack leaves the page at its own top level.
        /// </summary>
        private Dictionary<string, Stack<string>> pushStack = new Dictionary<string, Stack<string>>();

        /// <summary>
        /// Holds the history used by Jump. The current page is recorded as "/" plus its name, so a
        /// path must use that same form to match it.
        /// </summary>
        private Stack<string> jumpStack = new Stack<string>();

        /// <summary>
        /// Push, GoBack, JumpPush and JumpGoBack dereference Main.SelectedPage, so SelectedPage
        /// must also be set before they run.
        /// </summary>
        public MainViewModel Main;

        public LoadingViewModel Loading;

        /// <summary>
        /// A null or empty name does nothing. The name is first deleted from every page's stack and
        /// then pushed on the current page's stack, so pushing it again moves it to the top instead
        /// of adding a copy. Example: the stack [A, B, C] with A pushed again becomes [B, C, A],
        /// and A is shown.
        /// </summary>
        public void Push(string name, params object[] args)
        {
            if (string.IsNullOrEmpty(name)) return;
            RemovePushStackByName(name);
            if (pushStack.ContainsKey(Main.SelectedPage.Name))
            {
                var stack = pushStack[Main.SelectedPage.Name];
                stack.Push(name);
            }
            else
            {
                var stack = new Stack<string>();
                stack.Push(name);
                pushStack.Add(Main.SelectedPage.Name, stack);
            }

            Main.PushWithArgs(name, args);
        }

        /// <summary>
        /// Removes the topmost copy of pushName from each page stack and keeps the entries above it
        /// in their order. Entries are popped into tempStack until the match is popped, then the
        /// popped entries are pushed back. Example: [A, B, C] minus B moves C aside, drops B and
        /// restores C, which gives [A, C].
        /// </summary>
        private void RemovePushStackByName(string pushName)
        {
            foreach (string key in pushStack.Keys)
            {
                var stack = pushStack[key];
                if (stack.Count > 0)
                {
                    if (stack.Contains(pushName))
                    {
                        Stack<string> tempStack = new Stack<string>();
                        while (pushStack.Count > 0)
                        {
                            string str = stack.Pop();
                            if (str != pushName)
                            {
                                tempStack.Push(str);
                            }
                            else
                            {
                                break;
                            }
                        }
                        while (tempStack.Count > 0)
                        {
                            stack.Push(tempStack.Pop());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs onComplete synchronously after the navigation call returns. A null callback is
        /// skipped.
        /// </summary>
        public void Push(string name, Action onComplete, params object[] args)
        {
            Push(name, args);
            if (onComplete == null) return;
            onComplete();
        }

        /// <summary>
        /// Pops the view shown in the current page and shows the view below it through Main.Push,
        /// which leaves pushStack unchanged. Example: [X, Y] becomes [X] and X is shown, then [X]
        /// becomes empty and Main.Top runs. A page that has no stack does nothing.
        /// </summary>
        public void GoBack()
        {
            if (pushStack.Count > 0)
            {
                if (pushStack.ContainsKey(Main.SelectedPage.Name))
                {
                    if (pushStack[Main.SelectedPage.Name].Count > 0)
                    {
                        pushStack[Main.SelectedPage.Name]?.Pop();
                        if (pushStack[Main.SelectedPage.Name].Count == 0)
                        {
                            Main.Top();
                        }
                        else
                        {
                            string name = pushStack[Main.SelectedPage.Name]?.Peek();
                            Main.Push(name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the push history of every page, not only the current page.
        /// </summary>
        public void BackToTop()
        {
            pushStack.Clear();
            Main.Top();
        }

        /// <summary>
        /// Shows the view last pushed inside the page called name, for example when switching back
        /// to that page. An empty stack sends the page to its top level, and a page that has no
        /// stack causes no navigation.
        /// </summary>
        public void CheckPushStash(string name = null)
        {
            if (IsClearPush)
            {
                pushStack.Clear();

            }
            else
            {
                if (pushStack.Count > 0)
                {
                    if (pushStack.ContainsKey(name))
                    {
                        if (pushStack[name].Count > 0)
                        {
                            string page = pushStack[name].Peek();
                            Main.Push(page);
                        }
                        else
                        {
                            Main.Top();
                        }
                    }
                }
            }
        }

        public void Jump(string path)
        {
            JumpPush(path);
            Main.Jump(path);
        }

        /// <summary>
        /// The first string among args works as a flag. When it is "false", the jump happens
        /// without touching jumpStack, so JumpGoBack cannot return to it. Example: Jump("/Set",
        /// "false") navigates but records nothing.
        /// </summary>
        public void Jump(string path, params object[] args)
        {
            if (args.Count() > 0)
            {
                string isPush = args.OfType<string>().FirstOrDefault();
                if (isPush == "false")
                {
                    Main.Jump(path, args);
                    return;
                }
            }
            JumpPush(path);
            Main.Jump(path, args);
        }

        /// <summary>
        /// Example: on page A with the stack [/Home], the path /B pushes /A and then /B, which
        /// gives [/Home, /A, /B].
        /// </summary>
        private void JumpPush(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            // When the current page is already recorded, it is not pushed again. Instead this loop
            // takes out the topmost copy of path. If path is absent, every entry comes back in its
            // original order.
            if (jumpStack.Contains("/" + Main.SelectedPage.Name))
            {
                Stack<string> tempStack = new Stack<string>();
                while (jumpStack.Count > 0)
                {
                    string str = jumpStack.Pop();
                    if (str != path)
                    {
                        tempStack.Push(str);
                    }
                    else
                    {
                        break;
                    }
                }
                while (tempStack.Count > 0)
                {
                    jumpStack.Push(tempStack.Pop());
                }
            }
            else
            {
                jumpStack.Push("/" + Main.SelectedPage.Name);
            }

            // If path is still present, its topmost copy is removed and path is not pushed.
            // Otherwise path is pushed on top. Example: on page B with [/Home, /A, /B], the path
            // /Home is removed by the first block, which leaves [/A, /B], and is then pushed here,
            // which gives [/A, /B, /Home].
            if (jumpStack.Contains(path))
            {
                Stack<string> tempStack = new Stack<string>();
                while (jumpStack.Count > 0)
                {
                    string str = jumpStack.Pop();
                    if (str != path)
                    {
                        tempStack.Push(str);
                    }
                    else
                    {
                        break;
                    }
                }
                while (tempStack.Count > 0)
                {
                    jumpStack.Push(tempStack.Pop());
                }
            }
            else
            {
                jumpStack.Push(path);
            }
        }

        /// <summary>
        /// Drops the current page if it is on top, then pops the entry below it and jumps there
        /// through Main.Jump, which records nothing. Example: [/Home, /A, /B] on page B jumps to /A
        /// and leaves [/Home]. Reaching the first page clears the stack. An empty stack jumps to
        /// the first page. Exceptions are logged, not rethrown.
        /// </summary>
        public void JumpGoBack()
        {
            try
            {
                if (jumpStack.Count > 0)
                {
                    string topPath = jumpStack.Peek();
                    if (topPath == "/" + Main.SelectedPage.Name)
                    {
                        jumpStack.Pop();
                    }
                    if (jumpStack.Count == 0)
                    {
                        Main.Top();
                    }
                    else
                    {
                        string path = jumpStack.Pop();
                        if (path == "/" + Main.FirstPage.Name)
                        {
                            jumpStack.Clear();
                        }
                        Main.Jump(path);
                    }
                }
                else
                {
                    Main.Jump("/" + Main.FirstPage.Name);
                }
            }
            catch (Exception ex)
            {
                LogManagerExtension.LogErrorWrite(ex, "MivaLia", ex.Source, "", ex.ToString());
            }
        }

        public void ShowDialog(string name, bool showBtn = true)
        {
            Main.ShowDialog(name, showBtn);
        }

        public void ShowDialog(IView view, bool showBtn = true)
        {
            Main.ShowDialog(view, showBtn);
        }

        public void CloseDialog()
        {
            Main.CloseDialog();
        }

        /// <summary>
        /// Each call resolves a new view registered as "MwLoading" and stores it in Loading. The
        /// view is shown without buttons and closed once its WaitingAsync finishes, and that result
        /// is returned unchanged.
        /// </summary>
        public async Task<bool> WaitingAsync(string tip)
        {
            Loading = IoC.Get<IView>("MwLoading") as LoadingViewModel;
            Loading.Tip = tip;

            ShowDialog(Loading, false);

            bool result = await Loading.WaitingAsync();

            CloseDialog();

            return result;
        }

        /// <summary>
        /// Passes result to the Loading view stored by the latest WaitingAsync call. Before any
        /// such call, Loading is null unless it was assigned elsewhere.
        /// </summary>
        public void StopWaiting(bool result)
        {
            Loading.StopWaiting(result);
        }

        public void ToggleToolBox()
        {
            Main.ToggleToolBox();
        }

        public bool ToggleShowToolBox(bool isShow)
        {
            Main.ToggleShowToolBox(isShow);
            // Returns isShow unchanged.
            return isShow;
        }

        public IPage GetPageInstance(string name)
        {
            return Main.GetPageInstance(name);
        }
    }
}
