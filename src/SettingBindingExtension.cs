/*
 * Lets XAML bind to an application setting in one step: a two-way Binding whose source is the
 * default settings object, so edits write straight into the settings.
 */
using System.Windows.Data;

namespace BriteNo
{
    public class SettingBindingExtension : Binding
    {
        public SettingBindingExtension()
        {
            Initialize();
        }

        public SettingBindingExtension(string path) : base(path)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.Source = Properties.Settings.Default;
            this.Mode = BindingMode.TwoWay;
        }
    }
}
