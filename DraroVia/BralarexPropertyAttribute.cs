using System;

namespace DraroVia
{
    /// <summary>
    /// Marks a property whose value lives in the store of NotifyPropertyChangedObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BralarexPropertyAttribute : Attribute
    {
    }
}
