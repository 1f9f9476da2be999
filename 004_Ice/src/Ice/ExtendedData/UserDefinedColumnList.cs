/*
 * String-to-object dictionary whose data-contract attributes serialize it as a UserDefinedColumns
 * collection of Column entries with Name and Value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Ice.ExtendedData
{
    [CollectionDataContract(Name = "UserDefinedColumns", ItemName = "Column",
           KeyName = "Name", ValueName = "Value", Namespace = "http://brironix.com/UserDefinedColumns")]
    [Serializable]
    public class UserDefinedColumnList : Dictionary<string, object>
    {

    }
}
