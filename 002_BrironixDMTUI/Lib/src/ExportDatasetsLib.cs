using System;

namespace Brironix.DMT.Lib
{
    /// <summary>
    /// Gives the data layouts of the imports for the export of data layouts.
    /// </summary>
    public class ExportDatasetsLib
    {
        private readonly DMTSession dmtSession;

        public ExportDatasetsLib(DMTSession dmtSession)
        {
            this.dmtSession = dmtSession;
        }

        public DataSetExplorer GetDataSetExplorer(Type importType)
        {
            using (IImport import = Util.CreateImport(importType, this.dmtSession))
            {
                return new DataSetExplorer(import);
            }
        }
    }
}
