/*
 * Serializes one TracePacket as a single tracePacket XML element. The element holds call details
 * and timings, then the input parameters, then any return values, then row-level DataSet changes
 * for input parameters, then an embedded server trace. The shared flag writingReturnParameters is
 * true only while return values are written. It picks the element names and which DataTracer
 * switch decides how much DataSet content appears. A new instance is made per packet, so the flag
 * never carries over between packets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;

namespace Ice.Diagnostics
{
	/// <summary>
	/// Creates a XML document containing trace information.
	/// </summary>
	public class TracePacketWriter
	{
		private readonly TracePacket packet;
		private readonly XmlWriter writer;
		/// <summary>
		/// Set and cleared by WritePacket around the ReturnValues pass; read by WriteParameters,
		/// WriteParameterStartElement and the trace-switch checks.
		/// </summary>
		private bool writingReturnParameters;

		/// <summary>
		/// Initializes a new instance of the <see cref="TracePacketWriter"/> class.
		/// </summary>
		/// <param name="writer">The underlying writer that will be used to write the document.</param>
		/// <param name="packet">The packet whose contents will be traced.</param>
		private TracePacketWriter(XmlWriter writer, TracePacket packet)
		{
			this.writer = writer;
			this.packet = packet;
		}

		/// <summary>
		/// Writes the given packet to the document.
		/// </summary>
		/// <param name="writer">The writer being used to produce the document.</param>
		/// <param name="packet">The packet to write.</param>
		public static void WritePacket(XmlWriter writer, TracePacket packet)
		{
			new TracePacketWriter(writer, packet).WritePacket();
		}

		/// <summary>
		/// Returns whether any row inside the current table has changes.
		/// </summary>
		private static bool DataTableHasChanges(DataTable table)
		{
			// Any row state other than Unchanged counts, so Added, Deleted, Modified and Detached
			// rows all report changes.
			return table.Rows.Cast<DataRow>()
				.Where(row => row.RowState != DataRowState.Unchanged)
				.Any();
		}

		/// <summary>
		/// Check if there is a change on a row and column.        
		/// </summary>
		/// <param name="row">Grid row</param>
		/// <param name="column">current column</param>
		/// <returns>true if the value is modified, false other wise</returns>
		private static bool HasColumnChanged(DataRow row, DataColumn column)
		{
			// Only called for Modified rows, which always have an Original version to compare
			// against. Equals is used rather than ==, so a boxed 5 against a boxed 5 counts as
			// unchanged, and DBNull against DBNull does too.
			object val = row[column];
			if (val == null)
				return row[column, DataRowVersion.Original] != null;
			object origVal = row[column, DataRowVersion.Original];
			return !val.Equals(origVal);
		}

		/// <summary>
		/// Checks if a dataset is a ContextDataSet from BpmData.
		/// </summary>
		private static bool IsContextDataSet(DataSet dataSet)
		{
			// Matches on the simple type name only, so any type named ContextDataSet in any
			// namespace is treated the same way.
			return dataSet.GetType().Name == "ContextDataSet";
		}

		private bool ShouldTraceDataSetsChanges()
		{
			// Change tracing applies to input parameters only, at Info or Verbose.
			// WriteDataSetChanges runs after the return pass, so the flag is false there.
			return !writingReturnParameters && DataTracer.TraceDataSetsSwitch.Level >= TraceLevel.Info;
		}

		private bool ShouldTraceDataSetsCurrentValues()
		{
			// Full DataSet contents need Verbose, checked on the return switch for return values
			// and on the DataSet switch for inputs.
			return (writingReturnParameters &&
						DataTracer.TraceReturnDataSwitch.Level == TraceLevel.Verbose) ||
				   (!writingReturnParameters &&
						DataTracer.TraceDataSetsSwitch.Level == TraceLevel.Verbose);
		}

		private bool ShouldWriteDataSetChangesForParameter(TracePacketElement parameter)
		{
			// Non-DataSet values never qualify. Context DataSets are judged only by their BpmData
			// table, under their own switch at Info or above.
			if (parameter.ParamValue is DataSet dataSet)
			{
				// It's a ContextDataSet from BpmData, which is output as DataTable
				if (IsContextDataSet(dataSet))
				{
					if (DataTracer.TraceCallContextDataSetSwitch.Level >= TraceLevel.Info)
					{
						DataTable dataTable = dataSet.Tables["BpmData"];
						return dataTable != null && DataTableHasChanges(dataTable);
					}
				}
				else if (ShouldTraceDataSetsChanges())
				{
					return dataSet.HasChanges();
				}
			}

			return false;
		}

		private void WriteAddedRow(DataTable table, int rowIndex)
		{
			DataRow row = table.Rows[rowIndex];
			// Columns holding null or DBNull are skipped, so an added row lists only the columns
			// that actually have values.
			foreach (DataColumn currentColumn in table.Columns.Cast<DataColumn>()
				.Where(column => row[column] != null && !row.IsNull(column)))
			{
				WriteChangedColumnValue("Added", table, rowIndex, currentColumn);
			}
		}

		private void WriteChangedColumnValue(string rowState, DataTable table, int rowIndex, DataColumn column)
		{
			object value = table.Rows[rowIndex][column];
			// ToString uses the current culture, so numbers and dates appear in that culture's
			// format.
			string stringValue = value == null ? string.Empty : value.ToString();

			writer.WriteStartElement("changedValue");
			writer.WriteAttributeString("tableName", table.TableName);
			writer.WriteAttributeString("rowState", rowState);
			writer.WriteAttributeString("rowNum", rowIndex.ToString(CultureInfo.InvariantCulture));
			writer.WriteAttributeString("colName", column.ColumnName);
			// CDATA keeps markup characters in values from needing escapes.
			writer.WriteCData(stringValue);
			writer.WriteEndElement();
		}

		private void WriteDataSetChanges()
		{
			// Find out whether there are any parameters containing dataset changes
			TracePacketElement[] parametersWithDataSets = packet.ParameterValues
				.Where(parameter => ShouldWriteDataSetChangesForParameter(parameter))
				.ToArray();

			// Returns before writing anything, so no empty paramDataSetChanges element appears.
			if (parametersWithDataSets.Length == 0)
				return;

			writer.WriteStartElement("paramDataSetChanges");

			foreach (TracePacketElement parameter in parametersWithDataSets)
			{
				writer.WriteStartElement("paramDataSet");
				writer.WriteAttributeString("name", parameter.ParamName);
				writer.WriteAttributeString("useDataSetNbr", "0");

				DataSet dataSet = (DataSet)parameter.ParamValue;

				// The filter above already ensured that a context DataSet has a BpmData table with
				// changes.
				if (IsContextDataSet(dataSet))
				{
					// This should be the DataTable from BpmData
					WriteTableChanges(dataSet.Tables["BpmData"]);
				}
				else
				{
					foreach (DataTable table in dataSet.Tables)
					{
						WriteTableChanges(table);
					}
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		private void WriteDataSetParameter(TracePacketElement parameter, DataSet dataSet)
		{
			// DataSet.WriteXml writes the DataSet's own XML inside the parameter element.
			WriteParameterStartElement();
			writer.WriteAttributeString("name", parameter.ParamName);
			writer.WriteAttributeString("type", parameter.ParamDataType);

			// write the DataSet with it's schema
			dataSet.WriteXml(writer);

			writer.WriteEndElement();
		}

		private void WriteDataTableParameter(TracePacketElement parameter, DataTable table)
		{
			WriteParameterStartElement();
			writer.WriteAttributeString("name", parameter.ParamName);
			writer.WriteAttributeString("type", parameter.ParamDataType);

			// write the DataTable with it's schema
			table?.WriteXml(writer);

			writer.WriteEndElement();
		}

		private void WriteDeletedRow(DataTable table, int rowIndex)
		{
			// Deleted rows are recorded by table and index only, because a Deleted row's current
			// values cannot be read.
			writer.WriteStartElement("deletedRow");
			writer.WriteAttributeString("tableName", table.TableName);
			writer.WriteAttributeString("rowState", "Deleted");
			writer.WriteAttributeString("rowNum", rowIndex.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		private void WriteModifiedRow(DataTable table, int rowIndex)
		{
			// Lists only the columns whose current value differs from the original.
			DataRow currentRow = table.Rows[rowIndex];
			foreach (DataColumn currentColumn in table.Columns.Cast<DataColumn>()
				.Where(column => HasColumnChanged(currentRow, column)))
			{
				WriteChangedColumnValue("Modified", table, rowIndex, currentColumn);
			}
		}

		private void WriteOverview()
		{
			writer.WriteStartElement("businessObject");
			writer.WriteString(packet.BlFullName);
			writer.WriteEndElement();

			writer.WriteStartElement("methodName");
			writer.WriteString(packet.MethodName);
			writer.WriteEndElement();

			writer.WriteStartElement("appServerUri");
			writer.WriteString(packet.AppServerUri);
			writer.WriteEndElement();

			writer.WriteStartElement("returnType");
			writer.WriteString(packet.ReturnType);
			writer.WriteEndElement();

			writer.WriteStartElement("localTime");
			writer.WriteString(packet.InitialCallTime);
			writer.WriteEndElement();

			writer.WriteStartElement("threadID");
			// This is the ID of the thread doing the writing.
			writer.WriteString(Thread.CurrentThread.ManagedThreadId.ToString());
			writer.WriteEndElement();

			// The correlationId element is omitted when the ID is Guid.Empty.
			if (packet.CorrelationId != Guid.Empty)
			{
				writer.WriteStartElement("correlationId");
				writer.WriteString(packet.CorrelationId.ToString());
				writer.WriteEndElement();
			}

			if (packet.DiagnosticPacket != null)
			{
				// Whatever the named parts don't account for. For example, a total of 100, bpm 20,
				// bpmDataForm 5, roundTrip 50 and channel 10 gives other = 15.
				double otherTime = packet.DiagnosticPacket.TotalTime -
								   packet.DiagnosticPacket.BpmTime -
								   packet.DiagnosticPacket.BpmDataFormTime -
								   packet.MethodExecutionTime -
								   packet.DiagnosticPacket.ChannelTime;

				writer.WriteStartElement("executionTime");
				// These attributes use culture-sensitive ToString, whereas WriteValue in the else
				// branch formats by XML Schema rules.
				writer.WriteAttributeString("total", packet.DiagnosticPacket.TotalTime.ToString());
				writer.WriteAttributeString("roundTrip", packet.MethodExecutionTime.ToString());
				writer.WriteAttributeString("channel", packet.DiagnosticPacket.ChannelTime.ToString());
				writer.WriteAttributeString("bpm", packet.DiagnosticPacket.BpmTime.ToString());
				writer.WriteAttributeString("bpmDataForm", packet.DiagnosticPacket.BpmDataFormTime.ToString());
				writer.WriteAttributeString("other", otherTime.ToString());
				writer.WriteEndElement();

				writer.WriteStartElement("retries");
				writer.WriteValue(packet.DiagnosticPacket.Retries);
				writer.WriteEndElement();
			}
			else
			{
				writer.WriteStartElement("executionTime");
				writer.WriteValue(packet.MethodExecutionTime);
				writer.WriteEndElement();
			}
		}

		private void WriteServerTrace()
		{
			// ServerTrace must parse as an XML document. Otherwise XmlReader throws and the
			// exception leaves this method with serverTrace still open.
			if (!string.IsNullOrWhiteSpace(packet.ServerTrace))
			{
				writer.WriteStartElement("serverTrace");
				using (StringReader stringReader = new StringReader(packet.ServerTrace))
				using (XmlReader xmlReader = XmlReader.Create(stringReader,
					new XmlReaderSettings { IgnoreWhitespace = true }))
				{
					// Copies every node of the parsed trace into serverTrace, with whitespace-only
					// nodes dropped by the reader settings.
					writer.WriteNode(xmlReader, true);
				}
				writer.WriteEndElement();
			}
		}

		private void WritePacket()
		{
			writer.WriteStartElement("tracePacket");

			WriteOverview();

			// Write parameters
			WriteParameters(packet.ParameterValues);
			// The returnValues element is written only when there is at least one return value.
			if (packet.ReturnValues != null && packet.ReturnValues.Count > 0)
			{
				// Must be set before WriteParameters so the elements are named
				// returnValues/returnParameter and the return-data switch is used.
				writingReturnParameters = true;
				WriteParameters(packet.ReturnValues);
				writingReturnParameters = false;
			}
			// Runs with the flag false, so only input parameters contribute changes.
			WriteDataSetChanges();

			WriteServerTrace();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the given parameter.
		/// </summary>
		/// <param name="parameter">The parameter to write.</param>
		private void WriteParameter(TracePacketElement parameter)
		{
			// Start by checking if it's null - has none of the following checks
			if (parameter.ParamValue != null)
			{
				// Context DataSets below Verbose produce no parameter element at all. Other
				// DataSets go out in full at Verbose. Otherwise DataSet.Clone is written, which
				// copies the schema but no rows, so only the structure appears.
				if (parameter.ParamValue is DataSet dataSet)
				{
					if (IsContextDataSet(dataSet))
					{
						if (DataTracer.TraceCallContextDataSetSwitch.Level == TraceLevel.Verbose)
						{
							DataTable dataTable = dataSet.Tables["BpmData"];
							if (dataTable != null)
								WriteDataTableParameter(parameter, dataTable);
						}
					}
					else if (ShouldTraceDataSetsCurrentValues())
					{
						WriteDataSetParameter(parameter, dataSet);
					}
					else
					{
						// write a clone, which won't be affected by changes
						// to the original DataSet
						WriteDataSetParameter(parameter, dataSet.Clone());
					}
				}
				else
				{
					// parameter is not a DataSet - simply write it's name and value
					string stringValue = PrepareParameterString(parameter.ParamValue);
					// Everything that isn't a DataSet, arrays included, becomes text.
					WriteParameter(parameter, stringValue);
				}

			}
			else
			{
				// Pass empty string for value of null value
				WriteParameter(parameter, string.Empty);
			}
		}

		private static string PrepareParameterString(object paramValue)
		{
			if (paramValue == null) return "";
			// Each array item is followed by a semicolon: int[] {1, 2} gives "1;2;", an empty
			// array gives "", and a null item gives ";".
			if (paramValue.GetType().IsArray)
			{
				StringBuilder stringBuilder = new StringBuilder();
				foreach (object item in (Array)paramValue)
				{
					stringBuilder.AppendFormat("{0};", item);
				}
				return stringBuilder.ToString();
			}

			return paramValue.ToString();
		}

		private void WriteParameter(TracePacketElement parameter, string value)
		{
			WriteParameterStartElement();
			writer.WriteAttributeString("name", parameter.ParamName);
			writer.WriteAttributeString("type", parameter.ParamDataType);
			// CDATA holds the value, so an empty string yields an empty CDATA section rather than
			// no content.
			writer.WriteCData(value);
			writer.WriteEndElement();
		}

		private void WriteParameterStartElement()
		{
			// The element name depends on which pass is running, so input and return parameters
			// can be told apart in the XML.
			if (writingReturnParameters)
				writer.WriteStartElement("returnParameter");
			else
				writer.WriteStartElement("parameter");
		}

		private void WriteParameters(IList<TracePacketElement> parameterValues)
		{
			// The wrapper name follows the same flag, giving parameters for inputs and
			// returnValues for results.
			if (writingReturnParameters)
				writer.WriteStartElement("returnValues");
			else
				writer.WriteStartElement("parameters");

			foreach (TracePacketElement parameter in parameterValues)
			{
				WriteParameter(parameter);
			}

			writer.WriteEndElement();
		}

		private void WriteTableChanges(DataTable table)
		{
			// The loop runs by index because the index is written out as rowNum. Unchanged and
			// Detached rows fall through the switch and produce nothing.
			for (int i = 0; i < table.Rows.Count; i++)
			{
				switch (table.Rows[i].RowState)
				{
					case DataRowState.Added:
						WriteAddedRow(table, i);
						break;
					case DataRowState.Deleted:
						WriteDeletedRow(table, i);
						break;
					case DataRowState.Modified:
						WriteModifiedRow(table, i);
						break;
				}
			}
		}
	}
}
