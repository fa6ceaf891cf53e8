using System;

namespace Gravity
{
    /// <summary>
    /// Names the type a field travels as on the wire when it is stored as another type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class MessagePropertyTypeAttribute : Attribute
    {
        public MessagePropertyTypeAttribute(Type propertyType)
        {
        }
    }
}
