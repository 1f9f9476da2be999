using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using Ice.Common;

namespace Brironix.DMT.Lib.Contracts
{
    /// <summary>
    /// The application server's DMT service: the user's security manager flag, the
    /// user's menu rights and BAQ results for the export.
    /// </summary>
    [ServiceContract(Name = "DMTSvcContract", Namespace = ContractNamespace.Value)]
    public interface DMTSvcContract
    {
        /// <summary>
        /// True when the session's user is a security manager.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        bool IsSecurityManager();

        /// <summary>
        /// Of the given menu ids, those the session's user has no rights to.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        string[] GetMenusWithoutAccess(string[] menuIDs);

        /// <summary>
        /// One page of a BAQ's result; a fault for an unknown BAQ.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(BrironixFaultDetail))]
        BAQResultPage ExecuteBAQ(string queryID, int pageSize, int absolutePage);
    }

    /// <summary>
    /// One page of a BAQ result: its fields' names and labels and the rows' values as text.
    /// </summary>
    [DataContract(Name = "BAQResultPage", Namespace = ContractNamespace.Value)]
    public class BAQResultPage
    {
        [DataMember]
        public string[] FieldNames { get; set; }

        [DataMember]
        public string[] FieldLabels { get; set; }

        [DataMember]
        public string[][] Rows { get; set; }

        /// <summary>
        /// More rows follow this page.
        /// </summary>
        [DataMember]
        public bool HasMorePage { get; set; }
    }

    internal static class ContractNamespace
    {
        public const string Value = "urn:brironix:dmt";
    }
}
