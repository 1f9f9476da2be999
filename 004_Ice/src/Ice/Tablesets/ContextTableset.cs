/*
 * Groups six typed tables (BpmData, CallStack, CallState, Client, ClientHandler and InfoMessage)
 * into a tableset named "ContextTableset". Each table property creates its table on first read,
 * passing this tableset as the parent, and stores it in a private field so later reads return the
 * same instance. Tables builds its list once by reading those six properties in a fixed order,
 * which also creates any table not yet created.
 */
namespace Ice.Tablesets
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
    [global::System.Runtime.Serialization.DataContractAttribute()]
    public class ContextTableset : Ice.IceTableset
    {
        
        /// <summary>
        /// Each table property is marked as a data member so that serialization of the tableset
        /// includes it.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.BpmDataTable BpmData
        {
            get
            {
                // The null check delays creation until first use; the table receives this tableset
                // as its parent, so its Tableset property points back here.
                if (this._BpmData == null)
                {
                    this._BpmData = new BpmDataTable(this);
                }
                return this._BpmData;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.CallStackTable CallStack
        {
            get
            {
                if (this._CallStack == null)
                {
                    this._CallStack = new CallStackTable(this);
                }
                return this._CallStack;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.CallStateTable CallState
        {
            get
            {
                if (this._CallState == null)
                {
                    this._CallState = new CallStateTable(this);
                }
                return this._CallState;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.ClientTable Client
        {
            get
            {
                if (this._Client == null)
                {
                    this._Client = new ClientTable(this);
                }
                return this._Client;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.ClientHandlerTable ClientHandler
        {
            get
            {
                if (this._ClientHandler == null)
                {
                    this._ClientHandler = new ClientHandlerTable(this);
                }
                return this._ClientHandler;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Ice.Tablesets.InfoMessageTable InfoMessage
        {
            get
            {
                if (this._InfoMessage == null)
                {
                    this._InfoMessage = new InfoMessageTable(this);
                }
                return this._InfoMessage;
            }
        }

        public ContextTableset() : 
                base()
        {
        }
        
        /// <summary>
        /// Cached result of Tables; null until that property is first read.
        /// </summary>
        private System.Collections.Generic.List<Ice.IIceTable> _tables;
        
        public override string Name
        {
            get
            {
                return "ContextTableset";
            }
        }
        
        public override System.Collections.Generic.List<Ice.IIceTable> Tables
        {
            get
            {
                // The list is built only once, so later reads return the same list object, and any
                // changes a caller makes to it persist. Its order is fixed here: BpmData at index
                // 0 through InfoMessage at index 5.
                if ((this._tables == null))
                {
                    this._tables = new System.Collections.Generic.List<Ice.IIceTable>();
                    this._tables.Add(this.BpmData);
                    this._tables.Add(this.CallStack);
                    this._tables.Add(this.CallState);
                    this._tables.Add(this.Client);
                    this._tables.Add(this.ClientHandler);
                    this._tables.Add(this.InfoMessage);
                }
                return this._tables;
            }
        }
        
        /// <summary>
        /// Each backing field stays null until its property is first read, either directly or
        /// through Tables.
        /// </summary>
        private BpmDataTable _BpmData;
        
        private CallStackTable _CallStack;
        
        private CallStateTable _CallState;
        
        private ClientTable _Client;
        
        private ClientHandlerTable _ClientHandler;
        
        private InfoMessageTable _InfoMessage;
    }
}
