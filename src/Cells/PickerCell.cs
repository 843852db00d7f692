using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GPSSMobileNewGen.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerCell : ViewCell
    {
        private EventHandler indexChangedCommand;

        public event EventHandler PickerIndexChanged
        {
            // Assigning instead of combining keeps only the latest subscriber, so a second handler
            // replaces the first.
            add => indexChangedCommand = value;
            // Clears the stored handler whatever delegate is passed, so any unsubscribe detaches
            // the current listener.
            remove => indexChangedCommand = null;
        }

        private IList<string> source;
        public IList<string> PickerSource
        {
            get => source;
            // Raises the change notification under this property's name so bindings to it refresh.
            set { source = value; this.OnPropertyChanged(); }
        }

        private string txt;
        public string Text
        {
            get => txt;
            set { txt = value; this.OnPropertyChanged(); }
        }

        public PickerCell() => InitializeComponent();

        /// <summary>
        /// Passes on the picker's own sender and args, so handlers receive the picker rather than
        /// the cell; does nothing when no handler is set.
        /// </summary>
        private void picker_SelectedIndexChanged(object sender, EventArgs e) => indexChangedCommand?.Invoke(sender, e);
    }
}
