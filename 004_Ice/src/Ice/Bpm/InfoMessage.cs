/*
 * Collects the messages returned by one business-object method call, along with the BO, method,
 * user, company, plant and version that identify the call. It renders them either as a two-column
 * DataTable or as a multi-line text summary. Callers fill the list exposed by MessageItems
 * directly. ItemsDisplayMode is not updated when items are added, so RecalcDisplayMode must be
 * called after the list changes.
 */
using System.Data;
using System.Text;
using System.Collections.Generic;
using Ice.Common;
using Ice.Tablesets;

namespace Ice.Bpm
{
    public class InfoMessage
    {
        private readonly string boName;
        private readonly string methodName;
        private readonly string userName;
        private readonly string companyName;
        private readonly string plantName;
        private readonly int version;

        public string BO        { get { return this.boName; } }
        public string Method    { get { return this.methodName; } }
        public string User      { get { return this.userName; } }
        public string Company   { get { return this.companyName; } }
        public string Plant     { get { return this.plantName; } }
        public int    Version   { get { return this.version; } }

        /// <summary>
        /// Holds the enum's default value until RecalcDisplayMode runs, and changes only there.
        /// </summary>
        private InfoMessageDisplayMode itemDisplayMode;
        public InfoMessageDisplayMode ItemsDisplayMode { get { return itemDisplayMode; } }

        private readonly List<MessageItem> messageItems = new List<MessageItem>();
        /// <summary>
        /// Returns the live list rather than a copy, so additions by callers show up in both
        /// renderings.
        /// </summary>
        public List<MessageItem> MessageItems { get { return this.messageItems; } }

        public InfoMessage(string boName, string methodName, string userName, string companyName, string plantName, int version)
        {
            this.boName      = boName;
            this.methodName  = methodName;
            this.userName    = userName;
            this.companyName = companyName;
            this.plantName   = plantName;
            this.version     = version;
        }

        /// <summary>
        /// The columns are added without a type, so they default to string. Rows follow list order,
        /// and an empty list yields a table with both columns and no rows.
        /// </summary>
        public DataTable GetMessageTable()
        {
            var messageTable = new DataTable();
            messageTable.Columns.Add("Severity");
            messageTable.Columns.Add("Message");

            foreach (var msgItem in this.messageItems)
            {               
                messageTable.Rows.Add(msgItem.MessageType, msgItem.Text);
            }

            return messageTable;
        }

        /// <summary>
        /// With 0 or 1 items the mode is Individual; with 2 or more it is Grid.
        /// </summary>
        public void RecalcDisplayMode()
        {
            itemDisplayMode = (this.messageItems.Count > 1 ? InfoMessageDisplayMode.Grid :
                                                             InfoMessageDisplayMode.Individual);
        }

        /// <summary>
        /// Three header lines come first, then one line per item from MessageItem.ToString, for
        /// example "Severity: Error, Text: ...".
        /// </summary>
        public override string ToString()
        {
            var retVal = new StringBuilder();

            retVal.AppendFormat("{0}.{1}", this.boName, this.methodName);
            retVal.AppendLine();
            retVal.AppendFormat("Requested by: {0} in {1} at {2}", this.userName, this.companyName, this.plantName);
            retVal.AppendLine();
            retVal.AppendFormat("returned {0} messages.", this.messageItems.Count);
            retVal.AppendLine();
            
            foreach (var item in this.messageItems)
            {
                retVal.AppendLine(item.ToString());
            }

            return retVal.ToString();
        }

        public class MessageItem
        {
            /// <summary>
            /// The text can be changed later through the Text setter, while the severity is fixed
            /// at construction.
            /// </summary>
            private string text;
            private readonly BusinessObjectMessageType messageType;

            public MessageItem(string text, BusinessObjectMessageType messageType)
            {
                this.text        = text;
                this.messageType = messageType;
            }

            public string Text
            {
                get
                {
                    return this.text;
                }
                set
                {
                    this.text = value;
                }
            }

            public BusinessObjectMessageType MessageType { get { return this.messageType; } }

            public override string ToString()
            {
                return $"Severity: {this.messageType.ToString()}, Text: {this.text}";
            }

        }

    }
}
