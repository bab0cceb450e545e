/*
 * Checks the property store of NotifyPropertyChangedObject through a subclass that exposes its
 * protected members with the name passed in: a name never set reads as default, and a set returns
 * true, and raises PropertyChanged, only when the value differs.
 */
using System.Collections.Generic;
using Xunit;

namespace DraroVia.Comm.Visa.Tests
{
    public class NotifyPropertyChangedObjectTests
    {
        class Bindable : NotifyPropertyChangedObject
        {
            public int Get(string name) => GetPropertyValue<int>(name);
            public bool Set(int value, string name) => SetPropertyValue(value, name);
            public bool SetSilently(int value, string name) => SetPropertyValueSilently(value, name);
        }

        [Fact]
        public void ValueNeverSetReadsAsDefault()
        {
            var visa = new VisaCommunicator();
            Assert.Null(visa.ConnectString);
            Assert.False(visa.IsConnected);
            Assert.Equal(0, new Bindable().Get("Other"));
        }

        [Fact]
        public void SetReportsAndRaisesOnlyARealChange()
        {
            var bindable = new Bindable();
            var raised = new List<string>();
            bindable.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // 0 equals the default of an int never set, so this is no change and raises nothing.
            Assert.False(bindable.Set(0, "A"));
            Assert.True(bindable.Set(3, "A"));
            Assert.False(bindable.Set(3, "A"));
            // A silent set still stores the value and reports the change but raises no event, so
            // the only name raised is the one from the set to 3.
            Assert.True(bindable.SetSilently(4, "A"));
            Assert.False(bindable.SetSilently(4, "A"));

            Assert.Equal(4, bindable.Get("A"));
            Assert.Equal(new[] { "A" }, raised);
        }
    }
}
