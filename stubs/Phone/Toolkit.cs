// Stand-in for the Silverlight for Windows Phone Toolkit's context menu (Microsoft.Phone.Controls): a menu held on
// an element, opened by holding it (PhoneStandIn.User.ContextMenu), whose items raise Click.
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class MenuItem : Control
    {
        public object Header { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class ContextMenu : ItemsControl
    {
    }

    public static class ContextMenuService
    {
        /// <summary>
        /// Kept in a weak table, not in an attached dependency property as in the toolkit.
        /// </summary>
        private static readonly ConditionalWeakTable<DependencyObject, ContextMenu> menus = new ConditionalWeakTable<DependencyObject, ContextMenu>();

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            menus.AddOrUpdate(element, value);
        }

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            ContextMenu menu;
            return menus.TryGetValue(element, out menu) ? menu : null;
        }
    }
}
