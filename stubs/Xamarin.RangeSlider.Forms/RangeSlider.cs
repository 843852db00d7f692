// Stand-in for Xamarin.RangeSlider.Forms' RangeSlider (its drawing is the platform's): the
// bindable values, and the change events raised when the lower or upper value changes.
using System;
using Xamarin.Forms;

namespace Xamarin.RangeSlider.Forms
{
    public class RangeSlider : View
    {
        public static readonly BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty StepValueProperty = BindableProperty.Create(nameof(StepValue), typeof(float), typeof(RangeSlider), 0f);
        public static readonly BindableProperty LowerValueProperty = BindableProperty.Create(nameof(LowerValue), typeof(float), typeof(RangeSlider), 0f,
            propertyChanged: (slider, oldValue, newValue) => ((RangeSlider)slider).LowerValueChanged?.Invoke(slider, EventArgs.Empty));
        public static readonly BindableProperty UpperValueProperty = BindableProperty.Create(nameof(UpperValue), typeof(float), typeof(RangeSlider), 0f,
            propertyChanged: (slider, oldValue, newValue) => ((RangeSlider)slider).UpperValueChanged?.Invoke(slider, EventArgs.Empty));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RangeSlider), Color.Default);
        public static readonly BindableProperty ShowTextAboveThumbsProperty = BindableProperty.Create(nameof(ShowTextAboveThumbs), typeof(bool), typeof(RangeSlider), false);
        public static readonly BindableProperty StepValueContinuouslyProperty = BindableProperty.Create(nameof(StepValueContinuously), typeof(bool), typeof(RangeSlider), false);

        public event EventHandler LowerValueChanged;
        public event EventHandler UpperValueChanged;

        public float MinimumValue { get => (float)GetValue(MinimumValueProperty); set => SetValue(MinimumValueProperty, value); }
        public float MaximumValue { get => (float)GetValue(MaximumValueProperty); set => SetValue(MaximumValueProperty, value); }
        public float StepValue { get => (float)GetValue(StepValueProperty); set => SetValue(StepValueProperty, value); }
        public float LowerValue { get => (float)GetValue(LowerValueProperty); set => SetValue(LowerValueProperty, value); }
        public float UpperValue { get => (float)GetValue(UpperValueProperty); set => SetValue(UpperValueProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public bool ShowTextAboveThumbs { get => (bool)GetValue(ShowTextAboveThumbsProperty); set => SetValue(ShowTextAboveThumbsProperty, value); }
        public bool StepValueContinuously { get => (bool)GetValue(StepValueContinuouslyProperty); set => SetValue(StepValueContinuouslyProperty, value); }
    }
}
