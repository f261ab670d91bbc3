using System;

namespace ValneTix.Common
{
    /// <summary>
    /// Marks a static field as a preference: Preferences.Save writes it under [section] name=value
    /// and Preferences.Load reads it back. The name defaults to the field's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FTPreferenceAttribute : Attribute
    {
        public FTPreferenceAttribute(string section) : this(section, null)
        {
        }

        public FTPreferenceAttribute(string section, string name)
        {
            Section = section;
            Name = name;
        }

        public string Section { get; }
        public string Name { get; }
    }
}
