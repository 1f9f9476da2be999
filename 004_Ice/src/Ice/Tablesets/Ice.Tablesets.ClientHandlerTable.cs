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
    public class ClientHandlerTable : IceTable<ClientHandlerRow> {
        
        /// <summary>
        /// Initialize a new Tableset
        /// </summary>
        public ClientHandlerTable() {
            }
        
        /// <summary>
        /// Initialize a new Tableset based on an existing one
        /// </summary>
        /// <param name="parentTableset">The tableset to base creation on</param>
        internal ClientHandlerTable(IceTableset parentTableset) {
            _parentTableset = parentTableset;
        }
        
        public override string SystemCode {
            get {
                return "Ice";
            }
        }
        
        public override string TableName {
            get {
                return "ClientHandler";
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
        public override FindByPKDelegate DataRowExistsInTable {
            get {
			    return new FindByPKDelegate(delegate(IIceTable xTable, DataRow dr) { return ((ClientHandlerTable)xTable).Where(rr => rr.HandlerId == (System.String)dr["HandlerId"]).Any(); });}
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
    /// Represents one row of data from the table: ClientHandler.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public class ClientHandlerRow : IceRow {
        
        private string _HandlerId;
        
        private string _Data;
        
        private bool _ClientFeedback;
        
        private System.Guid _SysRowID;
        
        private string _RowMod;
        /// <summary>
        /// a byte array with array length equal to the fields count specified
        /// </summary>
        private byte[] _SpecifiedProperties;
        
        /// <summary>
        /// Initialize a new [ClientHandlerRow]
        /// </summary>
        public ClientHandlerRow() {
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
        /// Gets and sets the HandlerId column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [UnboundField()]
        public string HandlerId {
            get {
                string result;
                result = _HandlerId;
                return result;
            }
            set {
                _HandlerId = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.HandlerId, true);
                }
            }
        }
        
        public void SetHandlerIdUnspecified() {
            _HandlerId = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.HandlerId, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the Data column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public string Data {
            get {
                string result;
                result = _Data;
                return result;
            }
            set {
                _Data = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.Data, true);
                }
            }
        }
        
        public void SetDataUnspecified() {
            _Data = string.Empty;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.Data, false);
            }
        }
        
        /// <summary>
        /// Gets and sets the ClientFeedback column's value.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
[UnboundField()]
        public bool ClientFeedback {
            get {
                bool result;
                result = _ClientFeedback;
                return result;
            }
            set {
                _ClientFeedback = value;
                if ((_trackChanges == true)) {
                    SetSpecifiedProperty(ColumnNames.ClientFeedback, true);
                }
            }
        }
        
        public void SetClientFeedbackUnspecified() {
            _ClientFeedback = false;
            if ((_trackChanges == true)) {
                SetSpecifiedProperty(ColumnNames.ClientFeedback, false);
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
             return "ClientHandler";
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
        /// <param name="row">A [ClientHandlerRow] object instance that its value type columns will be initialized.</param>
        protected static void InitializeValues(ClientHandlerRow row) {
            row._HandlerId = string.Empty;
            row._Data = string.Empty;
            row._ClientFeedback = false;
            row._SysRowID = System.Guid.Empty;
            row._RowMod = string.Empty;
        }

        #region Deserialize Methods
        /// <summary>
        /// Deserialize data from the Stream object into the table object.
        /// </summary>
        /// <param name="stream">A Stream object contains the serialized data of a ClientHandlerTable object.</param>
        public override void Deserialize(Stream stream) {
            SpecifiedProperties = Ice.Utility.Serializer.DeserializeBytes(stream);
            try{
                _trackChanges = false;
                HandlerId = Ice.Utility.Serializer.DeserializeString(stream);
                Data = Ice.Utility.Serializer.DeserializeString(stream);
                ClientFeedback = Ice.Utility.Serializer.DeserializeBoolean(stream);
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
        /// <param name="stream">A Stream object to contain the serialized data of a ClientHandlerTable object.</param>
        public override void Serialize(Stream stream) {
                Ice.Utility.Serializer.Serialize(SpecifiedProperties, stream);
                Ice.Utility.Serializer.Serialize(HandlerId, stream);
                Ice.Utility.Serializer.Serialize(Data, stream);
                Ice.Utility.Serializer.Serialize(ClientFeedback, stream);
                Ice.Utility.Serializer.Serialize(SysRowID, stream);
                Ice.Utility.Serializer.Serialize(RowMod, stream);
        }
        #endregion
        public override GetKeyValuesDelegate KeyValuesDelegate {
		    get {
                return delegate() {
                return new object[]{HandlerId};};
			}
		
		}
		
        public override GetKeyNamesDelegate KeyNamesDelegate {
		    get {
                return delegate() {
                return new string[]{"HandlerId"};};
			}
		
		}
		
        public override GetKeysNameValuePairsDelegate KeysNameValuePairsDelegate {
		    get {
                return delegate() {
                return new KeyValuePair<string,object>[]{
                    new KeyValuePair<string, object>("HandlerId", HandlerId)};
                 };
			}
		
		}
		
        public override string   ToString() {
			return HandlerId.ToString();
		}
		
        /// <summary>
        /// Contains all column names in the corresponding table.  This class is used by the client side code generator.
        /// </summary>
        public class ColumnNames {
            public const int HandlerId = 0;
            public const int Data = 1;
            public const int ClientFeedback = 2;
            public const int SysRowID = 3;
            public const int RowMod = 4;
            /// <summary>
            /// The last index of all columns plus one.
            /// </summary>
            public const int SpecifiedProperties = 5;
        }
    }
}
