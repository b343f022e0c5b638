using System.Windows;

namespace ElmeNex
{
    public partial class App : Application
    {
    }
}
