/*
 * Defines a typed table of BpmDataRow rows named "BpmData" that reports fixed table metadata,
 * returns its parent tableset, checks whether a row already exists by matching SysRowID, and
 * declares no child relations.
 */
namespace Ice.Tablesets
{
    using System.Linq;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [global::System.Runtime.Serialization.CollectionDataContractAttribute()]
    public class BpmDataTable : Ice.IceTable<Ice.Tablesets.BpmDataRow>
    {

        public BpmDataTable() : 
                base()
        {
        }

        /// <summary>
        /// Links the table to its owning tableset so the Tableset property can return it; the
        /// public constructor does not assign this link.
        /// </summary>
        internal BpmDataTable(Ice.IceTableset parentTableset)
        {
            this._parentTableset = parentTableset;
        }
        public override string @SystemCode
        {
            get
            {
                return "Ice";
            }
        }
        
        public override string @TableName
        {
            get
            {
                return "BpmData";
            }
        }
        
        public override string @SchemaName
        {
            get
            {
                return "";
            }
        }
        
        public override string @DatabaseTableName
        {
            get
            {
                return "";
            }
        }
        
        public override Ice.FindByPKDelegate DataRowExistsInTable
        {
            get
            {
                // Casts the table argument to BpmDataTable and scans its rows for one whose
                // SysRowID equals the DataRow's "SysRowID" column; the unboxing cast requires that
                // column to hold a Guid, and the scan is linear in the row count.
                return ((Ice.FindByPKDelegate)((Ice.IIceTable xTable, global::System.Data.DataRow dr) => ((BpmDataTable)xTable).Where(rr => rr.SysRowID == (System.Guid) dr["SysRowID"]).Any()));
            }
        }
        
        public override Ice.IceTableset Tableset
        {
            get
            {
                return this._parentTableset;
            }
        }
        
        protected override System.Collections.Generic.IEnumerable<Ice.Tableset.TableRelation> BuildChildRelations()
        {
            // The immediate yield break returns an empty sequence, so this table has no child
            // relations.
            yield break;
        }
    }
}
