/*
 * Carries one column's name and its type's full-name string as a data contract.
 */
using System.Runtime.Serialization;

namespace Ice.Extensions
{
    [DataContract]
    public class ExtensionTableColumn
    {
        [DataMember]
        public string ColumnName { get; set; }

        [DataMember]
        public string ColumnType { get; set; }
        
    }
}
