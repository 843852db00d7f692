/*
 * A list cell that holds a label string with change notification and passes switch-toggle events
 * on to one stored handler.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using PKHeX.Core;
using GPSSMobileNewGen.Types;

namespace GPSSMobileNewGen.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySwitchCell : ViewCell
    {
        public string Text
        {
            get
            {
                return txt;
            }
            set
            {
                txt = value;
                // Raising the notification under this name lets bindings on Text pick up the new
                // value.
                OnPropertyChanged("Text");
            }
        }
        string txt = string.Empty;

        /// <summary>
        /// Only one handler is held: adding replaces any earlier one, and removing clears it
        /// whatever handler is passed.
        /// </summary>
        public event EventHandler<ToggledEventArgs> OnChanged
        {
            add
            {
                toggleCommand = value;
            }
            remove
            {
                toggleCommand = null;
            }
        }
        EventHandler<ToggledEventArgs> toggleCommand;

        public MySwitchCell()
        {
            InitializeComponent();
        }

        private void switch_Toggled(object sender, ToggledEventArgs e)
        {
            // Does nothing while no handler is stored.
            toggleCommand?.Invoke(sender, e);
        }
    }
}
