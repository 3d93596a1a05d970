/*
 * Holds the range and step for a numeric field's slider, starting at 0 to 100 with step 1, which
 * ContentCreateCtrlL3 adjusts per type. Each value is set and notified on its own; nothing ties
 * SliderMin to SliderMax.
 */
namespace publicType
{
    public class ControlSliderSetL4 : ObservableObject
    {

        private double _SliderMax = 100;

        public double SliderMax
        {
            get => _SliderMax;
            set => this.SetProperty(ref _SliderMax, value, CreatePropertyChangedAction());
        }

        private double _SliderMin = 0;
        public double SliderMin
        {
            get => _SliderMin;
            set => this.SetProperty(ref _SliderMin, value, CreatePropertyChangedAction());

        }

        private double _SliderTick = 1;
        public double SliderTick
        {
            get => _SliderTick;
            set => this.SetProperty(ref _SliderTick, value, CreatePropertyChangedAction());
        }
    }
}
