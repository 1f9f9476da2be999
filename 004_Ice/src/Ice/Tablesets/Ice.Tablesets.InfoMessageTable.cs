namespace Ice.Tablesets
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Security.Permissions;
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.ServiceModel.Channels;
    using Ice.Lib;
    using Ice.Tablesets;
    using Ice.Tableset;
    using System.Linq.Expressions;
    
    
    /// <summary>
    /// DataTable Class, contains an array of DataRow objects.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute()]
    public class InfoMessageTable : IceTable<InfoMessageRow> {
        
        /// <summary>
        /// Initialize a new Tableset
        /// </summary>
        public InfoMessageTable() {
            }
        
        /// <summary>
        /// Initialize a new Tableset based on an existing one
        /// </summary>
        /// <param name="parentTableset">The tableset to base creation on</param>
        internal InfoMessageTable(IceTableset parentTableset) {
            _parentTableset = parentTableset;
        }
        
        public override string SystemCode {
            get {
                return "Ice";
            }
        }
        
        public override string TableName {
            get {
                return "InfoMessage";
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
}
