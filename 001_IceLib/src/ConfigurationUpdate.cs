/*
 * Pairs a configuration held in a MemoryStream with the TransferFileInformation that goes with it.
 * Both references are fixed at construction and exposed through getters; neither is checked for
 * null, and the stream is neither copied nor rewound.
 */
using System.IO;
using Ice.Lib.Transfer;

namespace Ice.Lib
{
    public class ConfigurationUpdate
    {
        private readonly MemoryStream _configuration;
        private readonly TransferFileInformation _transferInfo;

        public ConfigurationUpdate(TransferFileInformation transferInfo, MemoryStream configuration)
        {
            this._transferInfo = transferInfo;
            this._configuration = configuration;
        }

        public MemoryStream Configuration
        {
            get
            {
                return this._configuration;
            }
        }

        public TransferFileInformation TransferInfo
        {
            get
            {
                return this._transferInfo;
            }
        }
    }
}
