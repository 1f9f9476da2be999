/*
 * Message record whose values all live in its Data object, so they travel with Data alone and can
 * be restored through SetData. Program, Method, line, column and trace stack map to Data members,
 * while Table, Field, RowId and the message type are kept as string entries in Data's property
 * bag. Every public constructor funnels into Init, which hands the common parts to the base init
 * and then stores table, field, row and type. GetFullText adds Table and Field to the base text,
 * and SetData reads the stored type back into the cached field.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using System.ServiceModel;
using Brironix.ServiceModel.Resources;


namespace Ice.Common
{
    [Serializable, ExceptionExcludeTrace]
    public class BusinessObjectMessage : BrironixTemplateMessage<BusinessObjectMessage>
    {
        /// <summary>
        /// Key under which Type is mirrored, as its enum name, into Data's properties.
        /// </summary>
        private const string MessageTypePropertyName = "MessageType";
        /// <summary>
        /// The Type getter reads this field rather than the property bag, so SetData has to refresh
        /// it after Data is replaced.
        /// </summary>
        private BusinessObjectMessageType m_Type;

        public BusinessObjectMessage()
        {
            Init("", "", "", System.Guid.Empty, BusinessObjectMessageType.Error, "", "", null);
        }

        /// <summary>
        /// Wraps existing data without Init, so m_Type keeps its default enum value until SetData
        /// or the Type setter changes it.
        /// </summary>
        internal BusinessObjectMessage(global::Ice.Common.BrironixExceptionData data)
        {
            Data = data;
        }

        public BusinessObjectMessage(string message)
        {
            Init(message, "", "", System.Guid.Empty, BusinessObjectMessageType.Error, "", "", null);
        }

        public BusinessObjectMessage(string message, string table)
        {
            Init(message, table, "", System.Guid.Empty, BusinessObjectMessageType.Error, "", "", null);
        }

        public BusinessObjectMessage(string message, string table, string field)
        {
            Init(message, table, field, System.Guid.Empty, BusinessObjectMessageType.Error, "", "", null);
        }

        public BusinessObjectMessage(string message, string table, string field, System.Guid rowid)
        {
            Init(message, table, field, rowid, BusinessObjectMessageType.Error, "", "", null);
        }

        public BusinessObjectMessage(string message, string table, string field, System.Guid rowid, BusinessObjectMessageType messageType, string program, string method)
        {
            Init(message, table, field, rowid, messageType, program, method, null);
        }

        public BusinessObjectMessage(string message, string table, string field,
                                     Guid rowid, BusinessObjectMessageType messageType, string program,
                                     string method, Exception ex)
        {
            Init(message, table, field, rowid, messageType, program, method, ex);
        }

        private void Init(string message, string table, string field,
                                     System.Guid rowid, BusinessObjectMessageType messageType, string program,
                                     string method, System.Exception ex)
        {
            // Message, program, method and exception go to the base init first; table, field and
            // row are added to Data only after that.
            this.init(message, program, method, ex, true);
            // Empty table, field or empty Guid are not written, so their getters fall back to ""
            // and Guid.Empty instead of storing blanks.
            if (!string.IsNullOrEmpty(table))
            {
                Table = table;
            }

            if (!string.IsNullOrEmpty(field))
            {
                Field = field;
            }

            if (rowid != System.Guid.Empty)
            {
                RowId = rowid;
            }
            // Type is set on every Init path, which also writes the MessageType property.
            Type = messageType;
        }

        public String Program
        {
            get { return Data.Program; }
            set { Data.Program = value; }
        }

        public String Method
        {
            get { return Data.Method; }
            set { Data.Method = value; }
        }

        public int LineNumber
        {
            get { return Data.LineNumber; }
            set { Data.LineNumber = value; }
        }

        public int ColumnNumber
        {
            get { return Data.ColumnNumber; }
            set { Data.ColumnNumber = value; }
        }

        public String TraceStack
        {
            get { return Data.TraceStack; }
            set { Data.TraceStack = value; }
        }

        public BusinessObjectMessageType Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
                // Mirrors the enum as text so it survives when only Data is serialized; SetData
                // parses it back.
                Data.AddProperty(MessageTypePropertyName, value.ToString());
            }
        }

        public String Table
        {
            get { return Data.GetProperty("Table", ""); }
            set { Data.AddProperty("Table", value); }
        }

        public String Field
        {
            get { return Data.GetProperty("Field", ""); }
            set { Data.AddProperty("Field", value); }
        }

        public System.Guid RowId
        {
            get
            {
                Guid result;
                // A missing or malformed value makes TryParse fail and leaves result as
                // Guid.Empty; for example the default "" yields Guid.Empty.
                Guid.TryParse(Data.GetProperty("RowID", ""), out result);
                return result;
            }
            set { Data.AddProperty("RowID", value.ToString()); }
        }

        public override string GetFullText()
        {
            string message = base.GetFullText();
            
            //add the BOM specific data elements. 
            System.Text.StringBuilder messageAdditions = new System.Text.StringBuilder();
            // Table and Field are gathered into messageAdditions first, so nothing changes when
            // neither adds text.
            ExceptionFunctions.AddItemToText(messageAdditions, "Table", this.Table);
            ExceptionFunctions.AddItemToText(messageAdditions, "Field", this.Field);

            if (messageAdditions.Length > 0)
            {
                string traceString = "\tServer Trace Stack:";
                // When the base text contains the tab-prefixed "Server Trace Stack:" marker, the
                // additions are placed in front of it so the trace stays last; otherwise they go
                // at the end.
                if (message.IndexOf(traceString) > -1)
                {
                    message = message.Replace(traceString, messageAdditions.ToString() + traceString);
                }
                else
                {
                    message += messageAdditions.ToString();
                }
            }

            return message;
        }

        internal override void SetData(object data)
        {
            base.SetData(data);
            // When the key is missing, FirstOrDefault on key/value pairs returns a default pair
            // whose Key is null, which is why the Key is tested below.
            var properties = Data.Properties.FirstOrDefault(prop => prop.Key == MessageTypePropertyName);
            // A value that does not parse as BusinessObjectMessageType leaves Type as it was.
            if (!string.IsNullOrEmpty(properties.Key) &&
                Enum.TryParse(properties.Value, out BusinessObjectMessageType messageType))
            {
                Type = messageType;
            }
        }
    }
}
