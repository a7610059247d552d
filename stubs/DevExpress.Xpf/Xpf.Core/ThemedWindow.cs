// Stand-in for DevExpress.Xpf.Core (not the maker's code): the themed window and button are the
// plain WPF Window and Button.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Core;

public class ThemedWindow : Window
{
}

public class SimpleButton : Button
{
}
