/*
 * Constructs a WPF window by loading its markup-defined layout and nothing else.
 */
using System.Windows;

namespace ParasitemiaUIControls
{
    public partial class CommandLineArgumentsWindow : Window
    {
        public CommandLineArgumentsWindow()
        {
            InitializeComponent();
        }
    }
}
