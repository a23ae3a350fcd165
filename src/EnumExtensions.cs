using System;
using System.ComponentModel;
using System.Reflection;

/// <summary>
/// Enum helpers of the game, called as extension methods.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// The text of the member's [Description] attribute, or its name when it has none; a value
    /// that is no named member gives its number.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        string name = value.ToString();
        FieldInfo field = value.GetType().GetField(name, BindingFlags.Public | BindingFlags.Static);
        if (field != null)
        {
            var attr = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            if (attr != null)
                return attr.Description;
        }
        return name;
    }
}
