/*
 * Shows the about window, labelled with the running assembly's version number.
 */
using System.Reflection;
using System.Windows;

namespace TallaZa.JKMailEditor.View
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates VersionText.
            VersionText.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
