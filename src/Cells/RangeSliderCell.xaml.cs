/*
 * Hosts a range slider and forwards its lower and upper value changes to one stored handler each,
 * passing the slider's sender and arguments through unchanged. The text, bounds and step setters
 * store the value and raise PropertyChanged with the property's name.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GPSSMobileNewGen.Cells {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RangeSliderCell : ViewCell {
		EventHandler lowerValueChangedCommand;
		EventHandler upperValueChangedCommand;
		string txt;
		int maxVal;
		int minVal;
		int step;

		public event EventHandler LowerValueChanged {
			// Add overwrites rather than combines, so only the latest subscriber is called; remove
			// clears the handler whatever is passed.
			add => lowerValueChangedCommand = value;
			remove => lowerValueChangedCommand = null;
		}

		public event EventHandler UpperValueChanged {
			add => upperValueChangedCommand = value;
			remove => upperValueChangedCommand = null;
		}

		public string Text {
			get => txt;
			set {
				txt = value;
				OnPropertyChanged("Text");
			}
		}

		public int MaximumValue {
			get => maxVal;
			set {
				maxVal = value;
				OnPropertyChanged("MaximumValue");
			}
		}

		public int MinimumValue {
			get => minVal;
			set {
				minVal = value;
				OnPropertyChanged("MinimumValue");
			}
		}

		public int StepValue {
			get => step;
			set {
				step = value;
				OnPropertyChanged("StepValue");
			}
		}

		public RangeSliderCell() {
			InitializeComponent();
		}

		void rangeSlider_LowerValueChanged(object sender, EventArgs e) {
			// Does nothing while no handler is subscribed.
			lowerValueChangedCommand?.Invoke(sender, e);
		}

		void rangeSlider_UpperValueChanged(object sender, EventArgs e) {
			upperValueChangedCommand?.Invoke(sender, e);
		}
	}
}
