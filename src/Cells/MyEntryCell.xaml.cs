/*
 * A list cell that holds a placeholder string with change notification and passes text-change
 * events on to one stored handler.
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
    public partial class MyEntryCell : ViewCell
    {
        public string Placeholder
        {
            get
            {
                return place;
            }
            set
            {
                place = value;
                // Raising the notification under this name lets bindings on Placeholder pick up
                // the new value.
                OnPropertyChanged("Placeholder");
            }
        }
        string place = string.Empty;

        /// <summary>
        /// Only one handler is held: adding replaces any earlier one, and removing clears it
        /// whatever handler is passed.
        /// </summary>
        public event EventHandler<TextChangedEventArgs> OnChanged
        {
            add
            {
                changeCommand = value;
            }
            remove
            {
                changeCommand = null;
            }
        }
        EventHandler<TextChangedEventArgs> changeCommand;

        public MyEntryCell()
        {
            InitializeComponent();
        }

        private void entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Does nothing while no handler is stored.
            changeCommand?.Invoke(sender, e);
        }
    }
}
