/*
 * Keeps a field's chosen editor kind and its matching settings in step. Setting SelectItem
 * rebuilds Slider, VNEnum and Switch so that only the object for the chosen kind is non-null, then
 * raises CtrlChangedEvent; HexFieldContentL2 listens to this to recheck byte order. OptSelectArray
 * is left out of JSON, while Name, SelectItem, Slider, Switch and VNEnum are written.
 */
using Newtonsoft.Json;
using System;

namespace publicType
{
    [JsonObject(MemberSerialization.OptOut)]
    public class ContentCreateCtrlL3:ObservableObject
    {
        /// <summary>
        /// The choices offered for SelectItem are filled from HexFieldContentL2's field table and
        /// not saved, so deserialized data brings none.
        /// </summary>
        private CreateControlTypeDef[] _OptSelectArray;

        [JsonIgnore]
        public CreateControlTypeDef[] OptSelectArray
        {
            get => _OptSelectArray;
            set => this.SetProperty(ref _OptSelectArray, value, CreatePropertyChangedAction());

        }

        private string _Name = "";

        public string Name
        {
            get => _Name;
            set => this.SetProperty(ref _Name, value, CreatePropertyChangedAction());

        }

        public delegate void SelectItemChangedHandle();
        /// <summary>
        /// Raised at the end of every SelectItem assignment, after Slider, VNEnum and Switch
        /// already hold their new objects, so a handler sees the finished state.
        /// </summary>
        public event SelectItemChangedHandle CtrlChangedEvent;

        private CreateControlTypeDef _SelectItem;
        public CreateControlTypeDef SelectItem
        {
            get => _SelectItem;
            set
            {
                // Everything after SetProperty runs even when the same item is set again, so
                // reassigning the current choice replaces Slider, VNEnum and Switch with fresh
                // defaults and discards edits made to them. Anything restoring these settings must
                // set SelectItem first.
                this.SetProperty(ref _SelectItem, value, CreatePropertyChangedAction());

                if ((value != CreateControlTypeDef.Int) && (value != CreateControlTypeDef.UInt) && (value != CreateControlTypeDef.Float) && (value != CreateControlTypeDef.Double) && (value != CreateControlTypeDef.BCD))
                    Slider = null;
                else
                {
                    // A new slider starts at 0 to 100 with step 1 and is then adjusted: Int spans
                    // -100 to 100, UInt keeps 0 to 100, Float and Double step by 0.1, and BCD
                    // spans 0 to 99 with step 1.
                    Slider = new ControlSliderSetL4();
                    switch (value)
                    {
                        case CreateControlTypeDef.Int:
                            Slider.SliderMin = -100;
                            break;
                        case CreateControlTypeDef.UInt:
                        case CreateControlTypeDef.Checkbox:
                        case CreateControlTypeDef.Radiobox:
                        case CreateControlTypeDef.Switch:
                        case CreateControlTypeDef.Enum:
                            break;
                        case CreateControlTypeDef.Float:
                            Slider.SliderTick = 0.1;
                            break;
                        case CreateControlTypeDef.Double:
                            Slider.SliderTick = 0.1;
                            break;

                        case CreateControlTypeDef.BCD:
                            Slider.SliderMax = 99;
                            Slider.SliderMin = 0;
                            Slider.SliderTick = 1;
                            break;

                        default:
                            break;
                    }
                }

                if (value != CreateControlTypeDef.Enum)
                    VNEnum = null;
                else
                    VNEnum = new NotifyingCollection<ValueNameClass>();

                if (value != CreateControlTypeDef.Switch)
                    Switch = null;
                else
                {
                    Switch = new ControlSwitchSetL4();
                    Switch.On = 1;
                    Switch.Off = 0;
                }

                CtrlChangedEvent?.Invoke();
            }
        }

        private ControlSliderSetL4 _Slider;
        public ControlSliderSetL4 Slider
        {
            get => _Slider;
            set => this.SetProperty(ref _Slider, value, CreatePropertyChangedAction());
        }

        private ControlSwitchSetL4 _Switch;
        public ControlSwitchSetL4 Switch
        {
            get => _Switch;
            set => this.SetProperty(ref _Switch, value, CreatePropertyChangedAction());
        }


        private NotifyingCollection<ValueNameClass> _VNEnum;
        public NotifyingCollection<ValueNameClass> VNEnum
        {
            get => _VNEnum;
            set => this.SetProperty(ref _VNEnum, value, CreatePropertyChangedAction());
        }


    }
}
