/*
 * Data contract for one named parameter, holding a SubTaskParameterDataType plus one field for
 * each kind of value. All eight members are required and ordered, so every value field must appear
 * in each message; DateValue is nullable but must still be present.
 */
using System;
using System.Runtime.Serialization;

namespace Brironix.Hosting.TaskCaller
{
    /// <summary>
    /// 
    /// AdvancedSubtasking Parameter (As a data contract)
    /// 
    /// </summary>
    [DataContract]
    public class SubTaskParameter
    {
        [DataMember(Order = 0, IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Order = 1, IsRequired = true)]
        public SubTaskParameterDataType DataType { get; set; }

        [DataMember(Order = 2, IsRequired = true)]
        public string StringValue { get; set; }

        [DataMember(Order = 3, IsRequired = true)]
        public bool BooleanValue { get; set; }

        [DataMember(Order = 4, IsRequired = true)]
        public DateTime? DateValue { get; set; }

        [DataMember(Order = 5, IsRequired = true)]
        public decimal DecimalValue { get; set; }

        [DataMember(Order = 6, IsRequired = true)]
        public int IntegerValue { get; set; }

        [DataMember(Order = 7, IsRequired = true)]
        public long LongValue { get; set; }
    }
}
