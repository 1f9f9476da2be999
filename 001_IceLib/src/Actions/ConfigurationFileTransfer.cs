/*
 * Copies a configuration file into a fresh in-memory stream. PreProcess must run first to create
 * ToStream, and both PostProcess and CancelProcessing dispose it, so the copied bytes live only
 * between those calls.
 */
using System.IO;
using Ice.Lib.Utilities;
using Ice.Lib.Transfer;

namespace Ice.Lib.Actions
{
    public class ConfigurationFileTransfer : FileTransferBase
    {
        public ConfigurationFileTransfer(TransferFileInformation transferInfo, System.IO.Stream fromStream)
            : base(transferInfo, fromStream, null)
        {
        }

        public override void CancelProcessing()
        {
            this.ToStream.Dispose();
        }

        public override void PreProcess()
        {
            this.ToStream = new MemoryStream();
        }

        public override void PostProcess()
        {
            this.ToStream.Dispose();
        }
    }
}
