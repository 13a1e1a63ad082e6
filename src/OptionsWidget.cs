/*
 * A Windows Forms user control that hosts the WPF options dialog and passes the three option flags
 * straight through to it.
 */
using System;
using System.Windows.Forms;

namespace Launchy2Skype
{
	public partial class OptionsWidget : UserControl
	{
        public OptionsWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast child is cached once found; a null result is not cached, so each access retries
        /// the cast, and the flag properties throw while it stays null.
        /// </summary>
        private OptionsDialog optionsDialog
        {
            get
            {
                return _optionsDialog ?? 
                    (_optionsDialog = elementHost1.Child as OptionsDialog);
            }
        }
        private OptionsDialog _optionsDialog;
        
        private void OptionsWidget_Load(object sender, EventArgs e)
        {

        }

        public bool SearchContacts
        {
            get { return optionsDialog.SearchContacts; }
            set { optionsDialog.SearchContacts = value; }
        }
        public bool SearchGroups
        {
            get { return optionsDialog.SearchGroups; }
            set { optionsDialog.SearchGroups = value; }
        }
        public bool ForceSkypeClientAttach
        {
            get { return optionsDialog.ForceSkypeClientAttach; }
            set { optionsDialog.ForceSkypeClientAttach = value; }
        }
	}
}
