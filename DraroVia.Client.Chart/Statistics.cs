/*
 * Holds summary figures for one measurement, Mean, Dev and P2p, plus an Enable switch that the
 * constructor turns off. All of them except MeasId live in the base class's property store.
 */
namespace DraroVia.Client.Chart
{
    public class Statistics : NotifyPropertyChangedObject
    {
        internal Statistics()
        {
            Enable = false;
        }
        /// <summary>
        /// A plain auto-property: unlike the others, it does not go through SetPropertyValue or
        /// GetPropertyValue.
        /// </summary>
        public int MeasId { get; set; }
        [BralarexProperty]
        public bool Enable
        {
            get { return GetPropertyValue<bool>("Enable"); }
            set { SetPropertyValue(value, "Enable"); }
        }
        [BralarexProperty]
        public double Mean
        {
            get { return GetPropertyValue<double>("Mean"); }
            set { SetPropertyValue(value, "Mean"); }
        }

        [BralarexProperty]
        public double Dev
        {
            get { return GetPropertyValue<double>("Dev"); }
            set { SetPropertyValue(value, "Dev"); }
        }

        [BralarexProperty]
        public double P2p
        {
            get { return GetPropertyValue<double>("P2p"); }
            set { SetPropertyValue(value, "P2p"); }
        }
    }
}
