/*
 * WPF user control exposing three option checkboxes as plain bools, for searching contacts,
 * searching group chats and forcing the Skype attach. Each getter reads a box left in the unset
 * (null) state as false, and each setter always stores a definite true or false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Launchy2Skype
{
    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : UserControl
    {
        public OptionsDialog()
        {
            InitializeComponent();
        }

        public bool SearchContacts
        {
            get
            {
                // IsChecked is nullable because a checkbox can be three-state, and null is treated
                // here as not checked.
                return this.cbSearchContacts.IsChecked ?? false;
            }
            set
            {
                this.cbSearchContacts.IsChecked = value;
            }
        }

        public bool SearchGroups
        {
            get
            {
                return this.cbSearchGroups.IsChecked ?? false;
            }
            set
            {
                this.cbSearchGroups.IsChecked = value;
            }
        }

        public bool ForceSkypeClientAttach
        {
            get
            {
                return this.cbForceAttach.IsChecked ?? false;
            }
            set
            {
                this.cbForceAttach.IsChecked = value;
            }
        }
    }
}
