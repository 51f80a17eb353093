/*
 * Holds one linearisation point as three strings and raises PropertyChanged whenever any of them
 * actually changes, so that bound views can refresh.
 */
using System.ComponentModel;

namespace Jalsavo.Sdk.Devices.Id.Business
{
    public class LinearisationPoint : INotifyPropertyChanged
    {
        private string point;
        private string astm_value;
        private string raw_id_value;

        public string Point
        {
            get { return point; }
            set
            {
                // Assigning an equal value returns early, so no event fires for a change that did
                // nothing. String equality here is ordinal, by value.
                if (point == value)
                    return;
                point = value;
                RaisePropertyChanged("Point");
            }
        }

        public string ASTM_Value
        {
            get { return astm_value; }
            set
            {
                if (astm_value == value)
                    return;
                astm_value = value;
                RaisePropertyChanged("ASTM_Value");
            }
        }

        public string Raw_ID_Value
        {
            get { return raw_id_value; }
            set
            {
                if (raw_id_value == value)
                    return;
                raw_id_value = value;
                RaisePropertyChanged("Raw_ID_Value");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propName)
        {
            // With no subscribers the event field is null, and this check avoids invoking it. The
            // name passed in must match the property name exactly for bindings to react.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this,
                 new PropertyChangedEventArgs(propName));
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
