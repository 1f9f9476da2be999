/*
 * Builds one in-memory XML document that records, for each DataSet-derived type passed to Add, its
 * tables, columns, primary keys, row values, foreign-key constraints and relations. Add filters
 * the type, applies an assembly alias to its name, skips names already present, creates an
 * instance through the parameterless constructor and walks that live instance; extractDataTable
 * writes each table's part. Table and column attributes come from getExtendedProperty, which reads
 * the object's own ExtendedProperties first and otherwise queries a per-assembly definitions
 * document held in datasetDefs; setExtendedProperty supplies a fixed default when neither has a
 * value. Afterwards callers can flag tables with SetDataTableInstantiated, read them back with
 * GetGenExternalTables, or drop a dataset with Remove.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using Mvp.Xml.Common.XPath;


namespace Ice.Norvetra.TranslationTool {
    /// <summary>
    /// Builds an XML reference document describing DataSet types, their tables, columns and relations
    /// </summary>
    public class DatasetsRefDoc
    {
        private string deploymentFolder;
        /// <summary>
        /// Key into datasetDefs used by getExtendedProperty; while it is empty the definitions
        /// lookup is skipped, and Add(Type, string) overwrites it for this and all later calls.
        /// </summary>
        private string ownerAssemblyName;
        XmlElement datasetsRoot;
        //Cache of other assemblies for assoc. datasets (exts)
        Hashtable datasetDefs = new Hashtable();
        /// <summary>
        /// Holds the single DatasetDoc root created in the constructor; every Dataset node is
        /// appended beneath it.
        /// </summary>
        XmlDocument document = new XmlDocument();

        /// <summary>
        /// Both paths follow the same DatasetDoc/Dataset/Tables/Table/Columns/Column layout and
        /// attribute names that this class writes, with $dsName, $tblName and $colName bound per
        /// lookup through a DynamicContext.
        /// </summary>
        XPathExpression epForTable = DynamicContext.Compile("DatasetDoc/Dataset[@DataSetName=$dsName]/Tables/Table[@Name=$tblName]");
        XPathExpression epForCol = DynamicContext.Compile("DatasetDoc/Dataset[@DataSetName=$dsName]/Tables/Table[@Name=$tblName]/Columns/Column[@ColumnName=$colName]");

        //----------------------------------------------------------------------
        public DatasetsRefDoc() {
            // The root must exist before any Add, since all duplicate checks and queries are
            // evaluated relative to it.
            datasetsRoot = document.CreateElement("DatasetDoc");
            document.AppendChild(datasetsRoot);
            // Starting empty, not null, turns the definitions lookup in getExtendedProperty off
            // until an assembly name is supplied.
            ownerAssemblyName = "";
        }

        //----------------------------------------------------------------------
        public string DeploymentFolder {
            set { deploymentFolder = value; }
        }

        //----------------------------------------------------------------------
        public XmlDocument Document {
            get { return (document); }
        }

        //----------------------------------------------------------------------
        public void SetDataTableInstantiated(string dataTableFullName) {
            // Searches every dataset for a Table whose TableFullName equals the argument and flags
            // only the first match; no match does nothing. Stored names use '.' for nested types,
            // so pass "NS.MyDs.OrdersDataTable", not "NS.MyDs+OrdersDataTable".
            XmlElement dtElem = (XmlElement)datasetsRoot.SelectSingleNode(String.Format(
                "Dataset/Tables/Table[@TableFullName='{0}']", dataTableFullName));
            if (dtElem != null) {
                dtElem.SetAttribute("GenExternal", "True");
            }
        }

        //----------------------------------------------------------------------
        public void Add(Type type, string assm) {
            // The name stays set after this call, so later Add(type) calls reuse it for
            // extended-property lookups.
            ownerAssemblyName = assm;
            Add(type);
        }

        //----------------------------------------------------------------------
        public void Add(Type type) {
            // A type qualifies when its direct base has the simple name "DataSet", or when its
            // base derives from System.Data.DataSet and is not one of the two excluded base full
            // names.
            bool isDataSet = false;

            //check if type derrive from DataSet
            if (type.BaseType != null && type.BaseType.Name == "DataSet") {
                isDataSet = true;
            }
            // Catches deeper chains such as MyDs : MyBase : DataSet, where the immediate base is
            // not itself named DataSet.
            if (!isDataSet && type.BaseType != null) {
                Type dsType = typeof(System.Data.DataSet);
                if ((dsType != null) && (dsType.IsAssignableFrom(type.BaseType))) {
                    //exclude DataSets that have no design data
                    if (type.BaseType.FullName == "Erp.BO.PcValueDataSet" ||
                        type.BaseType.FullName == "Erp.BO.PcFieldDataSet") {
                        isDataSet = false;
                    } else {
                        isDataSet = true;
                    }
                }
            }
            // Types that do not qualify leave the document untouched.
            if (!isDataSet)
            return;

            string dsName = type.Name;
            string dsFullName = type.FullName;
            string dsNamespace = type.Namespace;
            string aliasName = null;

            //See if assembly is in our map
            string assemblyName = type.Assembly.GetName().Name;

            // With an alias, the name is flattened: assembly alias "Ext" and type "A.B.Foo" give
            // "Ext_A_B_Foo" for both DataSetName and FullName, and clearing the namespace keeps
            // NamespaceName off the node.
            if (TypeInformation.AssemblyAliases.Contains(assemblyName)) {
                aliasName = TypeInformation.AssemblyAliases[assemblyName].ToString();
                dsFullName = dsName = aliasName + "_" + dsFullName.Replace(".", "_");
                dsNamespace = "";
            }
            
            // Duplicates are detected by the final (possibly aliased) DataSetName, so the first
            // Add of a name wins and later ones are no-ops until Remove.
            if (datasetsRoot.SelectSingleNode(String.Format("Dataset[@DataSetName='{0}']", dsName)) != null)
                return;


            DataSet instance = null;
            // Any exception thrown while finding or running the constructor discards the type
            // before a Dataset node is written.
            try {
                ConstructorInfo cInfo = type.GetConstructor(Type.EmptyTypes);
                if (ownerAssemblyName == null && type.Assembly != null) {
                    ownerAssemblyName = type.Assembly.GetName().Name;
                }
                if (cInfo != null) {
                    // A type without a parameterless constructor leaves instance null, and is
                    // skipped before any node is written.
                    instance = (DataSet)cInfo.Invoke(null);
                }
                if (instance == null) {
                    return;
                }

            } catch (Exception) {
                return;
            }

            // Child order under Dataset is Tables, ForeignKeyConstraints, Relations; constraints
            // from all tables are gathered into the one dataset-level element.
            XmlElement dsNode = document.CreateElement("Dataset");
            dsNode.SetAttribute("FullName", dsFullName);
            dsNode.SetAttribute("DataSetName", dsName);
            if (!String.IsNullOrEmpty(dsNamespace)) {
                dsNode.SetAttribute("NamespaceName", dsNamespace);
            }
            if (aliasName != null) {
                dsNode.SetAttribute("AssemblyAlias", aliasName);
            }
            datasetsRoot.AppendChild(dsNode);

            XmlElement datatablesElem = document.CreateElement("Tables");
            dsNode.AppendChild(datatablesElem);

            XmlElement FkConstraintsElem = document.CreateElement("ForeignKeyConstraints");
            dsNode.AppendChild(FkConstraintsElem);

            // The instance's table order decides the Table element order.
            foreach (DataTable dt in instance.Tables) {
                extractDataTable(dt, ref datatablesElem, ref FkConstraintsElem);
            }

            XmlElement relationsElem = (XmlElement)dsNode.AppendChild(document.CreateElement("Relations"));

            //Extract DataRelation information
            foreach (DataRelation relation in instance.Relations) {
                XmlElement relationElem = document.CreateElement("Relation");
                relationElem.SetAttribute("ParentTable", relation.ParentTable.TableName);
                relationElem.SetAttribute("ChildTable", relation.ChildTable.TableName);
                // Column lists become quoted, comma-joined, bracketed text: parent columns
                // OrderNum and Line give "['OrderNum','Line']". A dataset with no relations still
                // gets an empty Relations element.
                string parentCols = "";
                string childCols = "";
                foreach (DataColumn col in relation.ParentColumns) {
                    if (parentCols.Length > 0) parentCols += ",";
                    parentCols += "'" + col.ColumnName + "'";
                }
                foreach (DataColumn col in relation.ChildColumns) {
                    if (childCols.Length > 0) childCols += ",";
                    childCols += "'" + col.ColumnName + "'";
                }
                relationElem.SetAttribute("ParentColumns", "[" + parentCols + "]");
                relationElem.SetAttribute("ChildColumns", "[" + childCols + "]");
                relationsElem.AppendChild(relationElem);
            }
        }

        //----------------------------------------------------------------------
        public XmlNodeList GetGenExternalTables(string datasetName) {
            XmlNodeList nodeList = null;
            // Returns null when no dataset has that name, and an empty list when it exists but no
            // table carries GenExternal="True".
            XmlNode dsElem = datasetsRoot.SelectSingleNode(String.Format("Dataset[@DataSetName='{0}']",
                datasetName));
            if (dsElem != null) {
                nodeList = dsElem.SelectNodes("Tables/Table[@GenExternal='True']");
            }
            return (nodeList);
        }

        //----------------------------------------------------------------------
        public void Remove(string datasetName) {
            // Absent names are ignored; removing a node lets a later Add of the same name pass the
            // duplicate check again.
            XmlNode dsElem = datasetsRoot.SelectSingleNode(String.Format("Dataset[@DataSetName='{0}']",
                datasetName));
            if (dsElem != null) {
                datasetsRoot.RemoveChild(dsElem);
            }
        }

        //----------------------------------------------------------------------
        private void extractDataTable(DataTable tbl, ref XmlElement datatablesElem,
            ref XmlElement FkConstraintsElem) {
            string tblName = tbl.TableName;
            string xpath = "Table[@Name='" + tblName + "']";
            // A second table with the same name under this Tables element is skipped entirely: no
            // columns, rows or constraints are written for it.
            if (datatablesElem.SelectSingleNode(xpath) == null) {

                XmlElement tableElem = document.CreateElement("Table");
                datatablesElem.AppendChild(tableElem);
                tableElem.SetAttribute("Name", tblName);
                // Nested-class markers are turned into dots, e.g. "NS.MyDs+OrdersDataTable"
                // becomes "NS.MyDs.OrdersDataTable", the form SetDataTableInstantiated expects.
                tableElem.SetAttribute("TableFullName", tbl.GetType().FullName.Replace("+", "."));
                XmlElement columnsElem = document.CreateElement("Columns");
                tableElem.AppendChild(columnsElem);

                //extended properties
                setExtendedProperty("AllowAttachment",
                    getExtendedProperty("AllowAttachment", tbl), "False", ref tableElem);
                // Like AllowAttachment above, each table attribute is written even when no value
                // is found, falling back to the literal default given, so the attribute is always
                // present.
                setExtendedProperty("AttachmentTableName",
                    getExtendedProperty("AttachmentTableName", tbl), "", ref tableElem);
                setExtendedProperty("BindingColumns",
                    getExtendedProperty("BindingColumns", tbl), "", ref tableElem);
                setExtendedProperty("IsAttachmentTable",
                    getExtendedProperty("IsAttachmentTable", tbl), "False", ref tableElem);
                setExtendedProperty("ParentTableName",
                    getExtendedProperty("ParentTableName", tbl), "", ref tableElem);


                // Key columns are appended in key order: a key of Company and OrderNum yields
                // PK="'Company','OrderNum'". A table without a primary key gets no PK attribute.
                foreach (DataColumn pkCol in tbl.PrimaryKey) {
                    string primaryKeys = tableElem.GetAttribute("PK");
                    primaryKeys += primaryKeys == "" ? "'" + pkCol.ColumnName + "'" : ",'" + pkCol.ColumnName + "'";
                    if (primaryKeys != "")
                        tableElem.SetAttribute("PK", primaryKeys);
                }

                foreach (DataColumn col in tbl.Columns) {
                    XmlElement colElem = document.CreateElement("Column");
                    columnsElem.AppendChild(colElem);

                    string fmt = "";
                    // Newlines in a format are replaced with the two characters "/n" so they
                    // survive as plain text inside the attribute.
                    if (getExtendedProperty("Format", col) != null)
                        fmt = getExtendedProperty("Format", col).ToString().Replace("\n", "/n");

                    colElem.SetAttribute("ColumnName", col.ColumnName);
                    // Type.ToString gives the CLR name, e.g. "System.String".
                    colElem.SetAttribute("DataType", col.DataType.ToString());
                    colElem.SetAttribute("Caption", col.Caption);
                    setExtendedProperty("Enabled",
                        getExtendedProperty("Enabled", col), "True", ref colElem);
                    setExtendedProperty("External",
                        getExtendedProperty("External", col), "False", ref colElem);
                    // fmt is already resolved here and is "" when neither the column nor the
                    // definitions supplied a Format.
                    setExtendedProperty("Format", fmt, "", ref colElem);
                    setExtendedProperty("IsHidden",
                        getExtendedProperty("IsHidden", col), "False", ref colElem);
                    setExtendedProperty("Like",
                        getExtendedProperty("Like", col), "", ref colElem);
                    setExtendedProperty("ReadOnly",
                        getExtendedProperty("ReadOnly", col), "False", ref colElem);
                    setExtendedProperty("SystemColumn",
                        getExtendedProperty("SystemColumn", col), "False", ref colElem);
                    setExtendedProperty("ToolTip",
                        getExtendedProperty("ToolTip", col), "", ref colElem);
                }

                //Add Row Value Info
                string values = "[";
                // Rows are serialized as a bracketed list of objects, one quoted value per column:
                // two rows over columns A and B give [{A:"1", B:"x"}, {A:"2", B:"y"}]. A DBNull
                // value renders as an empty string.
                foreach (DataRow row in tbl.Rows) {
                    if (values != "[") values += ", ";
                    values += "{";
                    bool first = true;
                    foreach (DataColumn col in tbl.Columns) {
                        if (!first)
                            values += ", ";
                        else
                            first = false;
                        values += col.ColumnName + ":\"" + row[col.ColumnName]?.ToString() + "\"";
                    }
                    values += "}";
                }

                values += "]";
                // A table with no rows leaves the result as "[]", so no Value attribute is
                // written.
                if (values != "[]") {
                    tableElem.SetAttribute("Value", values);
                }

                // Only foreign-key constraints are recorded; unique constraints are passed over.
                foreach (Constraint constr in tbl.Constraints) {
                    ForeignKeyConstraint fk = constr as ForeignKeyConstraint;
                    if (fk != null) {
                        XmlElement constrElem = document.CreateElement("ForeignKeyConstraint");
                        if (!String.IsNullOrEmpty(fk.ConstraintName)) {
                            constrElem.SetAttribute("ConstraintName", fk.ConstraintName);
                        }
                        // The related table is the parent side and the constraint's own table is
                        // the child side.
                        constrElem.SetAttribute("ParentTable", fk.RelatedTable.TableName);
                        constrElem.SetAttribute("ChildTable", fk.Table.TableName);
                        string parentCols = "";
                        string childCols = "";
                        foreach (DataColumn col in fk.RelatedColumns) {
                            if (parentCols.Length > 0) parentCols += ",";
                            parentCols += "'" + col.ColumnName + "'";
                        }
                        foreach (DataColumn col in fk.Columns) {
                            if (childCols.Length > 0) childCols += ",";
                            childCols += "'" + col.ColumnName + "'";
                        }
                        constrElem.SetAttribute("ParentColumns", "[" + parentCols + "]");
                        constrElem.SetAttribute("ChildColumns", "[" + childCols + "]");

                        // Rules are stored as their enum numbers, e.g. Rule.Cascade is 1,
                        // Rule.SetNull is 2 and AcceptRejectRule.None is 0.
                        constrElem.SetAttribute("UpdateRule", ((int)fk.UpdateRule).ToString());
                        constrElem.SetAttribute("DeleteRule", ((int)fk.DeleteRule).ToString());
                        constrElem.SetAttribute("AcceptRejectRule", ((int)fk.AcceptRejectRule).ToString());

                        FkConstraintsElem.AppendChild(constrElem);
                    }
                }
            }
        }

        //----------------------------------------------------------------------
        private object getExtendedProperty(string epName, object owner) {
            //clone the expression before multi-thread usage

            DataColumn col;
            DataTable tbl;
            // The value resolves in order: the object's own ExtendedProperties entry, then the
            // matching Table or Column element in the owner assembly's definitions document, then
            // null so setExtendedProperty uses its default. Owners that are neither DataColumn nor
            // DataTable give null.
            DynamicContext ctx = new DynamicContext();
            XPathExpression compiledEp;

            if ((col = owner as DataColumn) != null) {
                if (col.ExtendedProperties[epName] != null)
                    return (col.ExtendedProperties[epName]);
                // Reaching the column through Table.DataSet needs the table to belong to a
                // DataSet, which holds when the call comes from extractDataTable over an
                // instance's tables.
                ctx.AddVariable("dsName", col.Table.DataSet.DataSetName);
                ctx.AddVariable("tblName", col.Table.TableName);
                ctx.AddVariable("colName", col.ColumnName);

                // Each call binds its own variables to a fresh copy, leaving the compiled field
                // expressions unbound.
                compiledEp = epForCol.Clone();
                compiledEp.SetContext(ctx);
            } else if ((tbl = owner as DataTable) != null) {
                if (tbl.ExtendedProperties[epName] != null)
                    return (tbl.ExtendedProperties[epName]);
                ctx.AddVariable("dsName", tbl.DataSet.DataSetName);
                ctx.AddVariable("tblName", tbl.TableName);

                compiledEp = epForTable.Clone();
                compiledEp.SetContext(ctx);
            } else {
                return (null);
            }

            //look up the owning assembly's dataset definitions
            XmlDocument dsDoc = null;
            // An empty owner name or an assembly with no cached definitions skips the query and
            // yields null.
            if (ownerAssemblyName != "" && datasetDefs.ContainsKey(ownerAssemblyName)) {
                dsDoc = datasetDefs[ownerAssemblyName] as XmlDocument;
            }

            if (dsDoc != null) {
                XPathNodeIterator iter = dsDoc.CreateNavigator().Select(compiledEp);
                iter.MoveNext();
                // XPathNavigator.GetAttribute returns an empty string when the attribute is
                // missing, so a found element without it gives "" rather than null, and "" then
                // replaces the default, e.g. Enabled="" instead of "True".
                return (iter.Current.GetAttribute(epName, ""));
            } else {
                return (null);
            }
        }

        //----------------------------------------------------------------------
        private void setExtendedProperty(string epName, object epVal, string dfltVal, ref XmlElement elem) {
            //set default value if can't find it in extended properties
            string val = dfltVal;
            // Only null triggers the default; an empty string from the sources above is written as
            // is.
            if (epVal != null) {
                val = epVal.ToString();
            }
            elem.SetAttribute(epName, val);
        }
    }
}
