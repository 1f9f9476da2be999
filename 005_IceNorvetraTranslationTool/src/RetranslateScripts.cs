/*
 * Regenerates the JavaScript adapter and custom-dataset scripts under the virtual directory's
 * script folder for a set of assemblies chosen for partial rebuild. ProcessPartialRebuilds makes
 * two passes over the set: first every non-app entry, then every app entry, whose DLL is loaded so
 * its references can filter datasets. RebuildScript reads each target's reference map, collects
 * dataset types from contract DLLs (through a fixed alias table for a few apps), then writes the
 * adapter file and merges custom dataset blocks into the second script. Errors and written paths
 * accumulate in shared fields that each ProcessPartialRebuilds call resets.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Specialized;
using System.Reflection;
namespace Ice.Norvetra.TranslationTool
{

	internal class RetranslateScripts
	{

		/// <summary>
		/// Only the values are used; each is read by reflection in getAssemblyData, so the keys are
		/// ignored.
		/// </summary>
		private Hashtable partialRebuildAssemblies;
		private string assemblyFolder;
		private string vdirFolder;

		/// <summary>
		/// Accumulates failure text across every RebuildScript call of one run;
		/// ProcessPartialRebuilds clears it first.
		/// </summary>
		private string _errorMessages;

		private StringCollection _updatedFileList;

		/// <summary>
		/// Invoked directly by WriteUpdate, so it must be non-null.
		/// </summary>
		private Action<string> reportProgressDelegate;

		/// <summary>
		/// Each row is an app assembly name, then a '|' list whose first part is a dataset full
		/// name and whose later parts are "contract_alias" pairs split on '_' by
		/// _getAliasForDataSet. An app may appear in several rows, one per dataset.
		/// </summary>
		private string[,] aliasedDatasetsAssemblies =new string[,] {{"Erp.UI.ARBillOfExchangeEntry","Erp.BO.InvcHeadListDataSet|IF.IARInvoice_global|IF.IARInvSearch_MyAlias"},
			{"Erp.UI.ARBillOfExchangeEntry","Erp.BO.ARInvPaySchedDataSet|IF.IARInvoice_global"},
			{"Erp.UI.ARBillOfExchangeEntry","Erp.BO.ARInvoiceDataSet|IF.IARInvoice_global"},
			{"Erp.UI.ChartTracker","Erp.BO.GLJrnDtlDataSet|IF.IGLJrnDtl_GlJrnDtlAlias"},
			{"Erp.UI.ChartTracker","Erp.BO.GLTrackerDataSet|IF.IGLTracker_glTrackerAlias"},
			{"Erp.UI.ChartTracker","Erp.BO.GLAccountTrackerDataSet|IF.IGLTracker_GlJrnDtlAlias"},
			{"Erp.UI.ContainerShipmentTracker","Erp.BO.ReceiptDataSet|IF.IReceipt_ReceiptAlias"},
			{"Erp.UI.ContainerShipmentTracker","Erp.BO.RcvHeadListDataSet|IF.IReceipt_ReceiptAlias"},
			{"Erp.UI.GLDailyBalancesEntry","Erp.BO.COAListDataSet|IF.ICOABookSearch_MyLibAlias"},
			{"Erp.UI.InspectionProcessingEntry","Erp.BO.DMRHeadListDataSet|IF.IDMRProcessing_MyAlias"},
			{"Erp.UI.MasterpackEntry","Erp.BO.FreightInfoResponseDataSet|IF.IFreightService_frtserviceAlias"},
			{"Erp.UI.MasterpackEntry","Erp.BO.FreightInfoRequestDataSet|IF.IFreightService_frtserviceAlias"},
			{"Erp.UI.MasterpackEntry","Erp.BO.UnfreightInfoResponseDataSet|IF.IFreightService_frtserviceAlias"},
			{"Erp.UI.TransOrderReceipt","Erp.BO.TransOrderReceiptDataSet|IF.ITransOrderReceipt_global"}};

		public RetranslateScripts(Hashtable assemblies, string assemblyFolder, string vdirFolder, Action<string> reportProgressMethod)
		{
			this.assemblyFolder = assemblyFolder;
			this.vdirFolder = vdirFolder;
			this.partialRebuildAssemblies = assemblies;
			this.reportProgressDelegate = reportProgressMethod;
		}
		private void WriteUpdate(string message)
		{
			this.reportProgressDelegate(message);
		}

		// Returns true if there were no errors while running process. Not guaranteed to update the translation.
		public bool ProcessPartialRebuilds(out string errorMessages, out StringCollection updatedFileList)
		{
			// Targets become <vdir>\script\<Target>\Adapters.<Target>.js and
			// <vdir>\script\<Target>\<Target>.js.
			string outputFolder = vdirFolder + "\\script\\";
			errorMessages = "";
			bool success = true;
			_errorMessages = "";
			_updatedFileList = new StringCollection();
			//first rebuild all BO Assemblies since applications may need them
			foreach (DictionaryEntry entry in this.partialRebuildAssemblies)
			{
				RebuildAssembly assemblyToRebuild = this.getAssemblyData(entry.Value);
				//rebuild scripts
				if (!assemblyToRebuild.IsApp)
				{
					// The &= keeps going after a failure but leaves the overall result false once
					// any rebuild fails.
					success &= RebuildScript(assemblyToRebuild, outputFolder, null);
				}
			}

			//now do the applications
			foreach (DictionaryEntry entry in this.partialRebuildAssemblies)
			{
				RebuildAssembly assemblyToRebuild = this.getAssemblyData(entry.Value);
				//rebuild scripts
				if (assemblyToRebuild.IsApp)
				{
					// Aliases are global state; clearing them stops one app's aliases from leaking
					// into the next app's build.
					TypeInformation.AssemblyAliases.Clear();
					try
					{
						// Loading the app DLL lets RebuildScript skip datasets whose contract the
						// app does not reference. If the load throws, the catch below skips the
						// app without adding to the error text.
						Assembly currentAssembly = Assembly.LoadFile(System.IO.Path.Combine(assemblyFolder, assemblyToRebuild.TargetAssembly + ".dll"));
						success &= this.RebuildScript(assemblyToRebuild, outputFolder, currentAssembly);
					}
					catch (Exception)
					{
					}
				}
			}
			// With no errors the out parameter stays "", not null.
			if (this._errorMessages.Length > 0)
			{
				errorMessages = this._errorMessages;
			}
			updatedFileList = this._updatedFileList;
			return success;

		}
		private bool RebuildScript(RebuildAssembly currentAssembly, string outputFolder, Assembly currentAssemblyObj = null)
		{
			bool success = true;
			string targetFileName1 = System.IO.Path.Combine(outputFolder + currentAssembly.TargetAssembly, "Adapters." + currentAssembly.TargetAssembly + ".js");
			string targetFileName2 = System.IO.Path.Combine(outputFolder + currentAssembly.TargetAssembly, currentAssembly.TargetAssembly + ".js");
			// These progress calls sit outside the try, so a failing delegate is not caught here.
			WriteUpdate("Rebuilding: " + System.IO.Path.Combine(currentAssembly.TargetAssembly, "Adapters." + currentAssembly.TargetAssembly + ".js"));
			WriteUpdate("Rebuilding: " + System.IO.Path.Combine(currentAssembly.TargetAssembly, currentAssembly.TargetAssembly + ".js"));


			try
			{
				AssemblyReferencesDoc currentReferencesDoc = new AssemblyReferencesDoc(vdirFolder, currentAssembly.TargetAssembly, true);
				bool _alwaysRebuildAssemblyAlias = false;
				bool isSpecialBO = false;
				// The alias table is forced only when the app is listed and its reference map has
				// no DataSetRef carrying an assmAlias attribute yet.
				if (_isSpecial(currentAssembly.TargetAssembly) && currentReferencesDoc.Document.SelectSingleNode("ReferenceMap/DataSets/DataSetRef/@assmAlias") == null)
				{
					//if this app is one of our special list, we need to alias the names to make it work, so rerun it regardless
					_alwaysRebuildAssemblyAlias = true;
				}
				XmlNodeList currentAssemblyDataSetsList =
				currentReferencesDoc.Document.SelectNodes("ReferenceMap/DataSets/DataSetRef");

				string dataSetName;
				string dataSetAssembly;
				DatasetsRefDoc datasetRefDoc = null;
				DatasetsRefDoc customDatasetRefDoc = null;
				foreach (XmlNode dataSetRefNode in currentAssemblyDataSetsList)
				{
					dataSetName = ((XmlElement)dataSetRefNode).GetAttribute("name");
					dataSetAssembly = ((XmlElement)dataSetRefNode).GetAttribute("assm");
					string[] daNameParts = dataSetName.Split(new char[] { '.' });
					// Takes the second-to-last dot segment: "Erp.BO.ARInvoiceDataSet" gives "BO".
					// A name with no dot makes the index -1, throws, and is reported by the catch
					// below.
					string datasetAssembly = daNameParts[daNameParts.Length - 2];
					string[] assemblyNameParts = dataSetAssembly.Split(new char[] { '.' });
					if (assemblyNameParts[assemblyNameParts.Length - 1].Contains(datasetAssembly))
					{
						// The flag is never reset, so once one dataset matches it stays true for
						// later datasets in this loop and for the BuildDataSets choice after it.
						isSpecialBO = true;
					}
					// Non-app targets pass a null assembly, so none of their datasets are skipped.
					if (currentAssembly.IsApp && currentAssemblyObj != null) //if we're partial rebuiding we need to check skip the dataset for the special tags
					{
						if (!_isAssemblyReferenced(dataSetAssembly, currentAssemblyObj) && !isSpecialBO)
						{
							continue;
						}
					}
					// When the alias path returns true it has already added (or deliberately not
					// added) the types, so nothing more is done for this dataset.
					if (_alwaysRebuildAssemblyAlias && this._getAliasForDataSet(currentAssembly.TargetAssembly, dataSetName, dataSetAssembly, ref datasetRefDoc))
					{

					}//if we're rebuilding an assembmly and one of the static assembly alias for ERP, test to see if we're for project and that it's part of this dataset
					else
					{
						Assembly dataSetAssemblyObj = System.Reflection.Assembly.LoadFile(System.IO.Path.Combine(assemblyFolder, dataSetAssembly + ".dll"));
						if (datasetRefDoc == null)
							datasetRefDoc = new DatasetsRefDoc();
						// The type is looked up case-insensitively with throwOnError false.
						datasetRefDoc.Add(dataSetAssemblyObj.GetType(dataSetName, false, true));
						// Only contract datasets of non-app targets are copied into the custom
						// document that feeds the second script file.
						if (!currentAssembly.IsApp && currentAssembly.ContractAssemblies.Contains(dataSetAssembly))
						{
							if (customDatasetRefDoc == null)
								customDatasetRefDoc = new DatasetsRefDoc();
							// The dataset name is inserted into the XPath unescaped, so a name
							// holding a quote breaks the query.
							XmlNode importedDataset = datasetRefDoc.Document.SelectSingleNode("DatasetDoc/Dataset[@FullName='" + dataSetName + "']");
							if (importedDataset != null)
							{
								importedDataset = customDatasetRefDoc.Document.ImportNode(importedDataset, true);
								customDatasetRefDoc.Document.DocumentElement.AppendChild(importedDataset);
							}
						}
					}
				}
				//adapter
				StringBuilder adapterScript = currentReferencesDoc.BuildAdapterRefScript(datasetRefDoc, currentReferencesDoc.Document, currentAssembly.TargetAssembly, assemblyFolder);
				if (datasetRefDoc != null && datasetRefDoc.Document.DocumentElement.ChildNodes.Count > 0)
				{
					// The flag passed to BuildDataSets differs by case, and only the non-special
					// output gets the custom definitions marker line.
					if (isSpecialBO)
					{
						StringBuilder dsScript = XslTranslationsManager.BuildDataSets(datasetRefDoc.Document, false); //put them in the script file
						adapterScript.Append(dsScript);
					}
					else
					{
						StringBuilder dsScript2 = XslTranslationsManager.BuildDataSets(datasetRefDoc.Document, true);
						dsScript2.AppendLine("//---------------------Custom dataset definitions----------------");
						adapterScript.Append(dsScript2);
					}
				}
				string finalAdapterScript = adapterScript.ToString();
				// An empty script leaves the existing adapter file and its backup untouched.
				if (finalAdapterScript.Length > 0)
				{
					//clean script
					Regex r = new Regex(@"(\w*)\.prototype\s=\snew\sDataSet\(\);\r\nwindow\.(\w*)Table=");
					MatchCollection mc = r.Matches(NORVETRAFileTransfer.GetStringFromFile(targetFileName1));
					foreach (Match m in mc)
					{
						string oldDataTableType = m.Groups[1].Value;
						string oldDataTableVariable = m.Groups[2].Value;
						finalAdapterScript = currentReferencesDoc.AdjustAdapterScript(finalAdapterScript, oldDataTableType, oldDataTableVariable);
					}

					//Delete the old backup file before doing another backup.
					//This also stops slowly accumulating tons of backup files.
					if (NORVETRAFileTransfer.FileExists(targetFileName1 + ".bak"))
						NORVETRAFileTransfer.DeleteFile(targetFileName1 + ".bak");
					// The old .bak is removed first so this save starts from a fresh backup.
					NORVETRAFileTransfer.SaveFile(targetFileName1, targetFileName1 + ".bak");
					//save the script to destination
					NORVETRAFileTransfer.SaveStringToFile(finalAdapterScript, targetFileName1);
					_updatedFileList.Add(targetFileName1);
				}
				//Write custom dataset file
				if (customDatasetRefDoc != null && customDatasetRefDoc.Document.DocumentElement.ChildNodes.Count > 0)
				{
					StringBuilder dsXslt = XslTranslationsManager.BuildDataSets(customDatasetRefDoc.Document, true);
					//backup old file
					if (NORVETRAFileTransfer.FileExists(targetFileName2 + ".bak"))
					{
						NORVETRAFileTransfer.DeleteFile(targetFileName2 + ".bak");
					}
					NORVETRAFileTransfer.SaveFile(targetFileName2, targetFileName2 + ".bak");
					string origCustDataScript = NORVETRAFileTransfer.GetStringFromFile(targetFileName2);
					// Without the header the new definitions are simply appended; with it, old
					// blocks for the same datasets are cut out first.
					int customDsHeaderLoc = origCustDataScript.IndexOf(XslTranslationsManager.DSCustomHeader);
					if (customDsHeaderLoc != -1)
					{
						string customDsStart = "//Custom dataset start:";
						string customDsEnd = "//Custom dataset end:";
						int dsScriptStartLoc;
						int dsScriptEndLoc;
						//Parse out old custom dataset files
						foreach (XmlNode xNode in customDatasetRefDoc.Document.DocumentElement.SelectNodes("Dataset/@FullName"))
						{
							// Each block runs from "//Custom dataset start:<FullName>" to the end
							// of "//Custom dataset end:<FullName>". Example: start at 100, the end
							// marker of length 26 found at 400, end becomes 426 and 326 characters
							// are removed.
							dsScriptStartLoc = origCustDataScript.IndexOf(customDsStart + xNode.InnerText, customDsHeaderLoc);
							if (dsScriptStartLoc != -1)
							{
								dsScriptEndLoc = origCustDataScript.IndexOf(customDsEnd + xNode.InnerText, dsScriptStartLoc) + (customDsEnd + xNode.InnerText).Length;
								if (dsScriptEndLoc > dsScriptStartLoc)
								{
									origCustDataScript = origCustDataScript.Remove(dsScriptStartLoc, dsScriptEndLoc - dsScriptStartLoc);
								}
							}
						}
						//Remove the header tag if we got rid of all script
						if (origCustDataScript.IndexOf("//Custom dataset start:", customDsHeaderLoc) == -1)
							origCustDataScript = origCustDataScript.Remove(customDsHeaderLoc, XslTranslationsManager.DSCustomHeader.Length);
						//Append the new script
						origCustDataScript += dsXslt.ToString();
						//save
						NORVETRAFileTransfer.SaveStringToFile(origCustDataScript, targetFileName2);
					}
					else
					{
						NORVETRAFileTransfer.AppendStringToFile(dsXslt.ToString(), targetFileName2);
					}
					_updatedFileList.Add(targetFileName2);
				}
			}
			catch (Exception e)
			{
				success = false;
				// One entry per failed target is added; the run continues with the remaining
				// targets.
				this._errorMessages += Environment.NewLine + "Failed to rebuild assembly: " + currentAssembly.TargetAssembly + Environment.NewLine + "Error: " + e.Message;
				if (e.StackTrace != null)
					this._errorMessages += Environment.NewLine + "Stack trace: " + e.StackTrace;
			}
			return success;
		}
		private bool _isAssemblyReferenced(string contractAssembly, Assembly appAssembly)
		{

			// Compares simple names of the app's direct references only, ignoring case.
			AssemblyName[] AppReferences = appAssembly.GetReferencedAssemblies();
			foreach (AssemblyName referencedName in AppReferences)
			{
				if (referencedName.Name.Equals(contractAssembly, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
		private bool _isSpecial(string appAssembly)
		{
			// Returns true if any row's app name matches, ignoring case; the loop does not stop
			// early.
			bool isSpecial = false;
			int length = this.aliasedDatasetsAssemblies.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				if (appAssembly.Equals(this.aliasedDatasetsAssemblies[i, 0], StringComparison.OrdinalIgnoreCase))
				{
					isSpecial = true;
				}
			}
			return isSpecial;
		}

		private bool _getAliasForDataSet(string appAssembly, string datasetName, String contractAssembly, ref DatasetsRefDoc datasetRefDoc)
		{
			int length = this.aliasedDatasetsAssemblies.GetLength(0);
			for (int i = 0; i < length; i++)
			{
				if (appAssembly.Equals(this.aliasedDatasetsAssemblies[i, 0], StringComparison.OrdinalIgnoreCase))
				{
					// Example row
					// "Erp.BO.InvcHeadListDataSet|IF.IARInvoice_global|IF.IARInvSearch_MyAlias"
					// splits into the dataset name and two contract_alias parts.
					string[] aliasParts = this.aliasedDatasetsAssemblies[i, 1].Split(new char[]
			{
				'|'
			});
					if (datasetName.Equals(aliasParts[0], StringComparison.OrdinalIgnoreCase))
					{
						bool found = false;
						// Once a contract matches, found makes every later part in the row load
						// too. For contract "IF.IARInvoice", j=1 registers "global" and j=2 also
						// loads IF.IARInvSearch with "MyAlias"; matching only "IF.IARInvSearch"
						// loads just that one.
						for (int j = 1; j < aliasParts.Length; j++)
						{
							string[] contractParts = aliasParts[j].Split(new char[]
				{
					'_'
				});
							string contractName = contractParts[0];
							if (found || contractAssembly.Equals(contractName, StringComparison.OrdinalIgnoreCase))
							{
								if (!TypeInformation.AssemblyAliases.ContainsKey(contractName))
								{
									TypeInformation.AssemblyAliases.Add(contractName, contractParts[1]);
								}
								Assembly assembly = Assembly.LoadFile(Path.Combine(this.assemblyFolder, contractName + ".dll"));
								if (datasetRefDoc == null)
									datasetRefDoc = new DatasetsRefDoc();
								datasetRefDoc.Add(assembly.GetType(datasetName, false, true));
								// Clearing right after each Add means every type is added with
								// only its own contract's alias registered.
								TypeInformation.AssemblyAliases.Clear();
								found = true;
							}
						}
						// Returns true at the first row whose dataset name matches, even when no
						// contract matched and nothing was added.
						return true;
					}
				}
			}
			return false;
		}



		/// <summary>
		/// Reads TargetAssembly, BOAssembly, ContractAssemblies and IsApp from any object by
		/// property name, so any type with these names works. Absent properties keep the defaults,
		/// and a ContractAssemblies value of another type becomes null.
		/// </summary>
		private RebuildAssembly getAssemblyData(object p)
		{
			string strTargetAssembly = "";
			string strBOAssembly = "";
			bool isApp = false;
			StringCollection contracts = new StringCollection();
			foreach (PropertyInfo prop in p.GetType().GetProperties())
			{
				object value = prop.GetValue(p, null);
				switch (prop.Name)
				{
					case "TargetAssembly":
						strTargetAssembly = value as string;
						break;

					case "BOAssembly":
						strBOAssembly = value as string;
						break;

					case "ContractAssemblies":
						contracts = value as StringCollection;
						break;

					case "IsApp":
						isApp = Convert.ToBoolean(value);
						break;
				}
			}
			// The fourth constructor argument is passed as null.
			return new RebuildAssembly(strTargetAssembly, isApp, strBOAssembly, null) { ContractAssemblies = contracts };

		}


	}
}
