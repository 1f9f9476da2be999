using Ice;
using System;
using System.IO;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace Ice.Tablesets
{
	/// <summary>
	///This identifies the InfoMessage Table in the Schema.
	///Fields:
	///BO: Business Object ID
	///Method: Method ID
	///UserIdent: User ID
	///Company: Company ID
	///Plant: Plant ID
	///Version: Business Logic Ver. No.
	///DisplayMode: How the client callers should render the messages.
	///Severity: Severity of the message
	///MessageText: Message Text
	///SysRowID: Row ID.
	///SpecifiedProperties: Row Data
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("ServiceGenerator", "3.1.1.0")]
	[System.Runtime.Serialization.DataContractAttribute()]
	public class InfoMessageRow : IceRow
	{
		private string _BO;
		private string _Method;
		private string _UserIdent;
		private string _Company;
		private string _Plant;
		private int _Version;
		private int _DisplayMode;
		private int _Severity;
		private string _MessageText;
		private System.Guid _SysRowID;
		private string _RowMod;
		private byte[] _SpecifiedProperties;
		public InfoMessageRow()
		{
			this.InitializeRow();
		}
		
		[System.Runtime.Serialization.OnDeserializing()]
		public void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
		{
			this._trackChanges = false;
			this.InitializeRow();
		}
		
		[System.Runtime.Serialization.OnDeserialized()]
		public void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			this._trackChanges = true;
		}
		public override void InitializeRow()
		{
			base.InitializeRow();
			this.CreateSpecificProperties(11);
			InitializeValues(this);
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string BO
		{
			get
			{
				return _BO;
			}
			set
			{
				_BO = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(0, true);
				}
			}
		}
		
		public void SetBOUnspecified()
		{
			this._BO = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(0, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string Method
		{
			get
			{
				return _Method;
			}
			set
			{
				_Method = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(1, true);
				}
			}
		}
		
		public void SetMethodUnspecified()
		{
			this._Method = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(1, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string UserIdent
		{
			get
			{
				return _UserIdent;
			}
			set
			{
				_UserIdent = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(2, true);
				}
			}
		}
		
		public void SetUserIdentUnspecified()
		{
			this._UserIdent = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(2, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string Company
		{
			get
			{
				return _Company;
			}
			set
			{
				_Company = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(3, true);
				}
			}
		}
		
		public void SetCompanyUnspecified()
		{
			this._Company = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(3, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string Plant
		{
			get
			{
				return _Plant;
			}
			set
			{
				_Plant = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(4, true);
				}
			}
		}
		
		public void SetPlantUnspecified()
		{
			this._Plant = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(4, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public int Version
		{
			get
			{
				return _Version;
			}
			set
			{
				_Version = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(5, true);
				}
			}
		}
		
		public void SetVersionUnspecified()
		{
			this._Version = 0;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(5, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public int DisplayMode
		{
			get
			{
				return _DisplayMode;
			}
			set
			{
				_DisplayMode = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(6, true);
				}
			}
		}
		
		public void SetDisplayModeUnspecified()
		{
			this._DisplayMode = 0;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(6, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public int Severity
		{
			get
			{
				return _Severity;
			}
			set
			{
				_Severity = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(7, true);
				}
			}
		}
		
		public void SetSeverityUnspecified()
		{
			this._Severity = 0;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(7, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public string MessageText
		{
			get
			{
				return _MessageText;
			}
			set
			{
				_MessageText = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(8, true);
				}
			}
		}
		
		public void SetMessageTextUnspecified()
		{
			this._MessageText = string.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(8, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public override System.Guid SysRowID
		{
			get
			{
				return _SysRowID;
			}
			set
			{
				_SysRowID = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(9, true);
				}
			}
		}
		
		public void SetSysRowIDUnspecified()
		{
			this._SysRowID = Guid.Empty;
			if (this._trackChanges)
			{
				this.SetSpecifiedProperty(9, false);
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public override string RowMod
		{
			get
			{
				return _RowMod;
			}
			set
			{
				_RowMod = value;
				if (this._trackChanges)
				{
					this.SetSpecifiedProperty(10, true);
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		[UnboundField()]
		public override byte[] SpecifiedProperties
		{
			get
			{
				return _SpecifiedProperties;
			}
			set
			{
				_SpecifiedProperties = value;
			}
		}
		
		public override string GetTableName()
		{
			return "InfoMessage";
		}
		
		public override string GetSchemaName()
		{
			return "";
		}
		
		public override string GetDatabaseTableName()
		{
			return "";
		}
		protected static void InitializeValues(InfoMessageRow row)
		{
			row._BO = string.Empty;
			row._Method = string.Empty;
			row._UserIdent = string.Empty;
			row._Company = string.Empty;
			row._Plant = string.Empty;
			row._Version = 0;
			row._DisplayMode = 0;
			row._Severity = 0;
			row._MessageText = string.Empty;
			row._SysRowID = Guid.Empty;
			row._RowMod = string.Empty;
		}
		
		public override void Deserialize(System.IO.Stream stream)
		{
			this.SpecifiedProperties = Ice.Utility.Serializer.DeserializeBytes(stream);
			try
			{
				this._trackChanges = false;
				this.BO = Ice.Utility.Serializer.DeserializeString(stream);
				this.Method = Ice.Utility.Serializer.DeserializeString(stream);
				this.UserIdent = Ice.Utility.Serializer.DeserializeString(stream);
				this.Company = Ice.Utility.Serializer.DeserializeString(stream);
				this.Plant = Ice.Utility.Serializer.DeserializeString(stream);
				this.Version = Ice.Utility.Serializer.DeserializeInt32(stream);
				this.DisplayMode = Ice.Utility.Serializer.DeserializeInt32(stream);
				this.Severity = Ice.Utility.Serializer.DeserializeInt32(stream);
				this.MessageText = Ice.Utility.Serializer.DeserializeString(stream);
				this.SysRowID = Ice.Utility.Serializer.DeserializeGuid(stream);
				this.RowMod = Ice.Utility.Serializer.DeserializeString(stream);
			}
			finally {
				this._trackChanges = true;
			}
		}
		
		public override void Serialize(System.IO.Stream stream)
		{
			Ice.Utility.Serializer.Serialize(this.SpecifiedProperties, stream);
			Ice.Utility.Serializer.Serialize(BO, stream);
			Ice.Utility.Serializer.Serialize(Method, stream);
			Ice.Utility.Serializer.Serialize(UserIdent, stream);
			Ice.Utility.Serializer.Serialize(Company, stream);
			Ice.Utility.Serializer.Serialize(Plant, stream);
			Ice.Utility.Serializer.Serialize(Version, stream);
			Ice.Utility.Serializer.Serialize(DisplayMode, stream);
			Ice.Utility.Serializer.Serialize(Severity, stream);
			Ice.Utility.Serializer.Serialize(MessageText, stream);
			Ice.Utility.Serializer.Serialize(SysRowID, stream);
			Ice.Utility.Serializer.Serialize(RowMod, stream);
		}
		
		public class ColumnNames
		{
			public const int BO = 0;
			public const int Method = 1;
			public const int UserIdent = 2;
			public const int Company = 3;
			public const int Plant = 4;
			public const int Version = 5;
			public const int DisplayMode = 6;
			public const int Severity = 7;
			public const int MessageText = 8;
			public const int SysRowID = 9;
			public const int RowMod = 10;
			public const int SpecifiedProperties = 11;
		}
	}
}
#pragma warning restore 1591
