#pragma warning disable 1591

namespace Brironix.ServiceModel.Resources {
    using System.Text;
    
    
    /// <summary>
    /// String resources for service model
    /// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Ice.Explorer.SingleFileGenerators.StringsDesignerGenerator", "4.1.100.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Strings : Ice.Resources.StringsBase<Strings> {
        
        protected Strings() {
        }
        
        /// <summary>
        ///   Can not assign column Value &apos;{0}&apos; to buffer copy row which defines column &apos;{1}&apos;.
        /// </summary>
        internal static string CanNotAssignColumnValueInBufferCopy(object arg0, object arg1) {
            return Ice.Resources.StringsBase<Strings>.GetString("CanNotAssignColumnValueInBufferCopy", new object[] {arg0, arg1});
        }

        /// <summary>
        ///   Data does not contain rows.
        /// </summary>
        internal static string DataReaderLoadErr {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("DataReaderLoadErr");
            }
        }
        
        /// <summary>
        ///   Can not use table where row does not contain column &apos;{0}&apos;.
        /// </summary>
        internal static string DataRowMustContainColumn(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("DataRowMustContainColumn", new object[] {arg0});
        }

        /// <summary>
        /// Database Mismatch - &quot;The database is not of the same version as the application server. The application server is expecting to get data from a database of version [0].&quot;
        /// </summary>
        internal static string DBMismatchException {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("DBMismatchException");
            }
        }

        /// <summary>
        ///   Column &apos;{0}&apos; has already been defined.
        /// </summary>
        internal static string IceColumnAlreadyExists(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("IceColumnAlreadyExists", new object[] {arg0});
        }

        /// <summary>
        ///   Existing Row may not be added since it already belongs to user table. Try create a new row or use &apos;CreateRow&apos; method.
        /// </summary>
        internal static string IceRowCanNotBeAddedToAnotherTable {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("IceRowCanNotBeAddedToAnotherTable");
            }
        }

        /// <summary>
        ///   Invalid &apos;OrderBy&apos; statement [0].
        /// </summary>
        internal static string InvalidOrderByStatement(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("InvalidOrderByStatement", new object[] {arg0});
        }

        /// <summary>
        ///   It is possible to assign System.Data.DataRow objects only for IceColumn&lt;System.Data.DataRow&gt;.
        /// </summary>
        internal static string InvalidRowTypeForIceColumn {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("InvalidRowTypeForIceColumn");
            }
        }

        /// <summary>
        ///   Order by statements must start with keyword &apos;{0}&apos;.
        /// </summary>
        internal static string OrderStatementsMustStartWithBy(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("OrderStatementsMustStartWithBy", new object[] {arg0});
        }

        /// <summary>
        ///   Existing Row that belongs to another table may not be added. Try create a new row or use &apos;CreateRow&apos; method.
        /// </summary>
        internal static string RowBelongsToAnotherTable {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RowBelongsToAnotherTable");
            }
        }

        /// <summary>
        ///   Row does not support dynamical column creation.
        /// </summary>
        internal static string RowDoesNotSupportDynamicColumns {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RowDoesNotSupportDynamicColumns");
            }
        }

        /// <summary>
        ///   Data element of data directory must be named &apos;{0}&apos; instead of &apos;{1}&apos;.
        /// </summary>
        internal static string RowMustBeDataRow {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RowMustBeDataRow");
            }
        }

        /// <summary>
        ///   Property &apos;{0}&apos; bound to &apos;{1}&apos; of &apos;{2}&apos; has no get accessor.
        /// </summary>
        internal static string RowPropertyHasNoGetter {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RowPropertyHasNoGetter");
            }
        }
        
        /// <summary>
        ///   Property &apos;{0}&apos; of &apos;{1}&apos; has no set accessor.
        /// </summary>
        internal static string RowPropertyHasNoSetter {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RowPropertyHasNoSetter");
            }
        }
        
        /// <summary>
        ///   Since row defines RowMod column and SysRowID column has no value, it is not possible to copy value to linq row.
        /// </summary>
        internal static string SysRowIDCanNotBeCopiedToLinqRow {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("SysRowIDCanNotBeCopiedToLinqRow");
            }
        }
        
        /// <summary>
        ///   Type &apos;{0}&apos; may not be used for ice row property.
        /// </summary>
        internal static string TypeMayNotBeUsed(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("TypeMayNotBeUsed", new object[] {arg0});
        }
        
        /// <summary>
        ///   User Defined Field &apos;{0}.{1}&apos; contains null. The field must be dropped or configured.
        /// </summary>
        internal static string UDFieldContainsNull(object arg0, object arg1) {
            return Ice.Resources.StringsBase<Strings>.GetString("UDFieldContainsNull", new object[] {arg0, arg1});
        }
        
        /// <summary>
        ///   Unknown user count ID: {0}
        /// </summary>
        internal static string UnknownUserCountID(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("UnknownUserCountID", new object[] {arg0});
        }
        
        /// <summary>
        ///   Unknown user count Name: {0}
        /// </summary>
        internal static string UnknownUserCountName(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("UnknownUserCountName", new object[] {arg0});
        }

        /// <summary>
        ///   Using, UsingList and ExceptList clauses cannot be specified at the same time. Use UsingList with a list of objects you want to lookup and ExceptList with objects that should be excluded from the list.,
        /// </summary>
        internal static string UsingListAndExceptForListCannotBeSpecifiedAtSameTime {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("UsingListAndExceptForListCannotBeSpecifiedAtSameTime");
            }
        }
        
        /// <summary>
        ///   Expecting version &apos;{0}&apos;, but got &apos;{1}&apos; from server.
        /// </summary>
        internal static string VersionMismatchException {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("VersionMismatchException");
            }
        }
        
        /// <summary>
        ///   Session timed out.
        /// </summary>
        internal static string SessionTimedOut {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("SessionTimedOut");
            }
        }

        /// <summary>
        /// Brironix application configuration path &apos;{0}&apos; does not exist&#xD;&#xA;Brironix.ServiceModel.dll is expecting it to be in this path but is actually running in &apos;{1}&apos;.&#xD;&#xA;The Brironix.ServiceModel.Config property should be set to the path of the Brironix.Ice.Applications.Config file used by your Brironix application.
        /// </summary>
        internal static string BrironixAppConfigPathNotFound(object arg0, object arg1) {
            return Ice.Resources.StringsBase<Strings>.GetString("BrironixAppConfigPathNotFound", new object[] {arg0, arg1});
        }
        
        /// <summary>
        /// System Problem - &quot;A business layer exception has been thrown on the server. Look in the event log in the server for this informational event: {0}&quot;
        /// </summary>
        internal static string BusinessLayerException {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("BusinessLayerException");
            }
        }
        
        /// <summary>
        /// Business Process Layer error.
        /// </summary>
        internal static string BusinessLogicError {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("BusinessLogicError");
            }
        }
        
        /// <summary>
        /// Server side error.
        /// </summary>
        internal static string ServerSideError {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ServerSideError");
            }
        }
        
        /// <summary>
        /// System Problem - &quot;A data layer exception has been thrown on the server. Look in the event log in the server for this informational event: Could not load row ({0})&quot;
        /// </summary>
        internal static string ServerSideException {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ServerSideException");
            }
        }
        
        /// <summary>
        ///   Session with ID &apos;{0}&apos; has timed out from the server.
        /// </summary>
        internal static string SessionTimedOutWithID(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("SessionTimedOutWithID", new object[] {arg0});
        }
        
        /// <summary>
        ///   List can not be empty.
        /// </summary>
        internal static string ParamGuardEmptyList {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ParamGuardEmptyList");
            }
        }
        
        /// <summary>
        ///   Parameter can not be empty or null.
        /// </summary>
        internal static string ParamGuardEmptyParameter {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ParamGuardEmptyParameter");
            }
        }
        
        /// <summary>
        ///   Parameter must be greater than zero.
        /// </summary>
        internal static string ParamGuardNegativeValue {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ParamGuardNegativeValue");
            }
        }
        
        /// <summary>
        ///   Row or RowView must be passed as column parent.
        /// </summary>
        internal static string ExtensionRowIsExpected {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ExtensionRowIsExpected");
            }
        }
        
        /// <summary>
        ///   Unable to find extension attributes for column &apos;{0}&apos;.
        /// </summary>
        internal static string ExtensionColumnAttributesAreMissed(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("ExtensionColumnAttributesAreMissed", new object[] {arg0});
        }
        
        /// <summary>
        ///   There is no suitable table relation for column &apos;{0}&apos;.
        /// </summary>
        internal static string ExtensionColumnIsNotDefined(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("ExtensionColumnIsNotDefined", new object[] {arg0});
        }
        
        /// <summary>
        ///   Peer index for column to parent primary key &apos;{0}&apos; is not set.
        /// </summary>
        internal static string PeerIndexForPkIsNotSet(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("PeerIndexForPkIsNotSet", new object[] {arg0});
        }
        
        /// <summary>
        ///   Parent column index for &apos;{0}&apos; extension table by full name is not found.
        /// </summary>
        internal static string ExtensionTableNotFoundByFullName(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("ExtensionTableNotFoundByFullName", new object[] {arg0});
        }
        
        /// <summary>
        ///   Parent column index for &apos;{0}&apos; extension table with count &apos;{1}&apos; is not found.
        /// </summary>
        internal static string ExtensionTableNotFoundInMetadata(object arg0, object arg1) {
            return Ice.Resources.StringsBase<Strings>.GetString("ExtensionTableNotFoundInMetadata", new object[] {arg0, arg1});
        }
        
        /// <summary>
        ///   Parent column &apos;{0}&apos; in &apos;{1}&apos; table for &apos;{2}&apos; extension primary key is not found.
        /// </summary>
        internal static string ExtensionTableColumnForPkNotFound(object arg0, object arg1, object arg2) {
            return Ice.Resources.StringsBase<Strings>.GetString("ExtensionTableColumnForPkNotFound", new object[] {arg0, arg1, arg2});
        }
        
        /// <summary>
        ///   End of binary stream reached.
        /// </summary>
        internal static string EndOfStream {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("EndOfStream");
            }
        }
        
        /// <summary>
        ///   [Security] Regime Mode ({0}) Enabled: Invalid Operation
        /// </summary>
        internal static string RegimeEnabledException(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("RegimeEnabledException", new object[] {arg0});
        }
        
        /// <summary>
        ///   [Security] Regime Mode ({0}) Enabled: {1} Not Allowed
        /// </summary>
        internal static string RegimeEnabledExceptionForFeature(object arg0, object arg1) {
            return Ice.Resources.StringsBase<Strings>.GetString("RegimeEnabledExceptionForFeature", new object[] {arg0, arg1});
        }
        
        /// <summary>
        ///   FIPS
        /// </summary>
        internal static string RegimeFips {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RegimeFips");
            }
        }
        
        /// <summary>
        ///   None
        /// </summary>
        internal static string RegimeNone {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("RegimeNone");
            }
        }

        /// <summary>
        ///   Expected http response contains non-null or non-empty content.
        /// </summary>
        internal static string ExpectedHttpResponseContent {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ExpectedHttpResponseContent");
            }
        }
        
        /// <summary>
        ///   Unknown REST Exception. {0}
        /// </summary>
        internal static string UnknownRestExceptionMessage(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("UnknownRestExceptionMessage", new object[] {arg0});
        }
        
        /// <summary>
        ///   Invalid {0} AuthenticationMode. Expected Token or Sts.
        /// </summary>
        internal static string InvalidAuthenticationMode(object arg0) {
            return Ice.Resources.StringsBase<Strings>.GetString("InvalidAuthenticationMode", new object[] {arg0});
        }

        /// <summary>
        /// A new update version (v{0}) is available on VersionEs: &lt;{4}/Update/OctopusDownload.aspx?fn={3}&quot;{2}&quot;&gt;{1}&lt;/{4}/Update/OctopusDownload.aspx?fn={3}&quot;{2}&quot;&gt;
        /// </summary>
        internal static string ConversionPendingExceptionGSM {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ConversionPendingExceptionGSM");
            }
        }
        
        /// <summary>
        /// New update {0} is available!
        /// </summary>
        internal static string ConversionPendingExceptionMsg {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ConversionPendingExceptionMsg");
            }
        }
        
        /// <summary>
        /// A new update version (v{0}) is available on AdviserOnline.
        /// </summary>
        internal static string ConversionPendingExceptionSM {
            get {
                return Ice.Resources.StringsBase<Strings>.GetString("ConversionPendingExceptionSM");
            }
        }
    }
}
