using System;

/// <summary>
/// Marks a handler that takes an int, so the editor lets the button's argument be picked from
/// the named enum.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class EnumActionAttribute : Attribute
{
    public Type enumType;

    public EnumActionAttribute(Type enumType)
    {
        this.enumType = enumType;
    }
}
