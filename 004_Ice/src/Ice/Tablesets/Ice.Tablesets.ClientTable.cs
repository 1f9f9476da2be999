namespace Ice.Tablesets
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Security.Permissions;
    using System.Xml.Serialization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.ServiceModel.Channels;
    using Ice.Lib;
    using Ice.Tablesets;
    using Ice.Tableset;
    using System.Linq; 
    using System.Linq.Expressions;
    
    
    /// <summary>
    /// DataTable Class, contains an array of DataRow objects.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute()]
    public class ClientTable : IceTable<ClientRow> {
        
        /// <summary>
        /// Initialize a new Tableset
        /// </summary>
        public ClientTable() {
            }
        
        /// <summary>
        /// Initialize a new Tableset based on an existing one
        /// </summary>
        /// <param name="parentTableset">The tableset to base creation on</param>
        internal ClientTable(IceTableset parentTableset) {
            _parentTableset = parentTableset;
        }
        
        public override string SystemCode {
            get {
                return "Ice";
            }
        }
        
        public override string TableName {
            get {
                return "Client";
            }
        }
        
        public override string SchemaName {
            get {
                return "";
            }
        }
        
        public override string DatabaseTableName {
            get {
                return "";
            }
        }
        
        public override IceTableset Tableset {
            get {
                return _parentTableset;
            }
        }
        #region Table Relations
        /// <summary>
        /// Builds all the child relations that can exist for this table
        /// </summary>
        protected override IEnumerable<TableRelation> BuildChildRelations() {
            yield break;
        }
        #endregion
    }
    
    /// <summary>
    /// Represents one row of data from the table: Client.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ClientRow : IceRow {
        
        private string _ClientType;
        
        private string _ProcessId;
        
        private string _AssemblyName;
        
        private string _CustomizationId;
        
        private string _CurrentUserId;
        
        private string _CurrentCompany;
        
        private string _CurrentPlant;
        
        private string _CGCCode;
        
        private System.Guid _SysRowID;
        
        private string _RowMod;
        /// <summary>
        /// a byte array with array length equal to the fields count specified
        /// </summary>
        private byte[] _SpecifiedProperties;
        
        /// <summary>
        /// Initialize a new [ClientRow]
        /// </summary>
        public ClientRow() {
            InitializeRow();
            }
        
        [System.Runtime.Serialization.OnDeserializing()]
        public void OnDeserializing(StreamingContext context) {
            _trackChanges = false;
            InitializeRow();
        }
        
        [System.Runtime.Serialization.OnDeserialized()]
        public void OnDeserialized(StreamingContext context) {
            _trackChanges = true;
        }

        /// <summary>
        /// Initialize a new row instance
        /// </summary>
        public override void InitializeRow() {
            base.InitializeRow();
            CreateSpecificProperties(ColumnNames.SpecifiedProperties);
            InitializeValues(this);
        }
        
        /// <summary>
        /// Gets and sets the ClientType column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string ClientType {
            get {
                string result;
                result = _ClientType;
                return result;
            }
            set {
                _ClientType = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.ClientType, true);
                }
            }
        }
        
        public void SetClientTypeUnspecified() {
            _ClientType = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.ClientType, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the ProcessId column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string ProcessId {
            get {
                string result;
                result = _ProcessId;
                return result;
            }
            set {
                _ProcessId = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.ProcessId, true);
                }
            }
        }
        
        public void SetProcessIdUnspecified() {
            _ProcessId = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.ProcessId, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the AssemblyName column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string AssemblyName {
            get {
                string result;
                result = _AssemblyName;
                return result;
            }
            set {
                _AssemblyName = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.AssemblyName, true);
                }
            }
        }
        
        public void SetAssemblyNameUnspecified() {
            _AssemblyName = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.AssemblyName, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the CustomizationId column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string CustomizationId {
            get {
                string result;
                result = _CustomizationId;
                return result;
            }
            set {
                _CustomizationId = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.CustomizationId, true);
                }
            }
        }
        
        public void SetCustomizationIdUnspecified() {
            _CustomizationId = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.CustomizationId, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the CurrentUserId column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string CurrentUserId {
            get {
                string result;
                result = _CurrentUserId;
                return result;
            }
            set {
                _CurrentUserId = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.CurrentUserId, true);
                }
            }
        }
        
        public void SetCurrentUserIdUnspecified() {
            _CurrentUserId = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.CurrentUserId, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the CurrentCompany column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string CurrentCompany {
            get {
                string result;
                result = _CurrentCompany;
                return result;
            }
            set {
                _CurrentCompany = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.CurrentCompany, true);
                }
            }
        }
        
        public void SetCurrentCompanyUnspecified() {
            _CurrentCompany = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.CurrentCompany, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the CurrentPlant column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string CurrentPlant {
            get {
                string result;
                result = _CurrentPlant;
                return result;
            }
            set {
                _CurrentPlant = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.CurrentPlant, true);
                }
            }
        }
        
        public void SetCurrentPlantUnspecified() {
            _CurrentPlant = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.CurrentPlant, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the CGCCode column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string CGCCode {
            get {
                string result;
                result = _CGCCode;
                return result;
            }
            set {
                _CGCCode = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.CGCCode, true);
                }
            }
        }
        
        public void SetCGCCodeUnspecified() {
            _CGCCode = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.CGCCode, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the SysRowID column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public override System.Guid SysRowID {
            get {
                System.Guid result;
                result = _SysRowID;
                return result;
            }
            set {
                _SysRowID = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.SysRowID, true);
                }
            }
        }
        
        public void SetSysRowIDUnspecified() {
            _SysRowID = System.Guid.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.SysRowID, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the RowMod column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public override string RowMod {
            get {
                string result;
                result = _RowMod;
                return result;
            }
            set {
                _RowMod = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.RowMod, true);
                }
            }
        }
        
        /// <summary>
        /// Gets and sets the SpecifiedProperties column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [UnboundField()]
        public override byte[] SpecifiedProperties {
            get {
                return _SpecifiedProperties;
            }
            set {
                _SpecifiedProperties = value;
            }
        }
        
        /// <summary>
        /// Get table name.  This get only property is used by the client side code generators only and does not get serialized on the wire. 
        /// </summary>
        /// <returns>A string table name.</returns>
        public override string GetTableName() {
             return "Client";
        }
        
        /// <summary>
        /// Get schema name.  This get only property is used by the client side code generators only and does not get serialized on the wire. 
        /// </summary>
        /// <returns>A string schema name.</returns>
        public override string GetSchemaName() {
             return "";
        }
        
        /// <summary>
        /// Get database table name.  This get only property is used by the client side code generators only and does not get serialized on the wire. 
        /// </summary>
        /// <returns>A string database table name.</returns>
        public override string GetDatabaseTableName() {
             return "";
        }
        
        /// <summary>
        /// Initialize table specific value type columns.
        /// </summary>
        /// <param name="row">A [ClientRow] object instance that its value type columns will be initialized.</param>
        protected static void InitializeValues(ClientRow row) {
            row._ClientType = string.Empty;
            row._ProcessId = string.Empty;
            row._AssemblyName = string.Empty;
            row._CustomizationId = string.Empty;
            row._CurrentUserId = string.Empty;
            row._CurrentCompany = string.Empty;
            row._CurrentPlant = string.Empty;
            row._CGCCode = string.Empty;
            row._SysRowID = System.Guid.Empty;
            row._RowMod = string.Empty;
        }

        #region Deserialize Methods
        /// <summary>
        /// Deserialize data from the Stream object into the table object.
        /// </summary>
        /// <param name="stream">A Stream object contains the serialized data of a ClientTable object.</param>
        public override void Deserialize(Stream stream) {
            SpecifiedProperties = Ice.Utility.Serializer.DeserializeBytes(stream);
            try{
                _trackChanges = false;
                ClientType = Ice.Utility.Serializer.DeserializeString(stream);
                ProcessId = Ice.Utility.Serializer.DeserializeString(stream);
                AssemblyName = Ice.Utility.Serializer.DeserializeString(stream);
                CustomizationId = Ice.Utility.Serializer.DeserializeString(stream);
                CurrentUserId = Ice.Utility.Serializer.DeserializeString(stream);
                CurrentCompany = Ice.Utility.Serializer.DeserializeString(stream);
                CurrentPlant = Ice.Utility.Serializer.DeserializeString(stream);
                CGCCode = Ice.Utility.Serializer.DeserializeString(stream);
                SysRowID = Ice.Utility.Serializer.DeserializeGuid(stream);
                RowMod = Ice.Utility.Serializer.DeserializeString(stream);
			}finally{
                _trackChanges = true;
			}
        }
        #endregion
        
        #region Serialize Methods
        /// <summary>
        /// Serialize data from the object to Stream.
        /// </summary>
        /// <param name="stream">A Stream object to contain the serialized data of a ClientTable object.</param>
        public override void Serialize(Stream stream) {
                Ice.Utility.Serializer.Serialize(SpecifiedProperties, stream);
                Ice.Utility.Serializer.Serialize(ClientType, stream);
                Ice.Utility.Serializer.Serialize(ProcessId, stream);
                Ice.Utility.Serializer.Serialize(AssemblyName, stream);
                Ice.Utility.Serializer.Serialize(CustomizationId, stream);
                Ice.Utility.Serializer.Serialize(CurrentUserId, stream);
                Ice.Utility.Serializer.Serialize(CurrentCompany, stream);
                Ice.Utility.Serializer.Serialize(CurrentPlant, stream);
                Ice.Utility.Serializer.Serialize(CGCCode, stream);
                Ice.Utility.Serializer.Serialize(SysRowID, stream);
                Ice.Utility.Serializer.Serialize(RowMod, stream);
        }
        #endregion
        
        /// <summary>
        /// Contains all column names in the corresponding table.  This class is used by the client side code generator.
        /// </summary>
        public class ColumnNames {
            public const int ClientType = 0;
            public const int ProcessId = 1;
            public const int AssemblyName = 2;
            public const int CustomizationId = 3;
            public const int CurrentUserId = 4;
            public const int CurrentCompany = 5;
            public const int CurrentPlant = 6;
            public const int CGCCode = 7;
            public const int SysRowID = 8;
            public const int RowMod = 9;
            /// <summary>
            /// The last index of all columns plus one.
            /// </summary>
            public const int SpecifiedProperties = 10;
        }
    }
}
