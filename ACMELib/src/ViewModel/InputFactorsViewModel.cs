/*
 * Backs an input factors view: InputFactorsViewModel holds a factor mode, an ADC factor, sync and
 * allow flags, and two observable collections, one of which holds InputSetAux rows with checked
 * states. A row may point back to its parent through ParentViewModel. When it does, a change to
 * the row's Checked first asks the parent's BeforeInputTypeHighLowChanged, which can veto it, and
 * then calls AfterInputTypeHighLowChanged once the new value is stored and announced.
 * InputSourceHasChanged comes from comparing each row's Checked with its OrigChecked. Both classes
 * raise PropertyChanged themselves rather than deriving from BaseViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ACME.ViewModel
{
    public class InputSetAux : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string prop)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        public bool OrigChecked
        {
            get { return origChecked; }
            set
            {
                if (origChecked == value)
                    return;
                
                origChecked = value;
                Notify(nameof(this.OrigChecked));
            }
        }

        /// <summary>
        /// Kept apart from Checked, and nothing in this file copies one into the other. Only
        /// InputSourceHasChanged compares the two.
        /// </summary>
        private bool origChecked;

        private InputFactorsViewModel parentViewModel;

        public InputFactorsViewModel ParentViewModel
        {
            get { return parentViewModel; }
            set
            {
                // InputFactorsViewModel does not override Equals, so this is a reference check,
                // and setting it does not add the row to the parent's collection.
                if (Equals(parentViewModel, value))
                    return;

                parentViewModel = value;
                Notify(nameof(this.ParentViewModel));
            }
        }

        public bool CanCheck
        {
            get { return canCheck; }
            set
            {
                if (canCheck == value)
                    return;

                canCheck = value;
                Notify(nameof(this.CanCheck));
            }
        }

        private bool canCheck;

        public int FirstIndex
        {
            get { return firstIndex; }
            set
            {
                if (firstIndex == value)
                    return;

                firstIndex = value;
                Notify(nameof(this.FirstIndex));
            }
        }

        private int firstIndex;

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                // Assigning the current value returns at once, so neither callback is consulted.
                if (isChecked != value)
                {
                    if (this.ParentViewModel==null)
                    {
                        // With no parent there is nothing to ask, so the value is stored and
                        // announced directly.
                        isChecked = value;
                        Notify(nameof(this.Checked));

                    }
                    else
                    {
                        // need to determine whether user really wants to set it to this value
                        if (this.ParentViewModel.BeforeInputTypeHighLowChanged == null ||
                            this.ParentViewModel.BeforeInputTypeHighLowChanged.Invoke() == true)
                        {
                            // Reached when Before is unset or returns true. If it returns false,
                            // isChecked keeps its old value and no event is raised.
                            isChecked = value;
                            Notify(nameof(this.Checked));

                            // Runs after the store and the Notify, so handlers reading the row see
                            // the new Checked. It receives the row and the new value, for example
                            // (row, true) for a change from false to true.
                            if (this.ParentViewModel.AfterInputTypeHighLowChanged != null)
                                this.ParentViewModel.AfterInputTypeHighLowChanged.Invoke(this, value);

                        }
                        
                    }
                }
            }
        }

        private bool isChecked;
    }

    public class InputFactorsViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string prop)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
        }

        // used before the Input Type is changed
        // abortable, if return true, set the input type, otherwise abort
        public Func<bool> BeforeInputTypeHighLowChanged;

        // after Input Type Changed, called after the checked value is set
        public Action<InputSetAux, bool>  AfterInputTypeHighLowChanged;

        // input aux channel setting synchronization
        private bool ifSyncHigh = true;

        /// <summary>
        /// IfSyncHigh, IfSyncLow, IfSyncOther and AllowLow start true and AllowSwitch starts false.
        /// Their setters only store and notify, and nothing in this file reads these flags.
        /// </summary>
        public bool IfSyncHigh
        {
            get { return ifSyncHigh; }
            set
            {
                if (ifSyncHigh == value) return;
                ifSyncHigh = value;
                Notify(nameof(this.IfSyncHigh));
            }
        }

        private bool ifSyncLow = true;

        public bool IfSyncLow
        {
            get { return ifSyncLow; }
            set
            {
                if (ifSyncLow == value) return;
                ifSyncLow = value;
                Notify(nameof(this.IfSyncLow));
            }
        }

        private bool ifSyncOther = true;

        public bool IfSyncOther
        {
            get { return ifSyncOther; }
            set
            {
                if (ifSyncOther == value) return;
                ifSyncOther = value;
                Notify(nameof(this.IfSyncOther));
            }
        }

        private bool allowLow = true;

        public bool AllowLow
        {
            get { return allowLow; }
            set
            {
                if (allowLow == value) return;
                allowLow = value;
                Notify(nameof(this.AllowLow));
            }
        }


        private bool allowSwitch;

        public bool AllowSwitch
        {
            get { return allowSwitch; }
            set
            {
                if (allowSwitch == value) return;
                allowSwitch = value;
               Notify(nameof(this.AllowSwitch));
            }
        }

        private ushort factorMode;

        public ushort FactorMode
        {
            get { return factorMode; }
            set
            {
                if (factorMode == value) return;
                factorMode = value;
                // The three Show properties are computed from FactorMode and have no setters, so
                // they are announced here for bound views to read them again.
                Notify(nameof(this.ShowInputF));
                Notify(nameof(this.ShowADCTrim));
                Notify(nameof(this.ShowInputFValue));
                Notify(nameof(this.FactorMode));
            }
        }

        private int adcFactor;

        public int ADCFactor
        {
            get { return adcFactor; }
            set
            {
                if (adcFactor == value) return;
                adcFactor = value;
                Notify(nameof(this.ADCFactor));
            }
        }

        /// <summary>
        /// Mode table: 0 gives ShowInputF only, 1 gives ShowADCTrim only, 2 gives ShowInputF and
        /// ShowInputFValue, and any other value makes all three false.
        /// </summary>
        public bool ShowInputF
        {
            get { return (this.FactorMode == 0 || this.FactorMode == 2); }
        }

        public bool ShowADCTrim
        {
            get { return this.FactorMode == 1; }
        }

        public bool ShowInputFValue
        {
            get { return this.FactorMode == 2; }
        }

        private bool adcNotValid;

        public bool ADCNotValid
        {
            get { return adcNotValid; }
            set
            {
                if (this.adcNotValid == value)
                    return;

                adcNotValid = value;
                Notify(nameof(this.ADCNotValid));
            }
        }

        public bool InputSourceHasChanged
        {
            get
            {
                // Computed on each read: it is true once any row's Checked differs from its
                // OrigChecked, false for an empty list, and it throws if AuxChannelSetting was set
                // to null. Its event is raised only when the collection is replaced, while
                // toggling a row raises events on that row alone.
                return (this.AuxChannelSetting.Any(x => x.OrigChecked != x.Checked));
            }            
        }

        public ObservableCollection<InputFactor> InputFactors
        {
            get { return inputFactors; }
            set
            {
                if (Equals(inputFactors, value))
                    return;

                inputFactors = value;
                Notify(nameof(this.InputFactors));
            }
        }

        /// <summary>
        /// Both collections start empty rather than null, so views and InputSourceHasChanged can
        /// read them before anything is assigned.
        /// </summary>
        private ObservableCollection<InputFactor> inputFactors = new ObservableCollection<InputFactor>();

        // used as the source of the Aux Channel Setting list
        public ObservableCollection<InputSetAux> AuxChannelSetting
        {
            get { return auxChannelSetting; }
            set
            {
                if (Equals(auxChannelSetting, value))
                    return;

                auxChannelSetting = value;
                
                // InputSourceHasChanged depends on the collection, so it is announced with it, and
                // both events follow the assignment so handlers read the new list.
                Notify(nameof(this.InputSourceHasChanged));
                Notify(nameof(this.AuxChannelSetting));
            }
        }

        private ObservableCollection<InputSetAux>  auxChannelSetting= new ObservableCollection<InputSetAux>();
    }
}
