/*
 * Code-behind for a user control; its constructor only calls InitializeComponent, so the layout
 * and any bindings come from the XAML markup rather than from this class.
 */
using MivaLia.Core.Data;
using MivaLia.Core.Events;
using MivaLia.Core.Interfaces;
using MivaLia.Interfaces;
using MivaLia.Models;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// PluginManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class PluginManagerView : UserControl
    {
        public PluginManagerView()
        {
            InitializeComponent();
        }
    }
}
