using System.ComponentModel;
using System.Windows;

namespace ElmeNex
{
    /// <summary>
    /// The limit lines and unit dialog. MainWindow fills its fields and attaches its handlers, and
    /// shows the same object again each time, so closing only hides it.
    /// </summary>
    public partial class SetParameter : Window
    {
        public SetParameter()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }
    }
}
