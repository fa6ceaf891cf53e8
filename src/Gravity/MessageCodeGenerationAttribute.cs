using System;

namespace Gravity
{
    /// <summary>
    /// Marks a message class whose Serialize and Deserialize follow the slot layout of its setters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MessageCodeGenerationAttribute : Attribute
    {
        public MessageCodeGenerationAttribute(bool serialize, bool deserialize)
        {
        }
    }
}
