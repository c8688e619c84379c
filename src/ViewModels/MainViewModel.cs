/*
 * Drives the main window from the layout held in CommonInfo. The constructor resolves the header,
 * status lights, content, tool boxes, toolbar and footer, builds the localized main menu, and then
 * selects a first page or routes to one. Navigation runs through SelectedPage, whose setter hands
 * the page to ContentViewModel, tells the shared Router and publishes
 * MainViewSelectedPageChangeEvent. Push and PushWithArgs lay a cover page over the selected page,
 * Top removes the cover, and Jump turns a '/Page/Item/Child' path into a page and menu selection.
 * Pages are looked up first among Content's items and then from the IoC container by key. Event
 * handlers refresh status lights, reload language dictionaries, and recompute whether pages and
 * menu items are enabled and visible from user rights and named states.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Stylet;
using StyletIoC;
using MivaLia.Common;
using MivaLia.Layout;
using MivaLia.Core.Interfaces;
using System.IO;
using MivaLia.Fake;

using ZallavoControl.Language;
using System.Windows.Resources;
using System.Windows;
using MivaLia.Core.Events;
using MivaLia.Events;
using static ZallaVoGeneralLog.Extension.LogManagerExtension;
using System.Text.RegularExpressions;

namespace MivaLia.ViewModels
{
    /// <summary>
    /// Stylet conductor that keeps every activated screen active at once. The content view and
    /// pushed cover pages are therefore activated and deactivated one by one through ActivateItem
    /// and DeactivateItem, instead of by replacing a single active item. It handles three
    /// aggregator events once the constructor has subscribed it.
    /// </summary>
    public class MainViewModel : Conductor<Screen>.Collection.AllActive, IHandle<DeviceStatusChanged>, IHandle<StateChangedEvent>, IHandle<LanguageChangeEvent>
    {
        /// <summary>
        /// Shared router. The constructor stores it here and points its Main back to this instance.
        /// OnSelectedPageChanged calls CheckPushStash on it, so it must be assigned before any page
        /// is selected.
        /// </summary>
        public Router router;
        private CommonInfo commonInfo;
        [Inject]
        public CommonInfo CommonInfo
        {
            get { return commonInfo; }
            set
            {
                if (Equals(commonInfo, value)) return;
                commonInfo = value;
                NotifyOfPropertyChange(nameof(CommonInfo));
            }
        }
        private HeaderViewModel headerViewModel;
        /// <summary>
        /// 頁面 Header
        /// </summary>
        public HeaderViewModel HeaderViewModel
        {
            get { return headerViewModel; }
            set
            {
                if (Equals(headerViewModel, value)) return;
                headerViewModel = value;
                NotifyOfPropertyChange(nameof(HeaderViewModel));
            }
        }
        private IView footerViewModel;
        /// <summary>
        /// 頁面 Footer
        /// </summary>
        public IView FooterViewModel
        {
            get { return footerViewModel; }
            set
            {
                if (Equals(footerViewModel, value)) return;
                footerViewModel = value;
                NotifyOfPropertyChange(nameof(FooterViewModel));
            }
        }

        private BindableCollection<Page> mainMenuItems;
        /// <summary>
        /// 頁面的主選單
        /// </summary>
        public BindableCollection<Page> MainMenuItems
        {
            get { return mainMenuItems; }
            set
            {
                if (Equals(mainMenuItems, value)) return;
                mainMenuItems = value;
                NotifyOfPropertyChange(nameof(MainMenuItems));
            }
        }
        private string pageName;
        /// <summary>
        /// 目前的頁面名稱
        /// </summary>
        public string PageName
        {
            get { return pageName; }
            set
            {
                if (string.Equals(pageName, value, StringComparison.Ordinal)) return;
                pageName = value;
                NotifyOfPropertyChange(nameof(PageName));
            }
        }
        private Page firstPage;
        /// <summary>
        /// 進入頁面的第一頁
        /// </summary>
        public Page FirstPage
        {
            get { return firstPage; }
            set
            {
                if (Equals(firstPage, value)) return;
                firstPage = value;
                // Setting the first page also refreshes PageName from the page's localized
                // LangName, so the value assigned must be a non-null page.
                PageName = FirstPage.LangName.GetMessage();
                NotifyOfPropertyChange(nameof(FirstPage));
            }
        }
        private Page selectedPage;
        /// <summary>
        /// 目前頁面
        /// </summary>
        public Page SelectedPage
        {
            get { return selectedPage; }
            set
            {
                // Assigning the page that is already selected returns here. OnSelectedPageChanged,
                // the name update and the published event therefore run only on a real change.
                // Jump relies on this and activates the page instance itself afterwards.
                if (Equals(selectedPage, value)) return;
                selectedPage = value;
                NotifyOfPropertyChange(nameof(SelectedPage));

                var oldValue = SelectedPage;
                var newValue = selectedPage;

                // Order matters: the content is switched and any cover page cleared first.
                // PageName is updated and other components are notified through the event
                // aggregator only after that.
                this.OnSelectedPageChanged(oldValue, newValue);
                PageName = SelectedPage.LangName.GetMessage();
                IoC.Get<IEventAggregator>().Publish(new MainViewSelectedPageChangeEvent(SelectedPage.LangName));
            }
        }
        private BindableCollection<StatusLight> statusCollection;

        public BindableCollection<StatusLight> StatusCollection
        {
            get { return statusCollection; }
            set
            {
                if (Equals(statusCollection, value)) return;
                statusCollection = value;
                NotifyOfPropertyChange(nameof(StatusCollection));
            }
        }


        private ContentViewModel content;
        /// <summary>
        /// 內容 UI
        /// </summary>
        public ContentViewModel Content
        {
            get { return content; }
            set
            {
                if (Equals(content, value)) return;
                content = value;
                NotifyOfPropertyChange(nameof(Content));
            }
        }
        private IPage coverPageView;
        /// <summary>
        /// 覆蓋的頁面
        /// </summary>
        public IPage CoverPageView
        {
            get { return coverPageView; }
            set
            {
                if (Equals(coverPageView, value)) return;
                coverPageView = value;
                NotifyOfPropertyChange(nameof(CoverPageView));
            }
        }
        private IView coverPageControlBar;
        /// <summary>
        /// 覆蓋頁面的工具列 (如果頁面有的話)
        /// </summary>
        public IView CoverPageControlBar
        {
            get { return coverPageControlBar; }
            set
            {
                if (Equals(coverPageControlBar, value)) return;
                coverPageControlBar = value;
                NotifyOfPropertyChange(nameof(CoverPageControlBar));
            }
        }
        private IView dialogContent;
        /// <summary>
        /// 屬於XXXDialog 的實作。  範例介面為 HObject.Control.DataCell.ViewModels.DataCellDialogViewModel
        /// </summary>
        public IView DialogContent
        {
            get { return dialogContent; }
            set
            {
                if (Equals(dialogContent, value)) return;
                dialogContent = value;
                NotifyOfPropertyChange(nameof(DialogContent));
            }
        }
        private bool isDialogShow;
        /// <summary>
        /// Dialog 是否要正在顯示中
        /// </summary>
        public bool IsDialogShow
        {
            get { return isDialogShow; }
            set
            {
                if (isDialogShow == value) return;
                isDialogShow = value;
                NotifyOfPropertyChange(nameof(IsDialogShow));
            }
        }
        private bool isDialogButtonShow;
        /// <summary>
        /// 是否顯示 Dialog 的關閉按鈕
        /// </summary>
        public bool IsDialogButtonShow
        {
            get { return isDialogButtonShow; }
            set
            {
                if (isDialogButtonShow == value) return;
                isDialogButtonShow = value;
                NotifyOfPropertyChange(nameof(IsDialogButtonShow));
            }
        }
        private bool isToolBoxShow;
        /// <summary>
        /// ToolBox 是否顯示
        /// </summary>
        public bool IsToolBoxShow
        {
            get { return isToolBoxShow; }
            set
            {
                if (isToolBoxShow == value) return;
                isToolBoxShow = value;
                NotifyOfPropertyChange(nameof(IsToolBoxShow));

            }
        }
        private IView toolBoxVM;
        /// <summary>
        /// ToolBox 的 VM Instance
        /// </summary>
        public IView ToolBoxVM
        {
            get { return toolBoxVM; }
            set
            {
                if (Equals(toolBoxVM, value)) return;
                toolBoxVM = value;
                NotifyOfPropertyChange(nameof(ToolBoxVM));
            }
        }
        private IView toolBarVM;
        /// <summary>
        /// ToolBar 的 VM Instance
        /// </summary>
        public IView ToolBarVM
        {
            get { return toolBarVM; }
            set
            {
                if (Equals(toolBarVM, value)) return;
                toolBarVM = value;
                NotifyOfPropertyChange(nameof(ToolBarVM));
            }
        }
        private IView leftToolBoxVM;
        /// <summary>
        /// 左方的 ToolBox 
        /// </summary>
        public IView LeftToolBoxVM
        {
            get { return leftToolBoxVM; }
            set
            {
                if (Equals(leftToolBoxVM, value)) return;
                leftToolBoxVM = value;
                NotifyOfPropertyChange(nameof(LeftToolBoxVM));
            }
        }
        private bool isToolBoxTopMost;
        /// <summary>
        /// ToolBox 是否最上層
        /// </summary>
        public bool IsToolBoxTopMost
        {
            get { return isToolBoxTopMost; }
            set
            {
                if (isToolBoxTopMost == value) return;
                isToolBoxTopMost = value;
                NotifyOfPropertyChange(nameof(IsToolBoxTopMost));

            }
        }

        /// <summary>
        /// Set only by PopupLoaded when the tool box popup loads. ToggleToolBox reads it to place
        /// the panel.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup popup;

        // Constructor
        public MainViewModel(HeaderViewModel headerViewModel, ContentViewModel contentViewModel,
            IEventAggregator eventAggregator, Router router)
        {
            // Taken from the container directly, because StyletIoC fills the [Inject] property
            // only after this constructor returns, and the next lines already need SystemConfig
            // and Layout.
            CommonInfo = IoC.Get<CommonInfo>();
            IsToolBoxTopMost = this.CommonInfo.SystemConfig.IsTopMost;


            Layout.Layout layout = CommonInfo.Layout;

            // Without a layout the constructor stops here. No header, content, menu or router link
            // is set up, and the instance is never subscribed to events.
            if (layout == null) return;

            headerViewModel.Parent = this;
            this.HeaderViewModel = headerViewModel;

            List<StatusLight> statusLights = layout.Body?.StatusBar?.Children;
            // Status lights are wrapped only when the layout lists at least one. Otherwise
            // StatusCollection stays null, which Handle(DeviceStatusChanged) checks for.
            if (statusLights != null && statusLights.Count > 0)
            {
                var lights = new BindableCollection<StatusLight>();
                lights.AddRange(statusLights);
                StatusCollection = lights;

            }
            // The content view is activated through the conductor before it is exposed, so it is
            // already active when the view binds to Content.
            ActivateItem(contentViewModel);
            Content = contentViewModel;
            if (layout.Body != null)
            {
                try
                {
                    // A missing ToolBox section clears the slot, and an empty Target leaves it
                    // unchanged. A Target the container cannot resolve makes the lookup throw,
                    // which yields a FakeViewModel placeholder instead of failing construction.
                    // The left tool box and toolbar blocks below follow the same rules.
                    if (layout.Body.ToolBox == null)
                    {
                        ToolBoxVM = null;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(layout.Body.ToolBox.Target))
                        {
                            ToolBoxVM = IoC.Get<IView>(layout.Body.ToolBox.Target);
                        }
                    }
                }
                catch (Exception)
                {
                    var fake = IoC.Get<FakeViewModel>();
                    ToolBoxVM = fake;
                }
            }
            if (layout.Body != null)
            {
                try
                {
                    if (layout.Body.LeftToolBox == null)
                    {
                        LeftToolBoxVM = null;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(layout.Body.LeftToolBox.Target))
                        {
                            LeftToolBoxVM = IoC.Get<IView>(layout.Body.LeftToolBox.Target);
                        }
                    }
                }
                catch (Exception)
                {
                    var fake = IoC.Get<FakeViewModel>();
                    LeftToolBoxVM = fake;
                }
            }
            if (layout.Footer != null)
            {
                try
                {
                    // Unlike the tool boxes, an empty footer Target still yields a FakeViewModel
                    // marked as not found. A failed lookup also shows the exception message in a
                    // message box before falling back to the placeholder.
                    if (!string.IsNullOrEmpty(layout.Footer.Target))
                    {
                        FooterViewModel = IoC.Get<IView>(layout.Footer.Target);
                    }
                    else
                    {
                        var notFound = IoC.Get<FakeViewModel>();
                        notFound.SetNotFound(layout.Footer.Target);
                        FooterViewModel = notFound;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    var fake = IoC.Get<FakeViewModel>();
                    fake.SetNotFound(layout.Footer.Target);
                    FooterViewModel = fake;
                }
            }
            if (layout.Body != null)
            {
                try
                {
                    if (layout.Body.ToolBar == null)
                    {
                        ToolBarVM = null;
                    }
                    else
                    {

                        if (!string.IsNullOrEmpty(layout.Body.ToolBar.Target))
                        {
                            ToolBarVM = IoC.Get<IView>(layout.Body.ToolBar.Target);
                        }
                    }
                }
                catch (Exception)
                {
                    var fake = IoC.Get<FakeViewModel>();
                    ToolBarVM = fake;
                }
            }
            // 保證背對背
            router.Main = this;
            // Assigned before the first page is selected below, because the SelectedPage setter
            // reaches router.CheckPushStash through OnSelectedPageChanged.
            this.router = router;
            List<Page> pages = layout.Body?.Pages?.Children;


            // Display names must be localized before pages are matched by Name, both for Init and
            // for the Jump below.
            LayoutMenu(pages);
            // Menu item paths are made from the page names LayoutMenu has just set.
            if (pages != null) layout.Body.Pages.Init();

            // A body with no pages has nothing to select or route to.
            if (pages != null && pages.Count > 0)
            {
                if (string.IsNullOrEmpty(CommonInfo.PageName))
                {
                    // The assignment runs right to left. SelectedPage is set first, which switches
                    // content and notifies the router, and then FirstPage, which also writes
                    // PageName. The first listed page is used even when IsHide collapses it.
                    FirstPage = SelectedPage = pages[0];
                }
                else
                {
                    // 如果有登入路由登入
                    FirstPage = pages[0];
                    // The stored page key is localized before routing, because Jump matches path
                    // segments against localized Name values. For example, a key resolving to
                    // 'Orders' becomes '/Orders'. If no menu page has that name, nothing is
                    // selected and only FirstPage is set.
                    Jump("/" + CommonInfo.PageName.GetMessage());
                }
            }
            // Subscribing last means device, state and language events are handled only once the
            // menus, status lights and content exist.
            eventAggregator.Subscribe(this);
        }
        /// <summary>
        /// Rebuilds MainMenuItems from the layout pages, writing each page's and menu item's
        /// display Name from its LangName in the current language. It runs at startup and again
        /// from SetLang. A null or empty list leaves MainMenuItems as it was.
        /// </summary>
        public void LayoutMenu(List<Page> pages)
        {
            if (pages != null && pages.Count > 0)
            {
                var menuPages = new BindableCollection<Page>();
                foreach (var page in pages)
                {
                    page.Name = page.LangName.GetMessage();
                    // IsHide is compared case-insensitively. Empty, 'false' or 'False' shows the
                    // page, while any other text, such as 'true' or 'yes', collapses it.
                    if (string.IsNullOrEmpty(page.IsHide) || page.IsHide.ToLower() == "false")
                    {
                        page.IsVisibility=Visibility.Visible;
                    }
                    else {
                        page.IsVisibility = Visibility.Collapsed;
                    }
                    if (page.Menu != null)
                    {
                        // Only top-level items and their direct children are renamed, and each
                        // item must have a non-null Children collection. The renamed items are
                        // then cleared from page.Menu.Items and added back in the same order.
                        var items = new BindableCollection<Core.Layout.MenuItem>();
                        foreach (var item in page.Menu.Items)
                        {

                            item.Name = item.LangName.GetMessage();
                            foreach (var child in item.Children) child.Name = child.LangName.GetMessage();
                            items.Add(item);
                        }

                        page.Menu.Items.Clear();

                        foreach (var item in items)
                        {
                            page.Menu.Items.Add(item);
                        }
                         
                    }
                    menuPages.Add(page);


                }
                MainMenuItems = menuPages;
             }
        } 
        /// <summary>
        /// Swaps the application's language resource dictionary and re-localizes the menus. First,
        /// for every file in the Language folder beside the executable whose full path contains
        /// 'MivaLia', any merged dictionary with an equal Source URI is removed; a missing folder
        /// skips this removal. Then '&lt;lang&gt;.xaml' is added, so lang 'en-US' loads
        /// '../Language/en-US.xaml' relative to the site of origin.
        /// </summary>
        public void SetLang(string lang)
        {
            var languagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language");
            if (Directory.Exists(languagePath))
            {
                DirectoryInfo languageFolder = new DirectoryInfo(languagePath);
                var files = languageFolder.GetFiles();
                foreach (var item in files)
                {
                    if (item.FullName.Contains("MivaLia"))
                    {
                        var dictionary = new ResourceDictionary()
                        {
                            Source = new Uri("pack://siteoforigin:,,,/../Language/" +
                         item.Name, UriKind.RelativeOrAbsolute)
                        };
                        // The match uses Uri equality with a URI built the same way, so
                        // dictionaries merged under any other URI form stay loaded.
                        ResourceDictionary loaded = Application.Current.Resources.MergedDictionaries.
                                                          FirstOrDefault(s => s.Source == dictionary.Source);
                        if (loaded != null)
                        {
                            Application.Current.Resources.MergedDictionaries.Remove(loaded);
                        }

                    }

                }
            }

            ResourceDictionary resource = new ResourceDictionary()
            {
                Source = new Uri("pack://siteoforigin:,,,/../Language/" + lang.ToString() + ".xaml", UriKind.RelativeOrAbsolute)
            };
            // Added at the end of MergedDictionaries. In WPF lookup, later merged dictionaries
            // take precedence for duplicate keys.
            Application.Current.Resources.MergedDictionaries.Add(resource);

            Layout.Layout layout = CommonInfo.Layout;

            if (layout == null) return;

            List<Page> pages = layout.Body?.Pages?.Children;

            // Page and menu names are recomputed through GetMessage after the switch, and Init
            // runs again on the renamed pages.
            LayoutMenu(pages);
            if (pages != null) layout.Body.Pages.Init();
        } 


        // Navigation
        /// <summary>
        /// 切換主選單
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public void OnSelectedPageChanged(object oldValue, object newValue)
        {
            // Does nothing while Content is null. Otherwise it drops any cover page from view,
            // gives the router the new page's Name, and hands the page to ContentViewModel for
            // display.
            if (Content != null)
            {
                CoverPageView = null;
                router.CheckPushStash(SelectedPage.Name); 
                Content.SelectedPage = SelectedPage;
            }
        }
        public void PopupLoaded(object sender, RoutedEventArgs e)
        {
            // Handler for the tool box popup's Loaded event. It must have run before ToggleToolBox
            // opens the tool box.
            popup = (sender as System.Windows.Controls.Primitives.Popup);
        }
        /// <summary>
        /// 覆蓋當前頁面
        /// </summary>
        /// <param name="name"></param>
        public void Push(string name)
        {
            // GetPageInstance returns null for an unknown name. In that case the cover and its
            // control bar end up cleared, while PageName still shows the localized name.
            IPage page = GetPageInstance(name);
            if (page is Screen screen)
            {
                // Screens are activated through the conductor so that Top can later deactivate
                // them. Pages that are not Screens are shown without activation.
                ActivateItem(screen);
            }
            CoverPageView = page;
            if (page is IHaveControlBar pageWithControlBar)
            {
                CoverPageControlBar = pageWithControlBar.ControlBar;
            }
            else
            {
                CoverPageControlBar = null;
            }
            PageName = name.GetMessage();
        }
        /// <summary>
        /// 覆蓋當前頁面, 帶參數
        /// </summary>
        /// <param name="name"></param>
        /// <param name="args"></param>
        public void PushWithArgs(string name, params object[] args)
        {
            IPage page = GetPageInstance(name);
            // Call order: BeforePush runs on the instance before it is activated and shown. Pushed
            // runs only after the cover, control bar and PageName are set.
            InvokeMethod(page, "BeforePush", args);
            if (page is Screen screen)
            {
                ActivateItem(screen);
            }
            CoverPageView = page;
            if (page is IHaveControlBar pageWithControlBar)
            {
                CoverPageControlBar = pageWithControlBar.ControlBar;
            }
            else
            {
                CoverPageControlBar = null;
            }
            PageName = name.GetMessage();
            InvokeMethod(page, "Pushed", args);
        }
        /// <summary>
        /// Calls a public instance member by name through reflection, and skips the call when the
        /// object is null or the type has no public member of that name. The whole args array is
        /// passed as one argument, so the target must take a single object[] parameter. For
        /// example, InvokeMethod(p, "Pushed", 1, "a") calls Pushed(new object[] { 1, "a" }).
        /// </summary>
        public void InvokeMethod(Object obj, string name, params object[] args)
        {
            // A page that could not be resolved has nothing to invoke.
            if (obj == null) return;
            Type type = obj.GetType();
            // GetMembers returns methods, properties, fields and events alike, so any public
            // member with this name passes the check.
            bool exists = type.GetMembers().Any(mi => mi.Name == name);
            if (exists)
            {
                try
                {
                    type.InvokeMember(name, System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance, null, obj, new object[] { args });
                }
                catch (Exception exception)
                {
                    // Any exception from binding or from the member itself is logged by message
                    // only and not rethrown, so the caller carries on.
                    ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite(exception.Message, "MivaLia");
                }
            }
        }
        /// <summary>
        /// 回到某頁面 注意 : Top 的 Page 不會更動 只是 CoverPageView 釋放掉了而已
        /// </summary>
        public void Top()
        {
            // 正常要先 DeActivate 再 Destroy (dispose) 
            if (CoverPageView is Screen screen)
            {
                DeactivateItem(screen);
            }
            CoverPageView = null;

            // PageName returns to the selected page's name. That page's instance is then found by
            // its Target, among Content's items first and otherwise from the container, and
            // activated again now that the cover is gone.
            if (SelectedPage != null)
            {
                PageName = SelectedPage.LangName.GetMessage();
                IPage page = GetPageInstance(SelectedPage.Target);
                if (page is Screen pageScreen) // This if means that I can forcibly invoke the ShowDialogView event.
                {
                    pageScreen.TryActivate();
                }
            }
        }
        /// <summary>
        /// 使用路由的方式來覆蓋 頁面  '/First' or '/First/Second' or '/First/Second/Third'
        /// </summary>
        /// <param name="path"></param>
        public void Jump(string path)
        {
            // 使用 IView 避免使用 IPage , IPage 會造成 空間互相參考的問題存在
            // 例如  表單1有一個 按鈕 , 按鈕按下後 呼叫可以 切換到 表單2  , 而 路由會 在 MivaLia 空間 ,若是表單2 參考 MivaLia
            // 這時候就會造成 互相參考 了 , 所以這時候用 IView 反而比較好。 or 路由使用Events 的方式 反而比較好 . 
            try
            {
                // Empty paths and paths the regex rejects return without changing anything.
                if (string.IsNullOrEmpty(path)) { return; }

                if (urlRegex.IsMatch(path))
                    {
                        // Empty entries are dropped, so '/Orders//Detail' yields ['Orders',
                        // 'Detail']. Segment 0 names a menu page by its localized Name, segment 1
                        // a top-level menu item, and segment 2 a child of that item.
                        string[] parts = path.Split(
                            "/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    Page page = null;
                    if (parts.Length > 0)
                    { page = MainMenuItems.FirstOrDefault(p => p.Name == parts[0]); }

                    if (page != null)
                        {


                            // Top runs before the new selection, so any cover page is deactivated
                            // and the previously selected page is activated again first.
                            Top();

                            if (page.Menu != null && page.Menu.Items != null && page.Menu.Items.Count() > 0)
                            {
                                // With one segment the page's menu selection is left as it is.
                                // With more than three segments, only the page is selected.
                                if (parts.Length == 2)
                                {
                                    var childItem = page.Menu.Items.FirstOrDefault(i => i.Name == parts[1]);
                                    if (childItem != null)
                                    {
                                        page.Menu.SelectedMenuItem = childItem;
                                    }
                                }
                                else if (parts.Length == 3)
                                {
                                    var childItem = page.Menu.Items.FirstOrDefault(i => i.Name == parts[1]);
                                    if (childItem != null && childItem.Children != null && childItem.Children.Count() > 0)
                                    {
                                        var childChildItem = childItem.Children.FirstOrDefault(i => i.Name == parts[2]);
                                        if (childChildItem != null)
                                        {
                                            page.Menu.SelectedMenuItem = childChildItem;
                                        }
                                    }
                                }
                            }

                            // If this page is already selected, the setter does nothing, so the
                            // explicit activation below is what refreshes it.
                            SelectedPage = page;
                            IPage pageInstance = GetPageInstance(SelectedPage.Target);
                            if (pageInstance is Screen pageScreen) // This if means that I can forcibly invoke the ShowDialogView event.
                            {
                                pageScreen.TryActivate();
                            }
                        }
                    }
                }
                
            catch (Exception ex)
            {
                ZallaVoGeneralLog.Extension.LogManagerExtension.LogErrorWrite(ex, "MivaLia", ex.Source, "", ex.ToString());
            }
            
            
        }
        /// <summary>
        /// 使用路由的方式來覆蓋 頁面  '/First' or '/First/Second' or '/First/Second/Third'
        /// </summary>
        /// <param name="path"></param>
        public void Jump(string path, params object[] args)
        {
            // A call with only a path binds to the other overload, because C# prefers the
            // non-params form; this overload runs when args are given. Unlike the other, it
            // catches no exceptions, and a null MainMenuItems simply finds no page.
            if (string.IsNullOrEmpty(path)) { }
            else
            if (urlRegex.IsMatch(path))
            {
                string[] parts = path.Split(
                    "/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                var page =
                    MainMenuItems?.FirstOrDefault(p => p.Name == parts[0]);

                if (page != null)
                {


                    Top();

                    if (page.Menu != null && page.Menu.Items != null && page.Menu.Items.Any())
                    {
                        if (parts.Length == 2)
                        {
                            var childItem = page.Menu.Items.FirstOrDefault(i => i.Name == parts[1]);
                            if (childItem != null)
                            {
                                page.Menu.SelectedMenuItem = childItem;
                            }
                        }
                        else if (parts.Length == 3)
                        {
                            var childItem = page.Menu.Items.FirstOrDefault(i => i.Name == parts[1]);
                            if (childItem != null && childItem.Children != null && childItem.Children.Any())
                            {
                                var childChildItem = childItem.Children.FirstOrDefault(i => i.Name == parts[2]);
                                if (childChildItem != null)
                                {
                                    page.Menu.SelectedMenuItem = childChildItem;
                                }
                            }
                        }
                    }

                    SelectedPage = page;
                    IPage pageInstance = GetPageInstance(SelectedPage.Target);
                    if (pageInstance is Screen pageScreen) // This if means that I can forcibly invoke the ShowDialogView event.
                    {
                        pageScreen.TryActivate();
                    }
                    // Here BeforePush runs after the page is selected and activated, the reverse
                    // of PushWithArgs, and Pushed is never called.
                    InvokeMethod(pageInstance, "BeforePush", args);

                }
            }
        }

        // Dialog
        /// <summary>
        /// 顯示dialog  範例 ShowDialog("DataCellDialog");
        /// </summary>
        /// <param name="name"></param>
        public void ShowDialog(string name, bool showBtn = true)
        {
            try
            {
                // If the container cannot resolve the name, the exception is swallowed and the
                // dialog state stays as it was.
                DialogContent = IoC.Get<IView>(name);
                IsDialogShow = true;
                IsDialogButtonShow = showBtn;
            }
            catch
            {
            }
        }
        /// <summary>
        /// 顯示dialog  範例使用端 var model = new DataCellDialogViewModel(); ShowDialog(model);
        /// </summary>
        /// <param name="view"></param>
        public void ShowDialog(IView view, bool showBtn = true)
        {
            // A null view is ignored and leaves the current dialog in place.
            if (view != null)
            {
                DialogContent = view;
                IsDialogShow = true;
                IsDialogButtonShow = showBtn;
            }
        }
        /// <summary>
        /// 關閉dialog。
        /// </summary>
        public void CloseDialog()
        {
            if (DialogContent is Screen screen)
            {
                DeactivateItem(screen);
            }
            DialogContent = null;
            // IsDialogButtonShow keeps its value, since each ShowDialog call sets it again.
            IsDialogShow = false;
        }
        public IPage GetPageInstance(string name)
        {
            try
            {
                // Returns null for an empty name, or when any lookup throws, including an unknown
                // container key or a null Content.
                if (string.IsNullOrEmpty(name)) return null;


                // Instance 取得當前在 Content Collection key => Borrow Page中的符合者。  
                IPage instance =
                       Content.Items.FirstOrDefault(
                           p => p.GetType().GetProperty("Name")?.GetValue(p)?.ToString() == name);



                // An existing instance among Content's items wins; it is matched by the string
                // value of a public Name property, and types without such a property never match.
                // Only when nothing matches is the page resolved from the container by key.
                if (instance == null)
                {
                    // this will instance page key =>    Borrow Page  & Note: Borrow Page is not RawView , RawView  on Order (ex 借閱單管理5:2) 
                    instance = IoC.Get<IPage>(name);
                }
                return instance;
            }
            catch (Exception)
            {

                return null;
            }
        }

        public void ToggleToolBox()
        {
            // Flips visibility. The panel is positioned only when opening.
            IsToolBoxShow = !IsToolBoxShow;
            if (IsToolBoxShow)
            {
                var control = View as System.Windows.Controls.Control;
                var panel = (popup.Child as System.Windows.Controls.Grid);

                // Right-aligns the panel with the main view: a view 1200 wide and a panel 300 wide
                // give an offset of 900. This needs the popup from PopupLoaded, a Grid as its
                // child and a Control as the view.
                popup.HorizontalOffset = control.ActualWidth - panel.ActualWidth;
            }
        }
        public void ToggleShowToolBox(bool isShow)
        {
            // The top-most setting is read again from the system config on every call, before the
            // tool box is shown or hidden.
            IsToolBoxTopMost = commonInfo.SystemConfig.IsTopMost;
            IsToolBoxShow = isShow;
        }

        public void Handle(LanguageChangeEvent message)
        {
            SetLang(message.Language);
        }
        /// <summary>
        /// Accepts paths made of one or more segments that each start with '/', where the whole
        /// path does not end with '.'. '/Orders' and '/Orders/Detail' match, while 'Orders', '/'
        /// and '/Orders.' do not.
        /// </summary>
        private static readonly Regex urlRegex = new Regex(@"^(\/[\w\s()-.]*[^.])+$", RegexOptions.Compiled);

        public void Handle(DeviceStatusChanged message)
        {
            if (StatusCollection != null && StatusCollection.Count() > 0)
            {
                foreach (var item in StatusCollection)
                {
                    // Every light whose Binding equals the device name takes the new status, so
                    // several lights can follow one device. A name with no matching light changes
                    // nothing.
                    if (item.Binding == message.Name)
                        item.Status = message.Status;
                }
            }
        }

        public void Handle(StateChangedEvent message)
        {
            try
            {
                var noStateName = false;
                // An empty StateName means the state lists are ignored and only rights decide.
                if (string.IsNullOrEmpty(message.StateName))
                {
                    noStateName = true;
                }
                // Rights map a right id to a pair: Item1 sets enabled and Item2 sets visible. A
                // page with no right id, no entry, or a null half keeps that default of true.
                var rights = IoC.Get<IUserManager>().GetCurrentRights();
                foreach (var page in MainMenuItems)
                {
                    var enable = true;
                    var visibility = true;
                    if (page.UserRightId != null)
                    {
                        if (rights.ContainsKey(page.UserRightId))
                        {
                            if (rights[page.UserRightId].Item1.HasValue)
                            {
                                enable = rights[page.UserRightId].Item1.Value;
                            }
                            if (rights[page.UserRightId].Item2.HasValue)
                            {
                                visibility = rights[page.UserRightId].Item2.Value;
                            }
                        }
                    }
                    // Each event starts again from the rights, so a state effect from an earlier
                    // event is undone. The IsHide visibility chosen in LayoutMenu is replaced here
                    // too.
                    page.IsEnabled = enable;
                    page.IsVisibility = visibility ? Visibility.Visible : Visibility.Collapsed;
                    if (message.StateType == "Disable")
                    {
                        // DisabledState is a ';'-separated list matched exactly, with no trimming.
                        // With 'Run;Pause', a Disable event for 'Pause' disables the page, while
                        // 'Stop' or ' Pause' leaves it enabled.
                        page.IsEnabled = enable && (noStateName || string.IsNullOrEmpty(page.DisabledState) || !page.DisabledState.Split(';').Contains(message.StateName));
                    }
                    if (message.StateType == "Invisible")
                    {
                        // Invisible events work the same way on InvisibleState. Any other
                        // StateType applies rights only.
                        page.IsVisibility = visibility && (noStateName || string.IsNullOrEmpty(page.InvisibleState) || !page.InvisibleState.Split(';').Contains(message.StateName)) ? Visibility.Visible : Visibility.Collapsed;
                    }

                    if (page.Menu != null && page.Menu.Items != null)
                    {
                        foreach (var menuItem in page.Menu.Items)
                        {
                            // Menu items are updated even when the page itself ends up disabled or
                            // collapsed.
                            LoadMenuItemState(menuItem, message);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception stops the loop, leaving earlier pages updated, and is only written
                // to the console.
                Console.WriteLine(ex.Message);

            }
        }

        public void LoadMenuItemState(MivaLia.Core.Layout.MenuItem menuItem, StateChangedEvent message)
        {
            // Applies the page rules to one menu item, then recurses into its children at every
            // depth, reading the rights again for each item.
            var noStateName = false;
            if (string.IsNullOrEmpty(message.StateName))
            {
                noStateName = true;
            }
            var rights = IoC.Get<IUserManager>().GetCurrentRights();
            var enable = true;
            var visibility = true;
            // Only Item2 of the right is read for menu items, so StateEnable starts true and
            // changes only through a Disable state.
            if (menuItem.UserRightId != null)
            {
                if (rights.ContainsKey(menuItem.UserRightId))
                {

                    if (rights[menuItem.UserRightId].Item2.HasValue)
                    {
                        visibility = rights[menuItem.UserRightId].Item2.Value;
                    }
                }
            }
            menuItem.StateEnable = enable;
            menuItem.StateVisibility = visibility ? Visibility.Visible : Visibility.Collapsed;
            if (message.StateType == "Disable")
            {
                menuItem.StateEnable = enable && (noStateName || string.IsNullOrEmpty(menuItem.DisabledState) || !menuItem.DisabledState.Split(';').Contains(message.StateName));
            }
            if (message.StateType == "Invisible")
            {
                menuItem.StateVisibility = visibility && (noStateName || string.IsNullOrEmpty(menuItem.InvisibleState) || !menuItem.InvisibleState.Split(';').Contains(message.StateName)) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (menuItem.Children != null)
            {
                foreach (var child in menuItem.Children)
                {
                    LoadMenuItemState(child, message);
                }
            }
        }
    }
}
