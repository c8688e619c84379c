using ZallavoControl.Controls;
using MivaLia.ViewModels;

using System;
using System.IO;
using System.Windows.Controls;

namespace MivaLia.Views
{
    /// <summary>
    /// RootView.xaml 的交互逻辑
    /// </summary>
    public partial class RootView
    {
        //获取系统配置目录下Layout.xml
        static readonly string layoutPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration\\Layout.xml");
    }
}
