/*
 * Turns C# syntax nodes into JavaScript text: each Visit method casts its data argument to a
 * StringBuilder, appends output to it, and returns null. Object creation takes the most branching.
 * Type information and inheritance rules pick between a BO or adapter lookup, an
 * LormevexTransaction.Create call, a configurator helper call, or a "new" expression with extra
 * generated arguments, and each choice is reported to refMgr. Shared context fields
 * (CurrentObjCreationName, CurrentObjectInitializationType, SwitchStatementDepth, the property
 * name and type) are set just before child nodes are visited and cleared after, so nested visitors
 * can read them. The try and return visitors work through context.CurrentContextInstructions:
 * scripts are queued as "first" or "last" entries before the blocks that should receive them are
 * visited.
 */
using CMicroParser;
using DDW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Ice.Norvetra.TranslationTool
{
    partial class ToJavascriptVisitor : AbstractVisitor
    {
        #region VisitObjectCreateExpression
        /// <summary>
        /// Translates a C# object creation into JS. Depending on the created type this can be an
        /// empty value, a BO or adapter lookup, an LormevexTransaction.Create call, or a plain "new"
        /// with extra generated arguments. Object initializers are wrapped in a function that is
        /// called at once.
        /// </summary>
        public override object VisitObjectCreateExpression(ObjectCreationExpression objectCreateExpression, object data)
        {
            // All output is appended to this builder. Branches that return early write straight to
            // sb, so their text never reaches the initializer handling at the end.
            StringBuilder sb = (StringBuilder)data;

            // Cleared on entry so that a name left by an enclosing creation is not seen by this
            // creation's arguments.
            context.CurrentObjCreationName = null;
            TypeInformation objInfo = objectCreateExpression.Type.TypeInfo;
            // TypeName can be null when no type information was resolved. objType then falls back
            // to the source text of the type a few lines below.
            string objType = objectCreateExpression.Type.TypeInfo.TypeName;
            // Every branch that falls through writes into this separate builder. This lets the
            // initializer wrapper at the end rewrite "this." to "me." in the whole creation text
            // before it is added to sb.
            StringBuilder sbObjCreation = new StringBuilder();

            //5. Mar. 2015
            if (objInfo.IsEnum)
            {
                //empty string
                sbObjCreation.Append("\"\"");
            }
            else if (objInfo.TypeName == "System.Object")
            {
                //empty object
                sbObjCreation.Append("{}");
            }
            else
            {
                //********************************************************
                //determine if it is a proxy invocation
                //by checking the assembly that contains the object requested
                string assemblyName = objectCreateExpression.Type.TypeInfo.AssemblyName;
                // The type as written in the source. It is used for the BO id, the adapter name,
                // alias lookups and the DataTable rename, while objType holds the resolved full
                // name.
                string tmpObjType = base.toSource(objectCreateExpression.Type);
                if (objType == null)
                {
                    objType = tmpObjType;
                }

                // Every later branch compares this base type by exact string, so it is looked up
                // once here.
                string baseType = rules.Inheritance.GetBaseType(objType);

                //5. Mar. 2015
                if (context.CurrentClassFullName.StartsWith("Erp.UI.Cfg.") && context.CurrentClassFullName.IndexOf(".Controllers.") > -1
                    && context.CurrentMethodName == "Initialize" && rules.Inheritance.IsTypeOf(objType, "Erp.Lib.Configurator.Runtime.PcPageDockPanel", false))
                {
                    // Only for PcPageDockPanel types created inside Initialize of an Erp.UI.Cfg
                    // controllers class. The short type name after the last dot is passed as a
                    // string, for example "Erp.Lib.X.MyPanel" gives
                    // NORVETRAConfigurator.InitPcPageDockPanel("MyPanel", followed by the visited
                    // arguments.
                    sb.Append("NORVETRAConfigurator.InitPcPageDockPanel(\"" + objType.Substring(objType.LastIndexOf('.') + 1) + "\",");
                    // The arguments go straight into sb and the method returns, so no initializer
                    // or refMgr call is made on this path.
                    this.VisitArgumentList(objectCreateExpression.ArgumentList, sb);
                    sb.Append(")");
                    return null;
                }

                // A BO lookup replaces the "new" when the assembly is known and the base type is
                // not DataSet, and either the base type starts with a listed proxy prefix, or the
                // code is custom code and the assembly is a listed contracts BO assembly.
                if (assemblyName != null && baseType != "System.Data.DataSet" &&
                    ((baseType.IndexOf("Ice.Proxy") == 0 || baseType.IndexOf("Erp.Proxy") == 0 || baseType.IndexOf("Csf*.Proxy") == 0) || (this.context.IsCustomCode && (assemblyName.StartsWith("Ice.Contracts.BO.") || assemblyName.StartsWith("Erp.Contracts.BO.") || assemblyName.StartsWith("Csf*.Contracts.BO.")))))
                {
                    // Builds the BO id from the written type. For example,
                    // "Erp.Contracts.BO.Customer" loses ".Contracts" to become "Erp.BO.Customer",
                    // and then every dot becomes an underscore, giving "Erp_BO_Customer".
                    string id = tmpObjType.Replace(".Contracts", "").Replace(".", "_");
                    if (this.context.IsCustomCode)
                    {
                        // Custom code asks its own csm object for the BO and passes true as the
                        // last argument. Other code goes through Global.GetBO with false.
                        sb.Append("this.csm.GetBO(this,'" + id + "',true)");
                    }
                    else
                    {
                        sb.Append("Global.GetBO(this,'" + id + "',false)");
                    }

                    // Reported to refMgr like every other successful creation, then the method
                    // returns without touching sbObjCreation or any initializer.
                    this.refMgr.VisitObjectCreation(assemblyName, objType);

                    return null; //done (stop visiting down this branch)
                }
                //********************************************************

                //*******************************************************
                //10 April 2015
                //transform calls to adapters from Custom code into Global calls
                bool isAdapterCreation = false;
                // Adapter creation is only rewritten in custom code, and only when the assembly
                // name is known.
                if (assemblyName != null && this.context.IsCustomCode)
                {
                    if (assemblyName.StartsWith("Ice.Adapters.") || assemblyName.StartsWith("Erp.Adapters.") || assemblyName.StartsWith("Csf*.Adapters."))
                    {
                        // The application passed to GetAdapter is "Erp" for Erp assemblies,
                        // "Csfin" when the assembly name starts with that text, and "Ice"
                        // otherwise.
                        string app = assemblyName.StartsWith("Erp") ? "Erp" : (assemblyName.StartsWith("Csfin") ? "Csfin" : "Ice");
                        // Strips the listed adapter namespace prefixes from the written type name,
                        // so "Erp.Adapters.CustomerAdapter" becomes "CustomerAdapter".
                        string assmbly = tmpObjType.Replace("Ice.Adapters.", "").Replace("Erp.Adapters.", "").Replace("Csf*.Adapters.", "");
                        // Written into sbObjCreation, so an object initializer still gets wrapped.
                        // isAdapterCreation then blocks both the transaction branch and the plain
                        // "new" branch below.
                        sbObjCreation.Append("Global.GetAdapter('" + assmbly + "', this.oTrans,'" + app + "')");
                        this.refMgr.VisitObjectCreation(assemblyName, objType);

                        //done
                        isAdapterCreation = true;
                    }
                }
                //*******************************************************

                if (!isAdapterCreation && rules.Inheritance.IsTypeOf(objType, "Ice.Lib.Framework.LormevexTransaction", false))
                {
                    //LormevexTransaction.Create - returns a promise
                    //to keep the correct order of instruction we must create it here - and then use it
                    if (this.context.CurrentMethodName == null || (this.context.CurrentMethodName != "ctor" && this.context.CurrentMethodName.StartsWith("ctor_") == false)) //we are just in a ctor or ctor_xx
                    {
                        // The marker is written when the current method name is null, or is
                        // neither "ctor" nor starts with "ctor_". Inside constructors, Create is
                        // emitted without it.
                        sbObjCreation.Append("/*await*/ ");
                    }
                    sbObjCreation.Append("LormevexTransaction.Create(");
                    // The visited type becomes the first argument of Create. Any constructor
                    // arguments follow after a comma.
                    objectCreateExpression.Type.AcceptVisitor(this, sbObjCreation);

                    //*****************************************************************************
                    //*** 30 Dec 2014 - any arguments will be treated with a special mode!
                    if (objectCreateExpression.ArgumentList.Count > 0)
                    {
                        sbObjCreation.Append(",");
                        // Set only while the arguments are visited, so argument visitors can see
                        // which type is being created. It is reset to null right after.
                        this.context.CurrentObjCreationName = objType;
                        this.VisitArgumentList(objectCreateExpression.ArgumentList, sbObjCreation);
                        this.context.CurrentObjCreationName = null;
                    }
                    //*****************************************************************************

                    sbObjCreation.Append(")");
                    // Transaction creations are reported with the same assembly and type as the
                    // other branches.
                    this.refMgr.VisitObjectCreation(assemblyName, objType);
                }
                else if (!isAdapterCreation)
                {
                    // The general path. Whatever name is chosen below is written after "new ",
                    // followed by a parenthesised argument list.
                    sbObjCreation.Append("new ");
                    
                    //3 Mar. 2015
                    if (objectCreateExpression.TypeInfo.TypeName != null && this.context.CurrentBuildMode == BuildMode.DevDebug)
                    {
                        // Runs only in DevDebug builds and only when a type name is known. The
                        // object is passed to rules.VerifyObject together with the current
                        // assembly, class, method, file and the token's line and column.
                        this.rules.VerifyObject(objectCreateExpression.TypeInfo.AssemblyName, objectCreateExpression.TypeInfo.TypeName, this.context.AssemblyName,
                            this.context.CurrentClassFullName, this.context.CurrentMethodName, this.context.CurrentFilePath, objectCreateExpression.RelatedToken.Line, objectCreateExpression.RelatedToken.Col);
                    }

                    //in some cases there are unsupported objects like System.Convert
                    string unSupported = rules.TranslateUnsupportedObject(objType);
                    // When the rules return replacement text for the type, that text is written in
                    // place of a type name, but the argument list below is still appended.
                    if (unSupported != null)
                    {
                        sbObjCreation.Append(unSupported);
                        //and java script method instead!!!
                    }
                    else
                    {
                        //try translate first!!!
                        string translatedType = rules.TranslateType(objType, false);
                        // A translation of "String" is written as "_String" in the output.
                        if (translatedType == "String")
                        {
                            // Only this exact result is renamed. Any other translated name is
                            // written unchanged further down.
                            translatedType = "_String";
                        }

                        // With no direct translation, the name is built from member, alias,
                        // DataTable and DataSet rules in that order.
                        if (translatedType == null)
                        {
                            //********************************************
                            //2 April 2015
                            //check if it is a member, so it should be prefixed with 'this.'
                            bool isDataTable = false;
                            // Class members that are not properties, and whose short name is not
                            // in MemberStructs, are candidates for a "this." prefix.
                            if (objInfo.IsClassMember && !objInfo.IsProperty && 
                                this.context.MemberStructs.Contains(objType.Substring(objType.LastIndexOf(".") + 1)) == false)
                            {
                                // A DataTable type under Erp.BO.Cfg only sets isDataTable here.
                                // That flag later makes the real type name be written instead of
                                // the generated Table name.
                                if ((objType.StartsWith("Erp.BO.Cfg.") && this.rules.Inheritance.IsTypeOf(objType, "System.Data.DataTable", false)))
                                {
                                    //Erp.BO.Cfg.IPRptMacroTbl here we still want to prefix it with this, because it is a member object
                                    isDataTable = true;
                                }
                                else if (baseType != "Ice.Lib.Framework.LormevexBaseAdapter" && baseType != "Ice.Lib.Framework.LormevexReportAdapter" && baseType != "Ice.Lib.Framework.LormevexReportAdapter`3")
                                {
                                    //LormevexBaseAdapter is presented by the 'Base' propety in code translated
                                    sbObjCreation.Append("this.");
                                }
                            }

                            // An alias keyed by the written type wins over all the DataTable,
                            // DataSet and namespace handling below.
                            if (replaceAliasList.Contains(tmpObjType))
                            {
                                sbObjCreation.Append(replaceAliasList[tmpObjType]);
                            }
                            else
                            {
                                bool isDone = false;
                                // Only true subclasses of DataTable take this path. A plain "new
                                // System.Data.DataTable" goes on to the namespace translation.
                                if (baseType == "System.Data.DataTable" && objType != "System.Data.DataTable")
                                {
                                    if (isDataTable || this.context.CurrentClassGenName.StartsWith("V_"))
                                    {
                                        // The resolved type name is written either when the member
                                        // flag above is set or when the generated class name
                                        // starts with "V_".
                                        sbObjCreation.Append(objInfo.TypeName); //the real name!!!
                                        isDone = true;
                                    }
                                    else
                                    {
                                        //the generated name (it it is Order_DataTable we need Order_Table
                                        string dataSetRef = tmpObjType;
                                        // The generated table name replaces "DataTable" with
                                        // "Table", so "Order_DataTable" becomes "Order_Table". A
                                        // name not ending in DataTable leaves isDone false and
                                        // falls back to the namespace translation.
                                        if (dataSetRef.EndsWith("DataTable"))
                                        {
                                            dataSetRef = dataSetRef.Replace("DataTable", "Table");
                                            sbObjCreation.Append(dataSetRef);
                                            isDone = true;
                                        }
                                    }

                                    // Outside form classes, the DataTable type is marked as
                                    // instantiated in the typed datasets document. This happens
                                    // whichever name was written.
                                    if (!this.rules.IsForm(this.context.CurrentClassFullName))
                                    {
                                        this.typeItVisitor.DatasetsDoc.SetDataTableInstantiated(objType); //2 April 2015
                                    }
                                }
                                else if (baseType == "System.Data.DataSet" && objType != "System.Data.DataSet")
                                {
                                    //add the alias assembly if needed!!!
                                    string refObj = objType;
                                    string refAsm = objInfo.AssemblyName;
                                    // When the type's assembly has an alias, the alias is put in
                                    // front and the dots become underscores. With alias "X",
                                    // "My.Ds" becomes "X_My_Ds". Without an alias, the full type
                                    // name is written unchanged.
                                    if (TypeInformation.AssemblyAliases.Contains(refAsm))
                                    {
                                        refObj = refObj = TypeInformation.AssemblyAliases[refAsm].ToString() + "_" + refObj.Replace(".", "_");
                                    }
                                    sbObjCreation.Append(refObj);
                                    isDone = true;
                                }

                                // The fallback: use the rules' namespace translation if one
                                // exists, otherwise let the type node write itself.
                                if (!isDone)
                                {
                                    translatedType = rules.TranslateTypeNamespace(objType);
                                    if (translatedType != null)
                                    {
                                        sbObjCreation.Append(translatedType);
                                    }
                                    else
                                    {
                                        objectCreateExpression.Type.AcceptVisitor(this, sbObjCreation);
                                    }
                                }
                            }
                            //********************************************
                        }
                        else
                        {
                            sbObjCreation.Append(translatedType);
                        }

                        //cosntructor overload
                        string productOverload = null;
                        // Applies to delegate types other than EventHandler that are created with
                        // at least one argument. The first argument is visited on its own to
                        // derive an extra trailing argument.
                        if (objType != "System.EventHandler" && rules.Inheritance.IsTypeOf(objType, "System.Delegate", false) && objectCreateExpression.ArgumentList.Count > 0)
                        {
                            StringBuilder sbArg = new StringBuilder();
                            objectCreateExpression.ArgumentList[0].AcceptVisitor(this, sbArg);
                            string asrt = sbArg.ToString();
                            // When the argument text has a dot and is not itself a "new Delegate",
                            // the part before the last dot becomes the extra argument. For
                            // example, "this.OnClick" gives ",this".
                            if (asrt.Contains("new Delegate") == false && asrt.Contains("."))
                            {
                                productOverload = "," + asrt.Substring(0, asrt.LastIndexOf('.'));
                            }
                        }

                        if (productOverload == null)
                        {
                            // Without a delegate target, the rules may supply extra arguments for
                            // the type. A null result adds nothing.
                            productOverload = rules.TranslateAddArgs(objectCreateExpression.Type.TypeInfo.TypeName, null);
                        }
                        sbObjCreation.Append("(");
                        // As in the transaction branch, the created type is visible in context
                        // only while its arguments are visited.
                        this.context.CurrentObjCreationName = objType;
                        this.VisitArgumentList(objectCreateExpression.ArgumentList, sbObjCreation);
                        this.context.CurrentObjCreationName = null;
                        // Extra arguments always come after the visited ones, and they already
                        // begin with their own comma.
                        if (productOverload != null)
                        {
                            sbObjCreation.Append(productOverload);
                        }
                        //******************************************************
                        //tool -add args for those classes for which overload has been inserted
                        //for exmaple PrintDialog doesn't comply with the NORVETRAOnJqXXX standards so the constructor has been overloaded!1

                        //added 30 Dec 2014: 
                        //InputControlValueBound<decimal, string>(Tgt, new LormevexToCtlConverter(DecConvert), new LormevexCtlToBOConverter(ConvDecimal))
                        //=> InputControlValueBound<decimal, string>($si("Tgt", this),new LormevexToCtlConverter(this,DecConvert), new LormevexCtlToBOConverter(this,ConvDecimal),"decimal","string")
                        if (objType.Contains("Erp.Shared.Lib.Configurator.InputControlValueBound"))
                        {
                            // The two generic argument names are appended as quoted strings,
                            // matching the example in the comment above.
                            string genType1 = objectCreateExpression.TypeInfo.GenericType1.TypeName;
                            string genType2 = objectCreateExpression.TypeInfo.GenericType2.TypeName;
                            sbObjCreation.Append(",\"" + genType1 + "\",\"" + genType2 + "\"");
                        }

                        // For overloaded types that the rules do not ignore, the default arguments
                        // and an LormevexOverloadedArgs object are appended after the real
                        // arguments.
                        if (objInfo.IsOverloaded && objInfo.OverloadArgs != null && this.rules.ShouldIgnoreOverload(objInfo.TypeName) == false)
                        {
                            // The separating comma is written only when explicit arguments were
                            // written before it. Otherwise the extra arguments open the list.
                            if (objectCreateExpression.ArgumentList.Count > 0)
                            {
                                sbObjCreation.Append(",");
                            }

                            //3 Oct. 2014: 'invisible' args used in the overload!
                            if (objInfo.ExtraDefaultArgs != null)
                            {
                                // Each default argument is formatted by its runtime type. Strings
                                // are wrapped in double quotes, bools are lowercased ("True"
                                // becomes "true"), null becomes "null", and anything else is
                                // written with ToString.
                                foreach (object arg in objInfo.ExtraDefaultArgs) //decimal round args...
                                {
                                    if (arg is string)
                                    {
                                        sbObjCreation.Append("\"" + arg.ToString() + "\"");
                                    }
                                    else if (arg is bool)
                                    {
                                        sbObjCreation.Append(arg.ToString().ToLower());
                                    }
                                    else if (arg == null)
                                    {
                                        sbObjCreation.Append("null");
                                    }
                                    else
                                    {
                                        sbObjCreation.Append(arg.ToString());
                                    }

                                    // Each default argument is followed by a comma because the
                                    // LormevexOverloadedArgs argument always comes after them.
                                    sbObjCreation.Append(",");
                                }

                            }

                            // OverloadArgs is placed between the double quotes exactly as stored.
                            sbObjCreation.Append("new LormevexOverloadedArgs(\"");
                            sbObjCreation.Append(objInfo.OverloadArgs);
                            sbObjCreation.Append("\")");
                        }
                        //******************************************************
                        sbObjCreation.Append(")");
                    }

                    // Counts each UltraCalendarInfo creation in the context.
                    if (objType != null && objType == "Infragistics.Win.UltraWinSchedule.UltraCalendarInfo")
                    {
                        context.NumWebScheduleInfoObjs++;
                    }

                    //if inheriting from LormevexMainForm or LormevexDialog - add a refernce so that the .js file is loaded correctly
                    if (objType != null && this.rules.IsForm(objType) && objType != this.context.CurrentClassFullName)
                    {
                        context.AddDialogReference(objType, assemblyName, null, null, true);
                    }


                    // Reported to refMgr for both the unsupported-object path and the translated
                    // path.
                    this.refMgr.VisitObjectCreation(assemblyName, objType);

                    //4 Mar 2015
                    if (rules.Inheritance.IsTypeOf(objType, "System.Delegate", false) && objectCreateExpression.ArgumentList.Count > 0)
                    {
                        //method content passing
                        string passedMethodName = objectCreateExpression.ArgumentList[0].TypeInfo.FullMethodName;
                        string passedMethodAsm = objectCreateExpression.ArgumentList[0].TypeInfo.MethodAssembly;
                        if (passedMethodName != null && passedMethodAsm != null)
                        {
                            this.refMgr.VisitInvocation(passedMethodName, passedMethodAsm, true);
                        }
                    }
                }

            }

            // Without an initializer, the creation text is copied into sb unchanged.
            if (objectCreateExpression.Initializer == null)
            {
                sb.Append(sbObjCreation);
            }
            else
            {
                // The initializer becomes an object literal whose _call function is invoked at
                // once with the caller's this as me. For example, new L{1} gives
                // ({_call:function(me){var _ret_=new L();_ret_.Add(1);return
                // _ret_;}})._call(this).
                sb.Append("({_call:function(me){var _ret_=");
                // Inside _call, this refers to the literal object, so every "this." in the
                // creation text is replaced as plain text with "me.".
                sb.Append(sbObjCreation.ToString().Replace("this.", "me."));
                sb.Append(";");
                // DataView is kept out of list handling even though it matches IList. Dictionaries
                // match either IDictionary or the bare name "Hashtable".
                bool isList = rules.Inheritance.IsTypeOf(objType, "System.Collections.IList", false) && objType != "System.Data.DataView";
                bool isDictionary = rules.Inheritance.IsTypeOf(objType, "System.Collections.IDictionary", false) || objType == "Hashtable";
                foreach (ExpressionNode exp in objectCreateExpression.Initializer.Expressions)
                {
                    //MyList<int> l = new MyList<int>{1,2,3};
                    //MyList<int> l = new MyList<int>{1,2,3, new MyNumber(4)}; //"add" or "Add"
                    if (isList)
                    {
                        // List elements are visited straight into sb, so their text does not get
                        // the "this." to "me." rewrite used for member assignments.
                        sb.Append("_ret_.Add(");
                        exp.AcceptVisitor(this, sb);
                        sb.Append(");");
                    }
                    //Dictionary<string, XmlElement> dicp = new Dictionary<string, XmlElement> { {"aa", el} };
                    else if (isDictionary && exp is ArrayInitializerExpression) //true when "Add"
                    {
                        // A dictionary entry such as {"aa", el} turns its first two expressions
                        // into _ret_.Add("aa",el);.
                        sb.Append("_ret_.Add(");
                        ((ArrayInitializerExpression)exp).Expressions[0].AcceptVisitor(this, sb);
                        sb.Append(",");
                        ((ArrayInitializerExpression)exp).Expressions[1].AcceptVisitor(this, sb);
                        sb.Append(");");
                    }
                    else if (exp is IdentifierExpression) //this is a reference to an obj (by convention: <ObjectName> = <ObjectName
                    {
                        // A bare identifier in the initializer is copied to a member of the same
                        // name, as in _ret_.x=x;.
                        string objName = base.toSource(exp);
                        sb.Append("_ret_." + objName + "=" + objName + ";");
                    }
                    else
                    {
                        StringBuilder sbExp = new StringBuilder();
                        // The created type is placed in context while the member assignment is
                        // visited, then cleared, so only this expression sees it.
                        if (objectCreateExpression.TypeInfo.TypeName != null)
                        {
                            context.CurrentObjectInitializationType = objectCreateExpression.TypeInfo.TypeName;
                        }
                        exp.AcceptVisitor(this, sbExp);
                        context.CurrentObjectInitializationType = null;

                        // The visited assignment is prefixed with "_ret_." so it sets a member of
                        // the new object, after its "this." text is rewritten to "me.".
                        sb.Append("_ret_.");
                        sb.Append(sbExp.ToString().Replace("this.", "me."));
                        sb.Append(";");
                    }
                }
                // The wrapper returns the new object, so the whole expression evaluates to it.
                sb.Append("return _ret_;}})._call(this)");
            }
            return null;
        }
        #endregion

        #region VisitParameterDeclarationExpression
        /// <summary>
        /// Writes a parameter as a JS "var" declaration, renaming names that clash with JS.
        /// </summary>
        public override object VisitParameterDeclarationExpression(ParamDeclNode parameterDeclarationExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            //var name
            sb.Append("var ");

            //*** 8 Nov. 2014
            //name
            string tmpName = parameterDeclarationExpression.Name;
            // "import" gets one leading underscore. "export", "var", "delete" and "_type" each get
            // a double underscore.
            if (tmpName == "import")
            {
                tmpName = "_import";
            }
            else if (tmpName == "export")
            {
                tmpName = "__export";
            }
            else if (tmpName == "var")
            {
                tmpName = "__var";
            }
            else if (tmpName == "delete")
            {
                tmpName = "__delete";
            }
            else if (tmpName == "_type")
            {
                tmpName = "__type";
            }
            else if (tmpName.StartsWith("@"))
            {
                // Every "@" in a verbatim name becomes "_", so "@class" becomes "_class".
                tmpName = tmpName.Replace('@', '_');
            }

            sb.Append(tmpName);
            return null;
        }
        #endregion

        #region VisitParenthesizedExpression
        /// <summary>
        /// Parentheses from the source are always kept, so the order of evaluation is preserved.
        /// </summary>
        public override object VisitParenthesizedExpression(ParenthesizedExpression parenthesizedExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            sb.Append("(");
            parenthesizedExpression.Expression.AcceptVisitor(this, sb);
            sb.Append(")");
            return null;
        }
        #endregion

        #region VisitPostDecrementExpression
        /// <summary>
        /// Plain post-decrements are written inside parentheses. Row on an LormevexDataView is
        /// changed through its accessors instead.
        /// </summary>
        public override object VisitPostDecrementExpression(PostDecrementExpression postDecrementExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            //datashelbinding.row--
            //6 Apr. 2015: 'await-ed'
            MemberAccessExpression memAccessExp = postDecrementExpression.Expression as MemberAccessExpression;
            // An Int32 Row property on an LormevexDataView is changed through its setter, and that
            // setter call is marked for awaiting, so "dv.Row--" cannot stay a plain operator.
            if (memAccessExp != null && memAccessExp.Right is IdentifierExpression && memAccessExp.Left.TypeInfo.TypeName != null && memAccessExp.Right.TypeInfo.TypeName == "System.Int32")
            {
                // Matches on prefix, so any type name that starts with LormevexDataView text takes
                // the setter form.
                if (memAccessExp.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.Framework.LormevexDataView"))
                {
                    string rightIndetifier = ((IdentifierExpression)memAccessExp.Right).Identifier;
                    if (rightIndetifier == "Row")
                    {
                        //item.set_Row(item.get_Row()-1)
                        sb.Append("/*await*/ ");
                        memAccessExp.Left.AcceptVisitor(this, sb);
                        sb.Append(".set_");
                        memAccessExp.Right.AcceptVisitor(this, sb);
                        sb.Append("(");
                        memAccessExp.Left.AcceptVisitor(this, sb);
                        sb.Append(".get_");
                        memAccessExp.Right.AcceptVisitor(this, sb);
                        sb.Append("()-1");
                        sb.Append(")");
                        return null;
                    }
                }
            }

            // Any other operand, for example "i--", is written as "(i--)".
            sb.Append("(");
            postDecrementExpression.Expression.AcceptVisitor(this, sb);
            sb.Append("--)");
            return null;
        }
        #endregion

        #region VisitPostIncrementExpression
        /// <summary>
        /// Mirrors the post-decrement visitor. Row on an LormevexDataView is changed through its
        /// accessors, and every other operand is wrapped in parentheses.
        /// </summary>
        public override object VisitPostIncrementExpression(PostIncrementExpression postIncrementExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            //index++  =>  (index++)
            //8 Nov. 2014:  associativity: it should have the bust 'next' value - so added parenthesis
            MemberAccessExpression memAccessExp = postIncrementExpression.Expression as MemberAccessExpression;
            // Same setter rewrite as for the decrement, for Row on an LormevexDataView.
            if (memAccessExp != null && memAccessExp.Right is IdentifierExpression && memAccessExp.Left.TypeInfo.TypeName != null && memAccessExp.Right.TypeInfo.TypeName == "System.Int32")
            {
                //tmp.EFA___31.Row++
                if (memAccessExp.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.Framework.LormevexDataView"))
                {
                    string rightIndetifier = ((IdentifierExpression)memAccessExp.Right).Identifier;
                    if (rightIndetifier == "Row")
                    {
                        //item.set_Row(item.get_Row()+1)
                        sb.Append("/*await*/ ");
                        memAccessExp.Left.AcceptVisitor(this, sb);
                        sb.Append(".set_");
                        memAccessExp.Right.AcceptVisitor(this, sb);
                        sb.Append("(");
                        memAccessExp.Left.AcceptVisitor(this, sb);
                        sb.Append(".get_");
                        memAccessExp.Right.AcceptVisitor(this, sb);
                        sb.Append("()+1");
                        sb.Append(")");
                        return null;
                    }
                }
            }

            //System.Int32 i;  i++
            //index++ 
            sb.Append("(");
            // Written as "(index++)" so the operator stays bound to its operand inside larger
            // expressions.
            postIncrementExpression.Expression.AcceptVisitor(this, sb);
            sb.Append("++)");
            return null;
        }
        #endregion

        #region VisitPredefinedTypeReference
        /// <summary>
        /// Writes a predefined type using its rules translation when one exists, otherwise using
        /// its identifier.
        /// </summary>
        public override object VisitPredefinedTypeReference(PredefinedTypeNode predefinedTypeNode, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            //12 Dec 2014 - We should find out if the current pre-defined type real implementation is igorable in JS:
            string tmpTranslateResult = rules.TranslateType(predefinedTypeNode.TypeInfo.TypeName, false);

            if (tmpTranslateResult == null)
            {
                predefinedTypeNode.Identifier.AcceptVisitor(this, sb);
            }
            else
            {
                sb.Append(tmpTranslateResult);
            }
            return null;
        }
        #endregion

        #region VisitPropertyDeclaration
        /// <summary>
        /// Visits the getter and then the setter once for each declared name, with the property
        /// name and type held in context during those visits.
        /// </summary>
        public override object VisitPropertyDeclaration(PropertyNode propertyDeclaration, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            IEnumerator enumerator = propertyDeclaration.Names.GetEnumerator();
            while (enumerator.MoveNext())
            {
                QualifiedIdentifierExpression Name = (QualifiedIdentifierExpression)enumerator.Current;
                string currPropName = base.toSource(Name);
                // Explicit interface names keep only the part after the last dot.
                if (currPropName.IndexOf('.') > -1) //IntroControl.IntroControl_Leave => IntroControl_Leave
                {
                    currPropName = currPropName.Substring(currPropName.LastIndexOf('.') + 1);
                }

                // Both values are cleared after each name, so accessors outside a property never
                // see stale values.
                context.CurrentPropertyName = currPropName;
                context.CurrentPropertyType = base.toSource(propertyDeclaration.Type);

                if (propertyDeclaration.Getter != null)
                {
                    propertyDeclaration.Getter.AcceptVisitor(this, sb);
                }
                if (propertyDeclaration.Setter != null)
                {
                    propertyDeclaration.Setter.AcceptVisitor(this, sb);
                }

                context.CurrentPropertyName = null;
                context.CurrentPropertyType = null;
            }
            return null;
        }
        #endregion

        #region VisitQualifiedIdentifierExpression
        /// <summary>
        /// Writes a qualified name after removing generic brackets, turning "::" separators into
        /// underscores, and stripping a leading alias segment.
        /// </summary>
        public override object VisitQualifiedIdentifierExpression(QualifiedIdentifierExpression qualifiedIdentifierExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            string tmpQualifiedIdent = qualifiedIdentifierExpression.QualifiedIdentifier;

            if (tmpQualifiedIdent.Contains("<"))
            {
                // A name containing "<" is replaced by its generic-independent form, with any "<>"
                // removed.
                tmpQualifiedIdent = qualifiedIdentifierExpression.GenericIndependentIdentifier.Replace("<>", "");
            }

            //5 March 2015
            if (tmpQualifiedIdent.Contains("::")) //Erp.BusinessRulesManager::GetDateTimes
            {
                // "Erp.BusinessRulesManager::GetDateTimes" becomes
                // "Erp_BusinessRulesManager_GetDateTimes". With no dots left, the alias step below
                // cannot apply.
                tmpQualifiedIdent = tmpQualifiedIdent.Replace("::", "_").Replace(".", "_");
            }


            //for namespace types: Erp.Shared.Base.LowerCaseComboBox => LowerCaseComboBox
            //but: CustomerGroupCombo.DisplayMember => no change
            int ind = tmpQualifiedIdent.IndexOf('.');
            // Only the segment before the first dot is tested against aliasList, and only that one
            // segment is dropped. ind > 0 also skips a name that starts with a dot.
            if (ind > 0 && this.aliasList.Contains(tmpQualifiedIdent.Substring(0, ind)))
            {
                tmpQualifiedIdent = tmpQualifiedIdent.Substring(ind + 1);
            }

            sb.Append(tmpQualifiedIdent);

            return null;
        }
        #endregion 

        #region VisitReturnStatement
        public override object VisitReturnStatement(ReturnStatement returnStatement, object data)
        {
            // Queued "first" scripts for ReturnStatement are run before the return. The return
            // value is saved first so that it is taken before those scripts run.
            StringBuilder sb = (StringBuilder)data;


            //**************************************
            //ContextInstructions
            StringBuilder sbFirstInstructions = null;
            // indent is raised while the scripts are collected, so the newLine calls on
            // sbFirstInstructions use the deeper level of the braced block written below.
            indent++;
            // Walking backwards lets matching entries be removed without skipping the rest. It
            // also puts the most recently queued script first.
            for (int i = context.CurrentContextInstructions.Count - 1; i >= 0; i--) //reverse order of instructions
            {
                ContextInstructions code = (ContextInstructions)context.CurrentContextInstructions[i];
                if (code.StatementType == "ReturnStatement" && code.InsertLocation == "first")
                {
                    if (code.InsertLocation == "first")
                    {
                        if (sbFirstInstructions == null)
                        {
                            sbFirstInstructions = new StringBuilder();
                        }
                        sbFirstInstructions.Append(code.ScriptToInsert);
                        this.newLine(sbFirstInstructions);
                    }

                    // Entries marked AutomaticRemove are used by this return only. Others stay
                    // queued for later returns.
                    if (code.AutomaticRemove)
                    {
                        context.CurrentContextInstructions.Remove(code);
                    }
                }
            }
            indent--;

            // For example, "return x;" with script S becomes "{ var _retVal=x; S return _retVal;
            // }". The braces keep this a single statement wherever the return appears.
            if (sbFirstInstructions != null)
            {
                sb.Append("{");
                indent++;
                this.newLine(sb);
                if (returnStatement.ReturnValue != null)
                {
                    sb.Append("var _retVal=");
                    returnStatement.ReturnValue.AcceptVisitor(this, sb);
                    sb.Append(";");
                    this.newLine(sb);
                }
                sb.Append(sbFirstInstructions);
                this.newLine(sb);
                sb.Append("return");
                if (returnStatement.ReturnValue != null)
                {
                    sb.Append(" _retVal");
                }
                sb.Append(";");
                indent--;
                this.newLine(sb);
                sb.Append("}");
            }
            else
            {
                //**************************************


                //return
                sb.Append("return");

                //a value is possible
                if (returnStatement.ReturnValue != null)
                {
                    sb.Append(" ");
                    returnStatement.ReturnValue.AcceptVisitor(this, sb);
                }

                sb.Append(";");
            }


            this.newLine(sb);
            return null;
        }
        #endregion

        #region VisitSwitchStatement
        /// <summary>
        /// Nested switches are written as one-pass for loops, so a break inside them still leaves
        /// only that switch.
        /// </summary>
        public override object VisitSwitchStatement(SwitchStatement switchStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            StringBuilder sbTest = new StringBuilder();
            switchStatement.Test.AcceptVisitor(this, sbTest);
            // The test text is kept in context so the case visitors can read it.
            context.CurrentSwitchTest = sbTest.ToString();

            // Only a switch at depth 0 is written as a real JS switch.
            if (context.SwitchStatementDepth == 0)
            {
                sb.Append("switch(");
                sb.Append(context.CurrentSwitchTest);
                sb.Append(")");
                this.newLine(sb);
                sb.Append("{");
                indent++;
            }
            else
            {
                //the code is placed in a 'loop' so we can break out of the switch statement!!!
                sb.Append(string.Format("for(var __brk{0}=0;__brk{0}<1;__brk{0}++)", context.SwitchIndex++.ToString()));
                this.newLine(sb);
                sb.Append("{");
                indent++;
            }

            // Depth is raised while the cases are visited, so a switch inside a case takes the
            // loop form. CurrentCaseIndex tells each case its position.
            context.SwitchStatementDepth++;

            for (int i = 0; i < switchStatement.Cases.Count; i++)
            {
                context.CurrentCaseIndex = i;
                ((BaseNode)switchStatement.Cases[i]).AcceptVisitor(this, sb);
            }
            context.SwitchStatementDepth--;

            // Both forms opened a brace and raised indent, so both are closed in the same way.
            indent--;
            this.newLine(sb);
            sb.Append("}");
            this.newLine(sb);

            return null;
        }
        #endregion

        #region VisitThrowStatement
        /// <summary>
        /// A bare "throw;" rethrows _err, the catch variable that VisitTryStatement always names in
        /// its catch.
        /// </summary>
        public override object VisitThrowStatement(ThrowNode throwStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            sb.Append("throw ");

            if (throwStatement.ThrowExpression == null)
            {
                //just throw;
                sb.Append("_err");
            }

            if (throwStatement.ThrowExpression != null)
            {
                throwStatement.ThrowExpression.AcceptVisitor(this, sb);
            }

            sb.Append(";");
            return null;
        }
        #endregion


        #region VisitTryStatement
        /// <summary>
        /// Translates try, catch and finally. When the finally code contains the await marker, that
        /// code is moved into the ends of the try and catch blocks, guarded by an _isFinally flag,
        /// instead of being written as a JS finally.
        /// </summary>
        public override object VisitTryStatement(TryStatement tryStatement, object data)
        {
            //expr.a.methodCall(); => if methodCall is async => /*a*/ is inserted before a => this means we never get to any next catch and the 'finally' statement because of the error
            //- also relevant for the 'catch'-es
            //added LastInstructions: in the catch {} instruction that rethrows the error we insert after all other instructions the LastInstructions => that means we can
            //add lines after "expr.a.methodCall()" we have just written (so after it has actually ended)

            StringBuilder sb = (StringBuilder)data;
            bool hasAsync = false;
            StringBuilder sbFinally = new StringBuilder();
            StringBuilder tmpSbBreakOutInsert = new StringBuilder();

            if (tryStatement.FinallyBlock != null) //if it is awaited - if it is not - then the standard code is already generated and we don't need more
            {
                // The finally block is visited first into its own builder, so its text can be
                // checked for the await marker before anything is written to sb.
                tryStatement.FinallyBlock.FinallyBlock.AcceptVisitor(this, sbFinally);

                //let's prepare some code
                hasAsync = sbFinally.ToString().IndexOf("/*await*/") > -1;
                if (hasAsync)
                {
                    //we would add this line if we haven't written a return statement
                    //_err is added by the compiler!!! - it is handled as a local variable, and it doesn't have to be explictly written in: catch(_err)
                    sb.Append("var _isFinally=false;");
                    this.newLine(sb);

                    //added code that will be inserted in the LAST position of the try block so that if an async call is executing it will actually
                    //be waited for before the async finally code is called
                    StringBuilder tmpSbLast = new StringBuilder();
                    // The queued tail of the try block sets _isFinally, runs the finally code, and
                    // then clears the flag. An error thrown during that code reaches the catch
                    // with the flag still set.
                    tmpSbLast.Append("_isFinally=true;");
                    this.newLine(tmpSbLast);
                    tmpSbLast.Append(sbFinally);
                    this.newLine(tmpSbLast);
                    tmpSbLast.Append("_isFinally=false;");
                    // Queued before the try block is visited, as a "last" BlockStatement entry
                    // with automatic removal.
                    this.context.AddContextInstructions("last", "BlockStatement", tmpSbLast, true);

                    //added code that will be inserted in the FIRST position of EVERY catch block so that the out break to finally section (because we need the original error message)
                    tmpSbBreakOutInsert.Append("if(_isFinally) {_isFinally=false; throw _err;}");
                    this.newLine(tmpSbBreakOutInsert);
                }
                //********************
            }

            sb.Append("try");
            this.newLine(sb);
            // The try block is visited after the "last" entry was queued, and before any catch
            // entries are queued.
            tryStatement.TryBlock.AcceptVisitor(this, sb);



            // A try with only a finally still needs a catch in JS for the generated shape; in
            // DevDebug the error is logged and rethrown, otherwise it is only rethrown.
            if (tryStatement.CatchBlocks.Count == 0 && tryStatement.FinallyBlock != null)
            {
                if (this.context.CurrentBuildMode == BuildMode.DevDebug)
                {
                    sb.Append("catch(_err)");
                    this.newLine(sb);
                    sb.Append("{");
                    indent++;
                    this.newLine(sb);
                    sb.Append("DebugHelper.WriteError(null, _err);");
                    this.newLine(sb);
                    sb.Append("throw _err;");
                    indent--;
                    this.newLine(sb);
                    sb.Append("}");
                    this.newLine(sb);
                }
                else
                {
                    sb.Append("catch(_err) {throw _err;}");
                    this.newLine(sb);
                }
            }
            else
            {
                sb.Append("catch(_err)");
                this.newLine(sb);

                // A single catch with no exception type becomes the body of catch(_err) directly.
                // Logging and async pieces are queued as context instructions for its block rather
                // than written here.
                if (tryStatement.CatchBlocks.Count == 1 && tryStatement.CatchBlocks[0].ClassType == null) //06 Dec. 2014: this was the related bug: <catch>catch (var err)<catch> in LocalDebug instead of just catch(_err)
                {
                    if (this.context.CurrentBuildMode == BuildMode.DevDebug)
                    {
                        StringBuilder sbCatch = new StringBuilder();
                        sbCatch.Append("DebugHelper.WriteError(null, _err);");
                        this.context.AddContextInstructions("first", "BlockStatement", sbCatch, true);
                    }

                    if (hasAsync)
                    {
                        this.context.AddContextInstructions("first", "BlockStatement", tmpSbBreakOutInsert, true);
                        // The finally code is queued at the end of the catch block, so it also
                        // runs after an error has been handled.
                        this.context.AddContextInstructions("last", "BlockStatement", sbFinally, true);
                    }

                    tryStatement.CatchBlocks[0].CatchBlock.AcceptVisitor(this, sb); //without the open/close bracets
                }
                else
                {
                    // Several or typed catches become one catch(_err) block containing an if /
                    // else-if chain of instanceof tests.
                    sb.Append("{");
                    indent++;
                    this.newLine(sb);

                    string tmpControlElse = "";
                    if (this.context.CurrentBuildMode == BuildMode.DevDebug)
                    {
                        sb.Append("DebugHelper.WriteError(null, _err);");
                        this.newLine(sb);
                    }

                    int icount = 0;
                    bool addFinalThrow = false;
                    foreach (CatchNode cNode in tryStatement.CatchBlocks)
                    {
                        icount++;
                        // Reset for each clause, so only the last clause decides whether the
                        // closing else-throw is written.
                        addFinalThrow = false;
                        sb.Append(tmpControlElse);
                        if (cNode.ClassType != null)
                        {
                            string errType = cNode.ClassType.TypeInfo.TypeName;
                            // Every clause gets a test except a last one typed System.Exception,
                            // which becomes the final plain else. For example, IOException then
                            // Exception gives "if(_err instanceof IOException){...} else {...}".
                            if (icount != tryStatement.CatchBlocks.Count || (icount == tryStatement.CatchBlocks.Count && errType != "System.Exception"))
                            {
                                sb.Append("if(_err instanceof ");
                                cNode.ClassType.AcceptVisitor(this, sb);
                                sb.Append(")");
                                // When the last clause has an instanceof test, an error that matches
                                // no clause has to be rethrown, as C# would do.
                                addFinalThrow = true;
                            }
                        }
                        this.newLine(sb);
                        if (cNode.CatchBlock.Statements.Count > 0)
                        {
                            // Non-empty clauses get the break-out check and the finally code
                            // queued for their block.
                            if (hasAsync)
                            {
                                this.context.AddContextInstructions("first", "BlockStatement", tmpSbBreakOutInsert, true);
                                this.context.AddContextInstructions("last", "BlockStatement", sbFinally, true);
                            }
                            // A named catch variable is declared as a "first" instruction, so
                            // "catch (Exception ex)" starts with "var ex=_err;".
                            if (cNode.Identifier != null) //var ex
                            {
                                StringBuilder tmp = new StringBuilder();
                                tmp.Append("var ");
                                cNode.Identifier.AcceptVisitor(this, tmp);
                                tmp.Append("=_err;");
                                this.context.AddContextInstructions("first", "BlockStatement", tmp, true);
                            }
                            cNode.CatchBlock.AcceptVisitor(this, sb);
                        }
                        else
                        {
                            // An empty catch body is written inline. In the async case the
                            // break-out check and finally code are placed in it directly, since no
                            // block visit would consume queued entries.
                            sb.Append("{");
                            if (hasAsync)
                            {
                                sb.Append(tmpSbBreakOutInsert);
                                this.newLine(sb);
                                sb.Append(sbFinally);
                            }
                            this.newLine(sb);
                            sb.Append("}");
                        }
                        // Every clause after the first is chained with "else ".
                        tmpControlElse = "else ";
                    }
                    // The closing else-throw is written when the last catch clause has a test, so
                    // an error matching no clause is rethrown.
                    if (icount >= 1)
                    {
                        // Written only when the last clause had an instanceof test, so an error
                        // matching no clause is rethrown, as it would be in C#.
                        if (addFinalThrow == true)
                        {
                            //1. jan. 2018: added last else {throw}
                            sb.Append("else");
                            this.newLine(sb);
                            sb.Append("{");
                            this.newLine(sb);
                            sb.Append("throw _err;");
                            this.newLine(sb);
                            sb.Append("}");
                        }
                    }

                    indent--;
                    this.newLine(sb);
                    sb.Append("}");
                    this.newLine(sb);
                }
            }

            //2 Apr 2015 => if there were async calls we would have made a different call here and set the default catch handler normally - so we don't have to call the finally block
            if (tryStatement.FinallyBlock != null && hasAsync == false)
            {
                tryStatement.FinallyBlock.AcceptVisitor(this, sb);
            }
            return null;
        }
        #endregion
    }
}
