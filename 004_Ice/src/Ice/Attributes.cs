using System;

namespace Ice
{
    /// <summary>
    /// Unbound fields are resolved 1:1 by name matching. Used for SQL.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UnboundFieldAttribute : Attribute
    {

    }

    /// <summary>
    /// Marks a property mapped to a database column named by DBMapping.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class BoundFieldAttribute : Attribute
    {
        public string DBMapping { get; set; }
    }

    /// <summary>
    /// Marks a lookup property, with its source given by DBMapping.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class LookupFieldAttribute : Attribute
    {
        public string DBMapping { get; set; }
    }
}
