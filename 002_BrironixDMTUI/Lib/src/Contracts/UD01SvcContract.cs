using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Ice.Common;

namespace Brironix.DMT.Lib.Contracts
{
    /// <summary>
    /// The application server's user-defined table UD01: rows keyed by company and Key1..Key5.
    /// </summary>
    [ServiceContract(Name = "UD01SvcContract", Namespace = ContractNamespace.Value)]
    public interface UD01SvcContract
    {
        /// <summary>
        /// The stored row, or null when there is none.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        UD01Row GetByID(string company, string key1, string key2, string key3, string key4, string key5);

        /// <summary>
        /// Stores the row: RowMod "A" adds it, "U" replaces the stored one. A fault for a
        /// row the server refuses.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        void Update(UD01Row row);

        /// <summary>
        /// A fault when there is no such row.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        void DeleteByID(string company, string key1, string key2, string key3, string key4, string key5);
    }

    [DataContract(Name = "UD01Row", Namespace = ContractNamespace.Value)]
    public class UD01Row
    {
        [DataMember] public string Company { get; set; }
        [DataMember] public string Key1 { get; set; }
        [DataMember] public string Key2 { get; set; }
        [DataMember] public string Key3 { get; set; }
        [DataMember] public string Key4 { get; set; }
        [DataMember] public string Key5 { get; set; }
        [DataMember] public string Character01 { get; set; }
        [DataMember] public decimal Number01 { get; set; }
        [DataMember] public DateTime? Date01 { get; set; }
        [DataMember] public bool CheckBox01 { get; set; }

        /// <summary>
        /// "A" for a new row, "U" for a change.
        /// </summary>
        [DataMember] public string RowMod { get; set; }
    }
}
