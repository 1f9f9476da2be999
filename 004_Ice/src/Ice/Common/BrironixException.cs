namespace Ice.Common
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using Brironix.ServiceModel.Utilities;
    using Brironix.Utilities;

    /// <summary>
    /// BO Message Types
    /// </summary>
    [Serializable]
    public enum BusinessObjectMessageType
    {
        /// <summary>
        /// Information
        /// </summary>
        Information,

        /// <summary>
        /// Question
        /// </summary>
        Question,

        /// <summary>
        /// Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Error
        /// </summary>
        Error,

        /// <summary>
        /// UpdateConflict
        /// </summary>
        UpdateConflict
    }

    /// <summary>
    /// Server Exception Types
    /// </summary>
    public enum ServerExceptionType
    {
        /// <summary>
        /// General Server Exception.
        /// </summary>  
        ServerException,

        /// <summary>
        /// BLException
        /// </summary>
        BLException,

        /// <summary>
        /// RecordNotFoundException
        /// </summary>
        RecordNotFound,

        /// <summary>
        /// General SQL Expception. 
        /// </summary>  
        [Obsolete("SqlExceptions should not be repackaged as an BrironixTemplateException.")]
        SqlException, 

        /// <summary>
        /// Duplicate Record Exception.
        /// </summary>  
        DuplicateRecord,

        /// <summary>
        /// Conversions Pending
        /// </summary>
        ConversionPending,

        /// <summary>
        /// Version Mismatch
        /// </summary>
        VersionMismatch,

        /// <summary>
        /// Database Mismatch
        /// </summary>
        DBMismatch,

        /// <summary>
        /// Unknown Exception from the Server
        /// </summary>
        UnknownException = -1,
    }

    /// <summary>
    /// Interface defining Brironix exceptions
    /// </summary>
    public interface IBrironixException
    {
        /// <summary>
        /// Copy from legacy BrironixFaultDetail object to existing Exception
        /// </summary>
        /// <param name="faultDetail"></param>
        void CopyFromData(BrironixFaultDetail faultDetail);

        /// <summary>
        /// Copy from Exception instance to BrironixFaultDetail
        /// </summary>
        /// <param name="faultDetail"></param>
        void CopyToData(ref BrironixFaultDetail faultDetail);

        /// <summary>
        /// Get the message data list
        /// </summary>
        /// <returns></returns>
        List<object> GetMessageDataList();

        /// <summary>
        /// Title of the error message.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Header of the error message.
        /// </summary>
        string Header { get; }
    }

    /// <summary>
    /// Specifies the classification of an exception.
    /// </summary>
    public enum ExceptionClassification
    {
        /// <summary>
        /// Exceptions that are Restricted are not visible on the client.
        /// </summary>
        Restricted = 0x00,
        /// <summary>
        /// Exceptions that are Public are visible on the client.
        /// </summary>
        Public = 0x01
    }
}
