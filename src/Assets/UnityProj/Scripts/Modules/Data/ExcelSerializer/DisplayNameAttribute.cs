using System;

namespace Gravity.ExcelSerializer
{
    /// <summary>
    /// Names a table column the way the data sheet's header shows it; the JSON tables use field names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string name)
        {
        }
    }
}
