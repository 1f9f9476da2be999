using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Ice.Tablesets
{
    /// <summary>
    /// BpmData description: 
    /// BpmData</summary>
    [GeneratedCode("ServiceGenerator", "3.1.1.0")]
    [DataContract]
    public class BpmDataRow : IceRow
    {
        private string _Password;
        private int _ButtonValue;
        private string _Character01;
        private string _Character02;
        private string _Character03;
        private string _Character04;
        private string _Character05;
        private string _Character06;
        private string _Character07;
        private string _Character08;
        private string _Character09;
        private string _Character10;
        private string _Character11;
        private string _Character12;
        private string _Character13;
        private string _Character14;
        private string _Character15;
        private string _Character16;
        private string _Character17;
        private string _Character18;
        private string _Character19;
        private string _Character20;
        private decimal _Number01;
        private decimal _Number02;
        private decimal _Number03;
        private decimal _Number04;
        private decimal _Number05;
        private decimal _Number06;
        private decimal _Number07;
        private decimal _Number08;
        private decimal _Number09;
        private decimal _Number10;
        private decimal _Number11;
        private decimal _Number12;
        private decimal _Number13;
        private decimal _Number14;
        private decimal _Number15;
        private decimal _Number16;
        private decimal _Number17;
        private decimal _Number18;
        private decimal _Number19;
        private decimal _Number20;
        private DateTime? _Date01;
        private DateTime? _Date02;
        private DateTime? _Date03;
        private DateTime? _Date04;
        private DateTime? _Date05;
        private DateTime? _Date06;
        private DateTime? _Date07;
        private DateTime? _Date08;
        private DateTime? _Date09;
        private DateTime? _Date10;
        private bool _Checkbox01;
        private bool _Checkbox02;
        private bool _Checkbox03;
        private bool _Checkbox04;
        private bool _Checkbox05;
        private bool _Checkbox06;
        private bool _Checkbox07;
        private bool _Checkbox08;
        private bool _Checkbox09;
        private bool _Checkbox10;
        private string _ShortChar01;
        private string _ShortChar02;
        private string _ShortChar03;
        private string _ShortChar04;
        private string _ShortChar05;
        private string _ShortChar06;
        private string _ShortChar07;
        private string _ShortChar08;
        private string _ShortChar09;
        private string _ShortChar10;
        private Guid _SysRowID;
        private string _RowMod;
        private byte[] _SpecifiedProperties;

        /// <summary>
        /// Required by WCF!!  Use InitializeRow() method instead.
        /// </summary>
        public BpmDataRow()
        {
            InitializeRow();
        }

        #region OnDeserializing / OnDeserialized
        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            _trackChanges = false;
            InitializeRow();
        }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            _trackChanges = true;
        }
        #endregion

        /// <summary>
        /// OnDeserializing is not invoked with recursive objects (and multiple objects in the graph) 
        /// so InitializeRow needs to be explicity called along with the .ctor to initialize specified properties.
        /// </summary>
        public override void InitializeRow()
        {
            base.InitializeRow();

            CreateSpecificProperties(ColumnNames.SpecifiedProperties);
            InitializeValues(this);
        }

        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Password, true);
            }
        }

        public void SetPasswordUnspecified()
        {
            _Password = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Password, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Int32
        /// </summary>
        [DataMember()] [UnboundField]
        public int ButtonValue
        {
            get { return _ButtonValue; }
            set
            {
                _ButtonValue = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ButtonValue, true);
            }
        }

        public void SetButtonValueUnspecified()
        {
            _ButtonValue = 0;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ButtonValue, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character01
        {
            get { return _Character01; }
            set
            {
                _Character01 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character01, true);
            }
        }

        public void SetCharacter01Unspecified()
        {
            _Character01 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character01, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character02
        {
            get { return _Character02; }
            set
            {
                _Character02 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character02, true);
            }
        }

        public void SetCharacter02Unspecified()
        {
            _Character02 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character02, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character03
        {
            get { return _Character03; }
            set
            {
                _Character03 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character03, true);
            }
        }

        public void SetCharacter03Unspecified()
        {
            _Character03 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character03, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character04
        {
            get { return _Character04; }
            set
            {
                _Character04 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character04, true);
            }
        }

        public void SetCharacter04Unspecified()
        {
            _Character04 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character04, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character05
        {
            get { return _Character05; }
            set
            {
                _Character05 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character05, true);
            }
        }

        public void SetCharacter05Unspecified()
        {
            _Character05 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character05, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character06
        {
            get { return _Character06; }
            set
            {
                _Character06 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character06, true);
            }
        }

        public void SetCharacter06Unspecified()
        {
            _Character06 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character06, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character07
        {
            get { return _Character07; }
            set
            {
                _Character07 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character07, true);
            }
        }

        public void SetCharacter07Unspecified()
        {
            _Character07 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character07, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character08
        {
            get { return _Character08; }
            set
            {
                _Character08 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character08, true);
            }
        }

        public void SetCharacter08Unspecified()
        {
            _Character08 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character08, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character09
        {
            get { return _Character09; }
            set
            {
                _Character09 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character09, true);
            }
        }

        public void SetCharacter09Unspecified()
        {
            _Character09 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character09, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character10
        {
            get { return _Character10; }
            set
            {
                _Character10 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character10, true);
            }
        }

        public void SetCharacter10Unspecified()
        {
            _Character10 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character10, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character11
        {
            get { return _Character11; }
            set
            {
                _Character11 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character11, true);
            }
        }

        public void SetCharacter11Unspecified()
        {
            _Character11 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character11, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character12
        {
            get { return _Character12; }
            set
            {
                _Character12 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character12, true);
            }
        }

        public void SetCharacter12Unspecified()
        {
            _Character12 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character12, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character13
        {
            get { return _Character13; }
            set
            {
                _Character13 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character13, true);
            }
        }

        public void SetCharacter13Unspecified()
        {
            _Character13 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character13, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character14
        {
            get { return _Character14; }
            set
            {
                _Character14 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character14, true);
            }
        }

        public void SetCharacter14Unspecified()
        {
            _Character14 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character14, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character15
        {
            get { return _Character15; }
            set
            {
                _Character15 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character15, true);
            }
        }

        public void SetCharacter15Unspecified()
        {
            _Character15 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character15, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character16
        {
            get { return _Character16; }
            set
            {
                _Character16 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character16, true);
            }
        }

        public void SetCharacter16Unspecified()
        {
            _Character16 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character16, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character17
        {
            get { return _Character17; }
            set
            {
                _Character17 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character17, true);
            }
        }

        public void SetCharacter17Unspecified()
        {
            _Character17 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character17, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character18
        {
            get { return _Character18; }
            set
            {
                _Character18 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character18, true);
            }
        }

        public void SetCharacter18Unspecified()
        {
            _Character18 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character18, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character19
        {
            get { return _Character19; }
            set
            {
                _Character19 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character19, true);
            }
        }

        public void SetCharacter19Unspecified()
        {
            _Character19 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character19, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string Character20
        {
            get { return _Character20; }
            set
            {
                _Character20 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character20, true);
            }
        }

        public void SetCharacter20Unspecified()
        {
            _Character20 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Character20, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number01
        {
            get { return _Number01; }
            set
            {
                _Number01 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number01, true);
            }
        }

        public void SetNumber01Unspecified()
        {
            _Number01 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number01, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number02
        {
            get { return _Number02; }
            set
            {
                _Number02 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number02, true);
            }
        }

        public void SetNumber02Unspecified()
        {
            _Number02 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number02, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number03
        {
            get { return _Number03; }
            set
            {
                _Number03 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number03, true);
            }
        }

        public void SetNumber03Unspecified()
        {
            _Number03 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number03, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number04
        {
            get { return _Number04; }
            set
            {
                _Number04 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number04, true);
            }
        }

        public void SetNumber04Unspecified()
        {
            _Number04 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number04, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number05
        {
            get { return _Number05; }
            set
            {
                _Number05 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number05, true);
            }
        }

        public void SetNumber05Unspecified()
        {
            _Number05 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number05, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number06
        {
            get { return _Number06; }
            set
            {
                _Number06 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number06, true);
            }
        }

        public void SetNumber06Unspecified()
        {
            _Number06 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number06, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number07
        {
            get { return _Number07; }
            set
            {
                _Number07 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number07, true);
            }
        }

        public void SetNumber07Unspecified()
        {
            _Number07 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number07, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number08
        {
            get { return _Number08; }
            set
            {
                _Number08 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number08, true);
            }
        }

        public void SetNumber08Unspecified()
        {
            _Number08 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number08, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number09
        {
            get { return _Number09; }
            set
            {
                _Number09 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number09, true);
            }
        }

        public void SetNumber09Unspecified()
        {
            _Number09 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number09, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number10
        {
            get { return _Number10; }
            set
            {
                _Number10 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number10, true);
            }
        }

        public void SetNumber10Unspecified()
        {
            _Number10 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number10, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number11
        {
            get { return _Number11; }
            set
            {
                _Number11 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number11, true);
            }
        }

        public void SetNumber11Unspecified()
        {
            _Number11 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number11, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number12
        {
            get { return _Number12; }
            set
            {
                _Number12 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number12, true);
            }
        }

        public void SetNumber12Unspecified()
        {
            _Number12 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number12, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number13
        {
            get { return _Number13; }
            set
            {
                _Number13 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number13, true);
            }
        }

        public void SetNumber13Unspecified()
        {
            _Number13 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number13, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number14
        {
            get { return _Number14; }
            set
            {
                _Number14 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number14, true);
            }
        }

        public void SetNumber14Unspecified()
        {
            _Number14 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number14, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number15
        {
            get { return _Number15; }
            set
            {
                _Number15 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number15, true);
            }
        }

        public void SetNumber15Unspecified()
        {
            _Number15 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number15, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number16
        {
            get { return _Number16; }
            set
            {
                _Number16 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number16, true);
            }
        }

        public void SetNumber16Unspecified()
        {
            _Number16 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number16, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number17
        {
            get { return _Number17; }
            set
            {
                _Number17 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number17, true);
            }
        }

        public void SetNumber17Unspecified()
        {
            _Number17 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number17, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number18
        {
            get { return _Number18; }
            set
            {
                _Number18 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number18, true);
            }
        }

        public void SetNumber18Unspecified()
        {
            _Number18 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number18, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number19
        {
            get { return _Number19; }
            set
            {
                _Number19 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number19, true);
            }
        }

        public void SetNumber19Unspecified()
        {
            _Number19 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number19, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Decimal
        /// </summary>
        [DataMember()] [UnboundField]
        public decimal Number20
        {
            get { return _Number20; }
            set
            {
                _Number20 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number20, true);
            }
        }

        public void SetNumber20Unspecified()
        {
            _Number20 = Decimal.Zero;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Number20, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date01
        {
            get { return _Date01; }
            set
            {
                _Date01 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date01, true);
            }
        }

        public void SetDate01Unspecified()
        {
            _Date01 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date01, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date02
        {
            get { return _Date02; }
            set
            {
                _Date02 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date02, true);
            }
        }

        public void SetDate02Unspecified()
        {
            _Date02 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date02, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date03
        {
            get { return _Date03; }
            set
            {
                _Date03 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date03, true);
            }
        }

        public void SetDate03Unspecified()
        {
            _Date03 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date03, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date04
        {
            get { return _Date04; }
            set
            {
                _Date04 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date04, true);
            }
        }

        public void SetDate04Unspecified()
        {
            _Date04 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date04, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date05
        {
            get { return _Date05; }
            set
            {
                _Date05 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date05, true);
            }
        }

        public void SetDate05Unspecified()
        {
            _Date05 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date05, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date06
        {
            get { return _Date06; }
            set
            {
                _Date06 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date06, true);
            }
        }

        public void SetDate06Unspecified()
        {
            _Date06 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date06, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date07
        {
            get { return _Date07; }
            set
            {
                _Date07 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date07, true);
            }
        }

        public void SetDate07Unspecified()
        {
            _Date07 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date07, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date08
        {
            get { return _Date08; }
            set
            {
                _Date08 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date08, true);
            }
        }

        public void SetDate08Unspecified()
        {
            _Date08 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date08, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date09
        {
            get { return _Date09; }
            set
            {
                _Date09 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date09, true);
            }
        }

        public void SetDate09Unspecified()
        {
            _Date09 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date09, false);
        }


        /// <summary>
        /// Unbound field. Type: System.DateTime
        /// </summary>
        [DataMember()] [UnboundField]
        public DateTime? Date10
        {
            get { return _Date10; }
            set
            {
                _Date10 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date10, true);
            }
        }

        public void SetDate10Unspecified()
        {
            _Date10 = null;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Date10, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox01
        {
            get { return _Checkbox01; }
            set
            {
                _Checkbox01 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox01, true);
            }
        }

        public void SetCheckbox01Unspecified()
        {
            _Checkbox01 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox01, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox02
        {
            get { return _Checkbox02; }
            set
            {
                _Checkbox02 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox02, true);
            }
        }

        public void SetCheckbox02Unspecified()
        {
            _Checkbox02 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox02, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox03
        {
            get { return _Checkbox03; }
            set
            {
                _Checkbox03 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox03, true);
            }
        }

        public void SetCheckbox03Unspecified()
        {
            _Checkbox03 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox03, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox04
        {
            get { return _Checkbox04; }
            set
            {
                _Checkbox04 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox04, true);
            }
        }

        public void SetCheckbox04Unspecified()
        {
            _Checkbox04 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox04, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox05
        {
            get { return _Checkbox05; }
            set
            {
                _Checkbox05 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox05, true);
            }
        }

        public void SetCheckbox05Unspecified()
        {
            _Checkbox05 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox05, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox06
        {
            get { return _Checkbox06; }
            set
            {
                _Checkbox06 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox06, true);
            }
        }

        public void SetCheckbox06Unspecified()
        {
            _Checkbox06 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox06, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox07
        {
            get { return _Checkbox07; }
            set
            {
                _Checkbox07 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox07, true);
            }
        }

        public void SetCheckbox07Unspecified()
        {
            _Checkbox07 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox07, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox08
        {
            get { return _Checkbox08; }
            set
            {
                _Checkbox08 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox08, true);
            }
        }

        public void SetCheckbox08Unspecified()
        {
            _Checkbox08 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox08, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox09
        {
            get { return _Checkbox09; }
            set
            {
                _Checkbox09 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox09, true);
            }
        }

        public void SetCheckbox09Unspecified()
        {
            _Checkbox09 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox09, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Boolean
        /// </summary>
        [DataMember()] [UnboundField]
        public bool Checkbox10
        {
            get { return _Checkbox10; }
            set
            {
                _Checkbox10 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox10, true);
            }
        }

        public void SetCheckbox10Unspecified()
        {
            _Checkbox10 = false;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.Checkbox10, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar01
        {
            get { return _ShortChar01; }
            set
            {
                _ShortChar01 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar01, true);
            }
        }

        public void SetShortChar01Unspecified()
        {
            _ShortChar01 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar01, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar02
        {
            get { return _ShortChar02; }
            set
            {
                _ShortChar02 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar02, true);
            }
        }

        public void SetShortChar02Unspecified()
        {
            _ShortChar02 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar02, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar03
        {
            get { return _ShortChar03; }
            set
            {
                _ShortChar03 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar03, true);
            }
        }

        public void SetShortChar03Unspecified()
        {
            _ShortChar03 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar03, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar04
        {
            get { return _ShortChar04; }
            set
            {
                _ShortChar04 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar04, true);
            }
        }

        public void SetShortChar04Unspecified()
        {
            _ShortChar04 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar04, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar05
        {
            get { return _ShortChar05; }
            set
            {
                _ShortChar05 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar05, true);
            }
        }

        public void SetShortChar05Unspecified()
        {
            _ShortChar05 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar05, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar06
        {
            get { return _ShortChar06; }
            set
            {
                _ShortChar06 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar06, true);
            }
        }

        public void SetShortChar06Unspecified()
        {
            _ShortChar06 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar06, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar07
        {
            get { return _ShortChar07; }
            set
            {
                _ShortChar07 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar07, true);
            }
        }

        public void SetShortChar07Unspecified()
        {
            _ShortChar07 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar07, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar08
        {
            get { return _ShortChar08; }
            set
            {
                _ShortChar08 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar08, true);
            }
        }

        public void SetShortChar08Unspecified()
        {
            _ShortChar08 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar08, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar09
        {
            get { return _ShortChar09; }
            set
            {
                _ShortChar09 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar09, true);
            }
        }

        public void SetShortChar09Unspecified()
        {
            _ShortChar09 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar09, false);
        }


        /// <summary>
        /// Unbound field. Type: System.String
        /// </summary>
        [DataMember()] [UnboundField]
        public string ShortChar10
        {
            get { return _ShortChar10; }
            set
            {
                _ShortChar10 = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar10, true);
            }
        }

        public void SetShortChar10Unspecified()
        {
            _ShortChar10 = string.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.ShortChar10, false);
        }


        /// <summary>
        /// Unbound field. Type: System.Guid
        /// </summary>
        [DataMember()] [UnboundField]
        public override Guid SysRowID
        {
            get { return _SysRowID; }
            set
            {
                _SysRowID = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.SysRowID, true);
            }
        }

        public void SetSysRowIDUnspecified()
        {
            _SysRowID = Guid.Empty;
            if (_trackChanges) SetSpecifiedProperty(ColumnNames.SysRowID, false);
        }


        [DataMember()] [UnboundField]
        public override string RowMod
        {
            get { return _RowMod; }
            set
            {
                _RowMod = value;
                if (_trackChanges) SetSpecifiedProperty(ColumnNames.RowMod, true);
            }
        }


        [DataMember()] [UnboundField]
        public override byte[] SpecifiedProperties
        {
            get { return _SpecifiedProperties; }
            set
            {
                _SpecifiedProperties = value;
            }
        }

        /// <summary>
        /// Returns the table name of the object.
        /// </summary>
        public override string GetTableName()
        {
            return "BpmData";
        }
        public override string GetSchemaName()
        {
            return "";
        }
        public override string GetDatabaseTableName()
        {
            return "";
        }
        /// <summary>
        /// Initialize values according to their defaults.
        /// </summary>
        protected static void InitializeValues(BpmDataRow row)
        {
            row._Password = string.Empty;
            row._ButtonValue = 0;
            row._Character01 = string.Empty;
            row._Character02 = string.Empty;
            row._Character03 = string.Empty;
            row._Character04 = string.Empty;
            row._Character05 = string.Empty;
            row._Character06 = string.Empty;
            row._Character07 = string.Empty;
            row._Character08 = string.Empty;
            row._Character09 = string.Empty;
            row._Character10 = string.Empty;
            row._Character11 = string.Empty;
            row._Character12 = string.Empty;
            row._Character13 = string.Empty;
            row._Character14 = string.Empty;
            row._Character15 = string.Empty;
            row._Character16 = string.Empty;
            row._Character17 = string.Empty;
            row._Character18 = string.Empty;
            row._Character19 = string.Empty;
            row._Character20 = string.Empty;
            row._Number01 = Decimal.Zero;
            row._Number02 = Decimal.Zero;
            row._Number03 = Decimal.Zero;
            row._Number04 = Decimal.Zero;
            row._Number05 = Decimal.Zero;
            row._Number06 = Decimal.Zero;
            row._Number07 = Decimal.Zero;
            row._Number08 = Decimal.Zero;
            row._Number09 = Decimal.Zero;
            row._Number10 = Decimal.Zero;
            row._Number11 = Decimal.Zero;
            row._Number12 = Decimal.Zero;
            row._Number13 = Decimal.Zero;
            row._Number14 = Decimal.Zero;
            row._Number15 = Decimal.Zero;
            row._Number16 = Decimal.Zero;
            row._Number17 = Decimal.Zero;
            row._Number18 = Decimal.Zero;
            row._Number19 = Decimal.Zero;
            row._Number20 = Decimal.Zero;
            row._Date01 = null;
            row._Date02 = null;
            row._Date03 = null;
            row._Date04 = null;
            row._Date05 = null;
            row._Date06 = null;
            row._Date07 = null;
            row._Date08 = null;
            row._Date09 = null;
            row._Date10 = null;
            row._Checkbox01 = false;
            row._Checkbox02 = false;
            row._Checkbox03 = false;
            row._Checkbox04 = false;
            row._Checkbox05 = false;
            row._Checkbox06 = false;
            row._Checkbox07 = false;
            row._Checkbox08 = false;
            row._Checkbox09 = false;
            row._Checkbox10 = false;
            row._ShortChar01 = string.Empty;
            row._ShortChar02 = string.Empty;
            row._ShortChar03 = string.Empty;
            row._ShortChar04 = string.Empty;
            row._ShortChar05 = string.Empty;
            row._ShortChar06 = string.Empty;
            row._ShortChar07 = string.Empty;
            row._ShortChar08 = string.Empty;
            row._ShortChar09 = string.Empty;
            row._ShortChar10 = string.Empty;
            row._SysRowID = Guid.Empty;
            row._RowMod = string.Empty;
        }

        public override void Deserialize(Stream stream)
        {
            SpecifiedProperties = Ice.Utility.Serializer.DeserializeBytes(stream);

            try
            {
                _trackChanges = false;  // Need to do this so we don't set specified properties when deserializing row data values   
                Password = Ice.Utility.Serializer.DeserializeString(stream);
                ButtonValue = Ice.Utility.Serializer.DeserializeInt32(stream);
                Character01 = Ice.Utility.Serializer.DeserializeString(stream);
                Character02 = Ice.Utility.Serializer.DeserializeString(stream);
                Character03 = Ice.Utility.Serializer.DeserializeString(stream);
                Character04 = Ice.Utility.Serializer.DeserializeString(stream);
                Character05 = Ice.Utility.Serializer.DeserializeString(stream);
                Character06 = Ice.Utility.Serializer.DeserializeString(stream);
                Character07 = Ice.Utility.Serializer.DeserializeString(stream);
                Character08 = Ice.Utility.Serializer.DeserializeString(stream);
                Character09 = Ice.Utility.Serializer.DeserializeString(stream);
                Character10 = Ice.Utility.Serializer.DeserializeString(stream);
                Character11 = Ice.Utility.Serializer.DeserializeString(stream);
                Character12 = Ice.Utility.Serializer.DeserializeString(stream);
                Character13 = Ice.Utility.Serializer.DeserializeString(stream);
                Character14 = Ice.Utility.Serializer.DeserializeString(stream);
                Character15 = Ice.Utility.Serializer.DeserializeString(stream);
                Character16 = Ice.Utility.Serializer.DeserializeString(stream);
                Character17 = Ice.Utility.Serializer.DeserializeString(stream);
                Character18 = Ice.Utility.Serializer.DeserializeString(stream);
                Character19 = Ice.Utility.Serializer.DeserializeString(stream);
                Character20 = Ice.Utility.Serializer.DeserializeString(stream);
                Number01 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number02 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number03 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number04 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number05 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number06 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number07 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number08 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number09 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number10 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number11 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number12 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number13 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number14 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number15 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number16 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number17 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number18 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number19 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Number20 = Ice.Utility.Serializer.DeserializeDecimal(stream);
                Date01 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date02 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date03 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date04 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date05 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date06 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date07 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date08 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date09 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Date10 = Ice.Utility.Serializer.DeserializeNullableDateTime(stream);
                Checkbox01 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox02 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox03 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox04 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox05 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox06 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox07 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox08 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox09 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                Checkbox10 = Ice.Utility.Serializer.DeserializeBoolean(stream);
                ShortChar01 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar02 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar03 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar04 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar05 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar06 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar07 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar08 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar09 = Ice.Utility.Serializer.DeserializeString(stream);
                ShortChar10 = Ice.Utility.Serializer.DeserializeString(stream);
                SysRowID = Ice.Utility.Serializer.DeserializeGuid(stream);
                RowMod = Ice.Utility.Serializer.DeserializeString(stream);
            } finally
            {
                _trackChanges = true;  // reset trackChanges
            }
        }
        public override void Serialize(Stream stream)
        {
            Ice.Utility.Serializer.Serialize(SpecifiedProperties, stream);
            Ice.Utility.Serializer.Serialize(Password, stream);
            Ice.Utility.Serializer.Serialize(ButtonValue, stream);
            Ice.Utility.Serializer.Serialize(Character01, stream);
            Ice.Utility.Serializer.Serialize(Character02, stream);
            Ice.Utility.Serializer.Serialize(Character03, stream);
            Ice.Utility.Serializer.Serialize(Character04, stream);
            Ice.Utility.Serializer.Serialize(Character05, stream);
            Ice.Utility.Serializer.Serialize(Character06, stream);
            Ice.Utility.Serializer.Serialize(Character07, stream);
            Ice.Utility.Serializer.Serialize(Character08, stream);
            Ice.Utility.Serializer.Serialize(Character09, stream);
            Ice.Utility.Serializer.Serialize(Character10, stream);
            Ice.Utility.Serializer.Serialize(Character11, stream);
            Ice.Utility.Serializer.Serialize(Character12, stream);
            Ice.Utility.Serializer.Serialize(Character13, stream);
            Ice.Utility.Serializer.Serialize(Character14, stream);
            Ice.Utility.Serializer.Serialize(Character15, stream);
            Ice.Utility.Serializer.Serialize(Character16, stream);
            Ice.Utility.Serializer.Serialize(Character17, stream);
            Ice.Utility.Serializer.Serialize(Character18, stream);
            Ice.Utility.Serializer.Serialize(Character19, stream);
            Ice.Utility.Serializer.Serialize(Character20, stream);
            Ice.Utility.Serializer.Serialize(Number01, stream);
            Ice.Utility.Serializer.Serialize(Number02, stream);
            Ice.Utility.Serializer.Serialize(Number03, stream);
            Ice.Utility.Serializer.Serialize(Number04, stream);
            Ice.Utility.Serializer.Serialize(Number05, stream);
            Ice.Utility.Serializer.Serialize(Number06, stream);
            Ice.Utility.Serializer.Serialize(Number07, stream);
            Ice.Utility.Serializer.Serialize(Number08, stream);
            Ice.Utility.Serializer.Serialize(Number09, stream);
            Ice.Utility.Serializer.Serialize(Number10, stream);
            Ice.Utility.Serializer.Serialize(Number11, stream);
            Ice.Utility.Serializer.Serialize(Number12, stream);
            Ice.Utility.Serializer.Serialize(Number13, stream);
            Ice.Utility.Serializer.Serialize(Number14, stream);
            Ice.Utility.Serializer.Serialize(Number15, stream);
            Ice.Utility.Serializer.Serialize(Number16, stream);
            Ice.Utility.Serializer.Serialize(Number17, stream);
            Ice.Utility.Serializer.Serialize(Number18, stream);
            Ice.Utility.Serializer.Serialize(Number19, stream);
            Ice.Utility.Serializer.Serialize(Number20, stream);
            Ice.Utility.Serializer.Serialize(Date01, stream);
            Ice.Utility.Serializer.Serialize(Date02, stream);
            Ice.Utility.Serializer.Serialize(Date03, stream);
            Ice.Utility.Serializer.Serialize(Date04, stream);
            Ice.Utility.Serializer.Serialize(Date05, stream);
            Ice.Utility.Serializer.Serialize(Date06, stream);
            Ice.Utility.Serializer.Serialize(Date07, stream);
            Ice.Utility.Serializer.Serialize(Date08, stream);
            Ice.Utility.Serializer.Serialize(Date09, stream);
            Ice.Utility.Serializer.Serialize(Date10, stream);
            Ice.Utility.Serializer.Serialize(Checkbox01, stream);
            Ice.Utility.Serializer.Serialize(Checkbox02, stream);
            Ice.Utility.Serializer.Serialize(Checkbox03, stream);
            Ice.Utility.Serializer.Serialize(Checkbox04, stream);
            Ice.Utility.Serializer.Serialize(Checkbox05, stream);
            Ice.Utility.Serializer.Serialize(Checkbox06, stream);
            Ice.Utility.Serializer.Serialize(Checkbox07, stream);
            Ice.Utility.Serializer.Serialize(Checkbox08, stream);
            Ice.Utility.Serializer.Serialize(Checkbox09, stream);
            Ice.Utility.Serializer.Serialize(Checkbox10, stream);
            Ice.Utility.Serializer.Serialize(ShortChar01, stream);
            Ice.Utility.Serializer.Serialize(ShortChar02, stream);
            Ice.Utility.Serializer.Serialize(ShortChar03, stream);
            Ice.Utility.Serializer.Serialize(ShortChar04, stream);
            Ice.Utility.Serializer.Serialize(ShortChar05, stream);
            Ice.Utility.Serializer.Serialize(ShortChar06, stream);
            Ice.Utility.Serializer.Serialize(ShortChar07, stream);
            Ice.Utility.Serializer.Serialize(ShortChar08, stream);
            Ice.Utility.Serializer.Serialize(ShortChar09, stream);
            Ice.Utility.Serializer.Serialize(ShortChar10, stream);
            Ice.Utility.Serializer.Serialize(SysRowID, stream);
            Ice.Utility.Serializer.Serialize(RowMod, stream);
        }

        public override GetKeyValuesDelegate KeyValuesDelegate
        {
            get
            {
                return () => new object[]
                {
                    SysRowID
                };
            }
        }

        public override GetKeyNamesDelegate KeyNamesDelegate
        {
            get
            {
                return () => new string[] {"SysRowID"};
            }
        }

        public override GetKeysNameValuePairsDelegate KeysNameValuePairsDelegate
        {
            get
            {
                return () => new KeyValuePair<string, object>[] {
                    new KeyValuePair<string, object>("SysRowID", SysRowID) };
            }
        }

        public override string ToString()
        { return SysRowID.ToString(); }

        /// <summary>
        /// Returns an array of the field names that need to be included in Update/Create requests (WCF only).
        /// </summary>
        internal string[] GetNonSparseFieldNames()
        {
            List<string> fieldNames = new List<string>();
            IceColumnCollection columns = IceColumnCollection.GetColumns(this.GetType());
            for (int i = 0; i < columns.Count; i++)
            {
                if (IsSpecified(i))
                {
                    fieldNames.Add(columns[i].ColumnName);
                }
            }

            return fieldNames.ToArray();
        }

        /// <summary>
        /// Constants used for establishing "SpecifiedProperties" for row objects.
        /// </summary>
        public class ColumnNames
        {
            public const int Password = 0;
            public const int ButtonValue = 1;
            public const int Character01 = 2;
            public const int Character02 = 3;
            public const int Character03 = 4;
            public const int Character04 = 5;
            public const int Character05 = 6;
            public const int Character06 = 7;
            public const int Character07 = 8;
            public const int Character08 = 9;
            public const int Character09 = 10;
            public const int Character10 = 11;
            public const int Character11 = 12;
            public const int Character12 = 13;
            public const int Character13 = 14;
            public const int Character14 = 15;
            public const int Character15 = 16;
            public const int Character16 = 17;
            public const int Character17 = 18;
            public const int Character18 = 19;
            public const int Character19 = 20;
            public const int Character20 = 21;
            public const int Number01 = 22;
            public const int Number02 = 23;
            public const int Number03 = 24;
            public const int Number04 = 25;
            public const int Number05 = 26;
            public const int Number06 = 27;
            public const int Number07 = 28;
            public const int Number08 = 29;
            public const int Number09 = 30;
            public const int Number10 = 31;
            public const int Number11 = 32;
            public const int Number12 = 33;
            public const int Number13 = 34;
            public const int Number14 = 35;
            public const int Number15 = 36;
            public const int Number16 = 37;
            public const int Number17 = 38;
            public const int Number18 = 39;
            public const int Number19 = 40;
            public const int Number20 = 41;
            public const int Date01 = 42;
            public const int Date02 = 43;
            public const int Date03 = 44;
            public const int Date04 = 45;
            public const int Date05 = 46;
            public const int Date06 = 47;
            public const int Date07 = 48;
            public const int Date08 = 49;
            public const int Date09 = 50;
            public const int Date10 = 51;
            public const int Checkbox01 = 52;
            public const int Checkbox02 = 53;
            public const int Checkbox03 = 54;
            public const int Checkbox04 = 55;
            public const int Checkbox05 = 56;
            public const int Checkbox06 = 57;
            public const int Checkbox07 = 58;
            public const int Checkbox08 = 59;
            public const int Checkbox09 = 60;
            public const int Checkbox10 = 61;
            public const int ShortChar01 = 62;
            public const int ShortChar02 = 63;
            public const int ShortChar03 = 64;
            public const int ShortChar04 = 65;
            public const int ShortChar05 = 66;
            public const int ShortChar06 = 67;
            public const int ShortChar07 = 68;
            public const int ShortChar08 = 69;
            public const int ShortChar09 = 70;
            public const int ShortChar10 = 71;
            public const int SysRowID = 72;
            public const int RowMod = 73;
            public const int SpecifiedProperties = 74;
        }

    } // End class BpmDataRow
}
