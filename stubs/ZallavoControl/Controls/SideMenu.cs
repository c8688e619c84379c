// Stand-in for the vendor WPF control library ZallavoControl (not served here): SideMenu and SideMenuItem, a side
// menu whose item containers hold the data item as Header and show its Children nested below it. A click on an
// item raises the menu's SelectionChanged with the clicked SideMenuItem as Info.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ZallavoControl.Data;

namespace ZallavoControl.Controls
{
    public class SideMenu : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<object>>), typeof(SideMenu));

        public event EventHandler<FunctionEventArgs<object>> SelectionChanged
        {
            add
            {
                AddHandler(SelectionChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SelectionChangedEvent, value);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SideMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SideMenuItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            SideMenuItem.Prepare(this, element, item);
        }

        internal void Select(SideMenuItem item)
        {
            RaiseEvent(new FunctionEventArgs<object>(SelectionChangedEvent, this) { Info = item });
        }
    }

    public class SideMenuItem : HeaderedItemsControl
    {
        private static readonly ControlTemplate template = CreateTemplate();

        public SideMenuItem()
        {
            Template = template;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SideMenuItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SideMenuItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            Prepare(this, element, item);
        }

        // The innermost item under the mouse takes the click and marks it handled, so its parents don't.
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled)
            {
                return;
            }
            e.Handled = true;
            ItemsControl owner = ItemsControlFromItemContainer(this);
            while (owner is SideMenuItem)
            {
                owner = ItemsControlFromItemContainer(owner);
            }
            (owner as SideMenu)?.Select(this);
        }

        // Header = the data item, nested items from its Children; the owner's item template and container
        // style carry on to every level.
        internal static void Prepare(ItemsControl owner, DependencyObject element, object item)
        {
            SideMenuItem container = element as SideMenuItem;
            if (container == null || container == item)
            {
                return;
            }
            container.Header = item;
            container.SetBinding(ItemsSourceProperty, new Binding("Children") { Source = item });
            if (container.ItemContainerStyle == null)
            {
                container.ItemContainerStyle = owner.ItemContainerStyle;
            }
            if (container.ItemTemplate == null && container.ItemTemplateSelector == null && string.IsNullOrEmpty(container.DisplayMemberPath))
            {
                if (!string.IsNullOrEmpty(owner.DisplayMemberPath))
                {
                    container.DisplayMemberPath = owner.DisplayMemberPath;
                }
                else
                {
                    container.ItemTemplate = owner.ItemTemplate;
                }
            }
        }

        // The header row (transparent, so all of it takes clicks) above the indented children.
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(Border));
            row.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            row.SetValue(Border.PaddingProperty, new Thickness(8, 4, 8, 4));
            row.AppendChild(header);
            FrameworkElementFactory children = new FrameworkElementFactory(typeof(ItemsPresenter));
            children.SetValue(MarginProperty, new Thickness(16, 0, 0, 0));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.AppendChild(row);
            panel.AppendChild(children);
            return new ControlTemplate(typeof(SideMenuItem)) { VisualTree = panel };
        }
    }
}
