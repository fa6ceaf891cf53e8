using System;

namespace Gravity.ExcelSerializer
{
    /// <summary>
    /// Marks an enum whose values the data sheets need not validate.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public class IgnoreEnumValidationAttribute : Attribute
    {
    }
}
