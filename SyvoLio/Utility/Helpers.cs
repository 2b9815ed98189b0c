using System;
using System.ComponentModel;
using System.Reflection;

namespace SyvoLio.Utility
{
    public static class Helpers
    {
        /// <summary>
        /// The text of an enum value's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // GetField returns null for a value that is no named member, such as
            // (AttachmentType)7, and the method then returns "7".
            var field = value.GetType().GetField(value.ToString());
            var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
