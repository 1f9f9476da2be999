namespace Brironix.Hosting.TaskCaller
{
    using System;
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Task caller sub-task parameter data type.
    /// </summary>
    [DataContract]
    public enum SubTaskParameterDataType
    {
        /// <summary>
        /// Parameter in string format.
        /// </summary>
        [EnumMember]
        String,

        /// <summary>
        /// Parameter in boolean format.
        /// </summary>
        [EnumMember]
        Boolean,

        /// <summary>
        /// Parameter in DateTime format.
        /// </summary>
        [EnumMember]
        DateTime,

        /// <summary>
        /// Parameter as Decimal.
        /// </summary>
        [EnumMember]
        Deciaml,

        /// <summary>
        /// Parameter as Internet 32-bit integer.
        /// </summary>
        [EnumMember]
        Int32,

        /// <summary>
        ///  Parameter as Internet 64-bit integer.
        /// </summary>
        [EnumMember]
        Int64
    }
}
