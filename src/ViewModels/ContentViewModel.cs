/*
 * Holds the page view models and keeps one of them active at a time. It also drives the side menu,
 * the menu buttons and the control bar for whichever page is selected. Setting SelectedPage runs
 * OnSelectedPageChanged, which picks a menu item using visibility and user rights, then activates
 * a view through SwitchToView. It then copies the page's menu into a fixed twelve-slot list and
 * resolves the control bar. Side-menu clicks and button presses take the same path of SwitchToView
 * plus a control bar lookup. SwitchToView also hooks parameter pages, so that edits and accepts
 * set or clear star flags across the layout held by CommonInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using ZallaVoGeneralLog.Extension;
using ZallavoControl.Controls;
using ZallavoControl.Data;
using MivaLia.Common;
using MivaLia.Core.Common;
using MivaLia.Core.Interfaces;
using MivaLia.Core.Layout;
using MivaLia.Fake;
using MivaLia.Interfaces;
using MivaLia.Layout;
using Menu = MivaLia.Core.Layout.Menu;
using MenuItem = MivaLia.Core.Layout.MenuItem;
using Page = MivaLia.Layout.Page;

namespace MivaLia.ViewModels
{
    /// <summary>
    /// Stylet conductor over IPage with one active item; the constructor fills Items, and pages
    /// that are not in Items can still be resolved by name and activated.
    /// </summary>
    public class ContentViewModel : Stylet.Conductor<IPage>.Collection.OneActive
    {
        #region Field
        /// <summary>
        /// Holds the selected page's menu only while that menu has items, otherwise null.
        /// </summary>
        private Menu sideMenu;
        private IEnumerable<IButton> buttons;
        private bool hasMenu;
        /// <summary>
        /// Backing field for SelectedPage; the setter runs the page-change logic only when the
        /// value really changes.
        /// </summary>
        private Page selectedPage;
        private IView controlBar;
        // The star handlers given to parameter pages, one pair a view name: ParameterChanged, ValueAccepted.
        private readonly Dictionary<string, EventHandler[]> parameterHandlers = new Dictionary<string, EventHandler[]>();
        #endregion

        #region Property
        public Menu SideMenu
        {
            get { return this.sideMenu; }
            set
            {
                if (Equals(this.sideMenu, value))
                    return;
                this.sideMenu = value;
                this.OnPropertyChanged(nameof(SideMenu));
            }
        }

        /// <summary>
        /// Fixed slots with Index 1 to 12, rebuilt on every page change; side menu items are copied
        /// into the slot with the same Index, so an item whose Index is outside 1..12 gets no slot.
        /// </summary>
        private ObservableCollection<MenuItem> menuItemList = new ObservableCollection<MenuItem>();
        public ObservableCollection<MenuItem> MenuItemList
        {
            get { return menuItemList; }
            set
            {
                if (Equals(this.menuItemList, value))
                    return;
                this.menuItemList = value;
                this.OnPropertyChanged(nameof(MenuItemList));
            }
        }

        public IEnumerable<IButton> Buttons
        {
            get { return this.buttons; }
            set
            {
                if (Equals(this.buttons, value))
                    return;
                this.buttons = value;
                this.OnPropertyChanged(nameof(Buttons));
            }
        }
        public bool HasMenu
        {
            get { return this.hasMenu; }
            set
            {
                if (this.hasMenu == value)
                    return;
                this.hasMenu = value;
                this.OnPropertyChanged(nameof(HasMenu));
            }
        }
        public Page SelectedPage
        {
            get { return this.selectedPage; }
            set
            {
                if (Equals(this.selectedPage, value))
                    return;
                // The property change is raised before OnSelectedPageChanged, so bindings see the
                // new page while the menu, view and control bar still belong to the old one.
                this.selectedPage = value;
                this.OnPropertyChanged(nameof(SelectedPage));
                this.OnSelectedPageChanged();
            }
        }

        public IView ControlBar
        {
            get { return this.controlBar; }
            set
            {
                if (Equals(this.controlBar, value))
                    return;
                this.controlBar = value;
                this.OnPropertyChanged(nameof(ControlBar));
            }
        }
        #endregion

        #region Constructor

        public ContentViewModel(IEnumerable<IPage> pageVms, IEnumerable<IButton> buttons)
        {
            // Every injected page becomes a conductor item, so SwitchToView can find it by name
            // without going to IoC.
            this.Items.AddRange(pageVms);
            InitMenuItemList();
            this.Buttons = buttons;
        }

        private void InitMenuItemList()
        {
             // Clear then add fresh MenuItem objects, so values copied from the previous page's
             // menu never carry over into slots the new menu does not fill.
             this.MenuItemList.Clear();
            for (int i = 1; i <= 12; i++)
            {
                this.MenuItemList.Add(new MenuItem() { Index = i });
            }
        }

        #endregion

        #region Method
        /// <summary>
        /// With no page, it clears the menu flag and the control bar. Without a menu, it shows the
        /// page's own target. With a menu, it fixes visibility, validates or picks the selected
        /// item, and shows that item's target (or the page target when the item has none). In every
        /// page case it then syncs MenuItemList and resolves the control bar.
        /// </summary>
        public void OnSelectedPageChanged()
        {
            if (this.SelectedPage == null)
            {
                this.HasMenu = false;
                this.ControlBar = null;
            }
            else
            {
                var menu = this.SelectedPage.Menu;
                // A null menu or null Items makes the lifted comparison false, so HasMenu is
                // false.
                this.HasMenu = menu?.Items?.Count > 0;
                if (!this.HasMenu)
                {
                    this.SwitchToView(this.SelectedPage.Target);
                }
                else
                {
                    // Visibility is set before the selection check so that an item just hidden by
                    // rights is not kept as the selection.
                    SetMenuItemIsVisible(menu);
                    // A new selection is picked when there is none, when it is now hidden, or when
                    // it has no target to show.
                    if (menu.SelectedMenuItem == null || !menu.SelectedMenuItem.IsVisible || string.IsNullOrEmpty(menu.SelectedMenuItem.Target))
                    {
                        var firstVisibleItem = menu.Items.FirstOrDefault(t => t.IsVisible);//第一个是可以被B_权限控制的Item
                        // With every item hidden there is none, and the page's own target is shown.
                        var firstItem = firstVisibleItem == null || firstVisibleItem.Children.Count == 0 ? firstVisibleItem : firstVisibleItem.Children.First();
                        // If the first visible item has children, its first child is selected
                        // instead of the item itself.
                        menu.SelectedMenuItem =firstItem;
                    }
                    else
                    {
                        // The kept selection is checked against the current rights, where Item1 is
                        // read as read access and Item2 as write access; a null value counts as
                        // granted.
                        var userRights = IoC.Get<IUserManager>().GetCurrentRights();
                        if (menu.SelectedMenuItem.UserRightId != null)
                        {
                            if (userRights.ContainsKey(menu.SelectedMenuItem.UserRightId))
                            {
                                var read = !userRights[menu.SelectedMenuItem.UserRightId].Item1.HasValue || userRights[menu.SelectedMenuItem.UserRightId].Item1.Value == true;
                                var write = !userRights[menu.SelectedMenuItem.UserRightId].Item2.HasValue || userRights[menu.SelectedMenuItem.UserRightId].Item2.Value == true;
                                // When either right is denied, every menu item is scanned; the
                                // break only leaves the inner loop, so the last item whose
                                // UserRightId is a key in the rights wins. Example: items A(r1)
                                // and B(r2) with both keys present selects B. If no item matches,
                                // the selection is unchanged.
                                if (!read || !write)
                                {
                                    MenuItem itemWithRight = null;
                                    foreach (var item in menu.Items)
                                    {
                                        foreach (var right in userRights)
                                        {
                                            if (item.UserRightId == right.Key)
                                            {
                                                itemWithRight = item;
                                                break;
                                            }
                                        }
                                    }
                                    menu.SelectedMenuItem = itemWithRight == null ? menu.SelectedMenuItem : itemWithRight;
                                }
                            }
                        }
                    }
                    // An item without a target falls back to the page's own target, which is shown
                    // fully enabled.
                    if (string.IsNullOrEmpty(menu.SelectedMenuItem?.Target))
                    {
                        this.SwitchToView(this.SelectedPage.Target);
                    }
                    else
                    {
                        // CurrentRoleId must have a value here, since Value on an empty nullable
                        // throws InvalidOperationException.
                        var isEnable = IoC.Get<IUserManager>().GetControlIsEnabled(menu.SelectedMenuItem.UserRightId, IoC.Get<IUserManager>().CurrentRoleId.Value);
                        this.SwitchToView(menu.SelectedMenuItem.Target, isEnable);
                    }
                }
                this.SideMenu = this.HasMenu ? menu : null;

                ///首次进入页面为了保持侧边菜单数量相同，需要调用一次方法
                this.InitMenuItemList();
                ///同步菜单数据
                if (this.SideMenu != null)
                {
                    // Items are matched to slots by Index, and eight fields are copied. IsVisible,
                    // IsShowStar and Children stay as set on the fresh slot objects.
                    foreach (var item in this.SideMenu.Items.ToList())
                    {
                        foreach (var listItem in this.MenuItemList.ToList())
                        {
                            if (item.Index == listItem.Index)
                            {
                                listItem.Name = item.Name;
                                listItem.LangName = item.LangName;
                                listItem.Target = item.Target;
                                listItem.Path = item.Path;
                                listItem.UserRightId = item.UserRightId;
                                listItem.TopLeftContent = item.TopLeftContent;
                                listItem.ControlBarTarget = item.ControlBarTarget;
                                listItem.IconGeometry = item.IconGeometry;
                            }
                        }
                    }
                }
                IView controlBarView;
                try
                {
                    // Control bar priority runs from the selected menu item's ControlBarTarget, to
                    // the page's ControlBarTarget, to none; the null-conditional covers a menu
                    // left with no selection.
                    if (this.HasMenu && !string.IsNullOrEmpty(this.SelectedPage.Menu.SelectedMenuItem?.ControlBarTarget))
                    {
                        controlBarView = IoC.Get<IView>(this.SelectedPage.Menu.SelectedMenuItem.ControlBarTarget);
                    }
                    else if (!string.IsNullOrEmpty(this.SelectedPage.ControlBarTarget))
                    {
                        controlBarView = IoC.Get<IView>(this.SelectedPage.ControlBarTarget);
                    }
                    else
                    {
                        controlBarView = null;
                    }
                }
                catch (Exception ex)
                {
                    // A failed IoC resolution is logged, and a FakeViewModel carrying the
                    // exception message is shown as the control bar instead of leaving it unset.
                    ex.Message.LogErrorWrite("MivaLia");
                    var view = IoC.Get<FakeViewModel>();
                    view.ErrorStr = ex.Message;
                    controlBarView = view;
                }
                this.ControlBar = controlBarView;
            }
        }

        /// <summary>
        /// 设置Item是否可见
        /// </summary>
        /// <param name="menu"></param>
        public void SetMenuItemIsVisible(Menu menu)
        {
            // Every item is reset to visible first, so flags from an earlier role or page do not
            // persist.
            foreach (var item in menu.Items)
            {
                item.IsVisible = true;
            }
            // Role level 0 skips the rights filter and sees every item; only higher levels can
            // have items hidden.
            if (IoC.Get<IUserManager>().CurrentRoleLevel > 0)
            {
                if (menu != null && menu.Items.Count>0)
                {
                    foreach (var item in menu.Items)
                    {
                        if (item.UserRightId != null && UserRightHelper.ControlRightList.ContainsKey(item.UserRightId))
                        {
                            var values = UserRightHelper.ControlRightList[item.UserRightId];
                            // Only an explicit false in Item2 of the control rights hides an item;
                            // a missing entry, null or true keeps it visible.
                            if (values.Item2.HasValue && !values.Item2.Value)
                            {
                                item.IsVisible = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a side menu click: the clicked item's Header must be a MenuItem. Its target is
        /// shown with the enabled state from the user's rights, and the control bar is rebuilt with
        /// the item-then-page priority.
        /// </summary>
        public void OnSelectedMenuItemChanged(object sender, FunctionEventArgs<object> e)
        {
            if (e.Info is SideMenuItem sideMenuItem)
            {
                var menuItem = sideMenuItem.Header as MenuItem;
                var isEnable = IoC.Get<IUserManager>().GetControlIsEnabled(menuItem.UserRightId, IoC.Get<IUserManager>().CurrentRoleId.Value);
                this.SwitchToView(menuItem.Target, isEnable);
                IView controlBarView;
                try
                {
                    if (!string.IsNullOrEmpty(menuItem.ControlBarTarget))
                    {
                        controlBarView = IoC.Get<IView>(menuItem.ControlBarTarget);
                    }
                    else if (!string.IsNullOrEmpty(this.SelectedPage.ControlBarTarget))
                    {
                        controlBarView = IoC.Get<IView>(this.SelectedPage.ControlBarTarget);
                    }
                    else
                    {
                        controlBarView = null;
                    }
                }
                catch (Exception ex)
                {
                    ex.Message.LogErrorWrite("MivaLia");
                    var view = IoC.Get<FakeViewModel>();
                    view.ErrorStr = ex.Message;
                    controlBarView = view;
                }
                this.ControlBar = controlBarView;
            }
        }

        public void MouseUpEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse-up from an icon button forwards the button's content text to the first
            // IButton, so Buttons must hold at least one entry or First throws.
            var icon = sender as IconButton;
            if (icon != null)
            {
                if (icon.Content != null)
                {
                    this.Buttons.First().TriggerMouseUp(icon.Content.ToString());
                }
            }
        }

        public void MouseDownEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var button = sender as IconButton;
            if (button != null)
            {
                // A non-empty Tag marks a menu button: the slot whose Name equals the button
                // content is shown. Otherwise the press is forwarded to the first IButton like
                // mouse-up.
                if (button.Tag != null && !string.IsNullOrEmpty(button.Tag?.ToString()))
                {
                    // Matching is by display name, so with duplicate names the slot with the
                    // lowest Index wins.
                    var menuItem = MenuItemList.FirstOrDefault(m => m.Name == button.Content.ToString());
                    if (menuItem != null)
                    {
                        var isEnable = IoC.Get<IUserManager>().GetControlIsEnabled(menuItem.UserRightId, IoC.Get<IUserManager>().CurrentRoleId.Value);
                        this.SwitchToView(menuItem.Target, isEnable);
                        IView controlBarView;
                        try
                        {
                            if (!string.IsNullOrEmpty(menuItem.ControlBarTarget))
                            {
                                controlBarView = IoC.Get<IView>(menuItem.ControlBarTarget);
                            }
                            else if (!string.IsNullOrEmpty(this.SelectedPage.ControlBarTarget))
                            {
                                controlBarView = IoC.Get<IView>(this.SelectedPage.ControlBarTarget);
                            }
                            else
                            {
                                controlBarView = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            ex.Message.LogErrorWrite("MivaLia");
                            var view = IoC.Get<FakeViewModel>();
                            view.ErrorStr = ex.Message;
                            controlBarView = view;
                        }
                        this.ControlBar = controlBarView;
                    }
                }
                else
                {
                    if (button.Content != null)
                    {
                        this.Buttons.First().TriggerMouseDown(button.Content.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Resolves a page by name, first among Items and then through IoC, and activates it. For
        /// parameter pages it attaches the star handlers, and it applies isEnable to the page's
        /// view. An empty name or a page that cannot be resolved activates a FakeViewModel marked
        /// as not found.
        /// </summary>
        private void SwitchToView(string viewName, bool isEnable=true)
        {
            if (!string.IsNullOrEmpty(viewName))
            {
                // Pages are matched by their reflected Name property, not by type.
                var page = this.Items.FirstOrDefault(p => this.GetPageName(p) == viewName);
                if (page == null)
                {
                    try
                    {
                        // Any resolution failure is swallowed, so an unknown name falls through to
                        // the not-found page instead of throwing.
                        page = IoC.Get<IPage>(viewName);
                    }
                    catch
                    {
                    }
                }
                if (page != null)
                {
                    var parameterPage = page as IParameterPage;
                    if (parameterPage != null)
                    {
                        if (parameterPage.ParameterHelper != null)
                        {
                            // ParameterChanged stars this view's menu entries and pages.
                            // ValueAccepted passes false to clear the star again.
                            // The handlers are made once a view name, so detaching removes the
                            // ones attached on an earlier switch.
                            if (!parameterHandlers.TryGetValue(viewName, out EventHandler[] handlers))
                                parameterHandlers[viewName] = handlers = new EventHandler[] { (o, e) => ParameterChanged(viewName), (o, e) => ParameterChanged(viewName, false) };
                            // Removing before adding keeps exactly one subscription per handler,
                            // however many times the same view is switched to.
                            parameterPage.ParameterHelper.ParameterChanged -= handlers[0];
                            parameterPage.ParameterHelper.ParameterChanged += handlers[0];
                            parameterPage.ParameterHelper.ValueAccepted -= handlers[1];
                            parameterPage.ParameterHelper.ValueAccepted += handlers[1];
                        }
                    }
                    // Activation comes before the enabled flag is applied; if the screen has no
                    // view attached yet, isEnable is not applied on this switch.
                    this.ActivateItem(page);

                    var screen = page as Stylet.Screen;
                    if (screen != null)
                    {
                        if (screen.View != null)
                        {
                            screen.View.IsEnabled = isEnable;
                        }
                    }
                    // Return so the not-found page below is reached only when nothing was
                    // activated.
                    return;
                }
            }
            // Reached for an empty name or when neither Items nor IoC yields a page.
            var fakeViewModel = IoC.Get<FakeViewModel>();
            fakeViewModel.SetNotFound(viewName);
            this.ActivateItem(fakeViewModel);
        }

        /// <summary>
        /// Reads a public Name property by reflection; a type without one yields an empty string,
        /// which never matches the non-empty names SwitchToView searches for.
        /// </summary>
        private string GetPageName(object page)
        {
            var nameProperty = page.GetType().GetProperty("Name");
            if (nameProperty != null)
                return nameProperty.GetValue(page).ToString();
            return string.Empty;
        }

        /// <summary>
        /// Walks every page in the layout. Menu items and children whose Target equals the name get
        /// IsShowStar set to value (true on change, false on accept), and each page's star is
        /// recomputed.
        /// </summary>
        private void ParameterChanged(string name, bool value = true)
        {
            var layout = IoC.Get<CommonInfo>().Layout;
            if (layout != null && layout.Body != null && layout.Body.Pages != null && layout.Body.Pages.Children != null)
            {
                foreach (var page in layout.Body.Pages.Children)
                {
                    // The page star is rebuilt from scratch: a Target match contributes only when
                    // value is true, and a page with no target match and no starred menu entries
                    // ends up unstarred.
                    bool pageHasStar = false;

                    if (page.Target == name)
                    {
                        pageHasStar |= value;
                    }

                    if (page.Menu != null && page.Menu.Items != null)
                    {
                        foreach (var menu in page.Menu.Items)
                        {
                            if (menu.Target == name)
                            {
                                menu.IsShowStar = value;
                            }

                            if (menu.Children != null)
                            {
                                foreach (var sub in menu.Children)
                                {
                                    if (sub.Target == name)
                                    {
                                        sub.IsShowStar = value;
                                    }
                                }
                            }

                            // A starred item, or any starred child, stars the page, including
                            // stars left on other entries by earlier calls.
                            if (menu.IsShowStar || menu.Children.Any(c => c.IsShowStar))
                            {
                                pageHasStar = true;
                            }
                        }
                    }
                    page.IsShowStar = pageHasStar;
                }
            }
        }
        #endregion
    }
}
