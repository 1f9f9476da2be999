/*
 * Translates parsed C# syntax trees into JavaScript text by acting as a visitor whose Visit
 * methods append output to the StringBuilder passed as the data argument. Shared state changes as
 * output is written: the indent level, the line counter and the context manager's current class
 * and method. Each indent change takes effect on the next newLine call. Methods are gathered into
 * tables keyed by a parameter-type signature. writeMethods then emits either one function, or a
 * dispatcher that switches on Global.GetOLSeqForArgTypes and calls numbered overloads such as
 * Save_1 and Save_2. Control references are resolved through buildControlPath and the rules
 * manager into control-ID lookups. WriteReferencedForms emits JavaScript proxy classes for the
 * dialog forms the translated code refers to.
 */
#region Using directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DDW;
using DDW.Collections;
using System.Diagnostics;
#endregion

namespace Ice.Norvetra.TranslationTool
{
    partial class ToJavascriptVisitor : DDW.AbstractVisitor
    {
        /// <summary>
        /// Holds the current class, method, build mode and control-variable tables; several methods
        /// here overwrite CurrentMethodName as a side effect.
        /// </summary>
        ContextManager context;
        /// <summary>
        /// Queried for exclusions, control IDs, inheritance and stubs; in Debug builds its
        /// CurrentErrors queue is drained into the output by newLine.
        /// </summary>
        RulesManager  rules;
        /// <summary>
        /// Receives VisitMethod and VisitInvocation calls from writeMethods for each overload
        /// dispatcher and each numbered overload.
        /// </summary>
        ReferencesManager refMgr;
        ArrayList     aliasList;
        Hashtable     replaceAliasList = new Hashtable();
        ArrayList     VarRankList = new ArrayList();

        TypeItVisitor typeItVisitor;
        List<string>  allDialogRefsList;

        /// <summary>
        /// Maps unary operator tokens to their JavaScript operator text; filled once in the
        /// constructor.
        /// </summary>
        SortedList<TokenID, string> unaryStringMap = new SortedList<TokenID,string>();

        /// <summary>
        /// One indentation unit; indent copies of it follow every line break written by newLine and
        /// indentNewLine.
        /// </summary>
        string        tabChar = "    ";
        int           indent = 0;
        /// <summary>
        /// Starts at 1 and is incremented only by newLine, so text written with raw Append line
        /// breaks is not counted.
        /// </summary>
        int	          lineCnt = 1;
        bool          IsStatement = true;

        /// <summary>
        /// Stores the collaborators, resets the reference manager against them and fills the unary
        /// operator map.
        /// </summary>
        public ToJavascriptVisitor(ContextManager contextManager, RulesManager rulesManager, ReferencesManager refMgr, ArrayList aliasList, TypeItVisitor typeItVisitor, List<string> allDialogRefList)
        {
            this.context = contextManager;
            this.rules = rulesManager;
            this.refMgr = refMgr;
            // Reset receives the context and rules fields, so those two fields must be assigned
            // before this call or null would be passed.
            this.refMgr.Reset(context, rules);
            this.aliasList = aliasList;
            this.typeItVisitor = typeItVisitor;
            this.allDialogRefsList = allDialogRefList;

            // SortedList.Add throws on a duplicate key, so each token may be added only once.
            unaryStringMap.Add(TokenID.LnegOp, "~");
            unaryStringMap.Add(TokenID.MinusOp, "-");
            unaryStringMap.Add(TokenID.NotOp, "!");
            unaryStringMap.Add(TokenID.PlusOp, "+");
            unaryStringMap.Add(TokenID.PostIncrOp, "++");
            // PostIncrOp and PreIncrOp are the parser's "++" and "--" tokens (PlusPlus and
            // MinusMinus), so the Pre token yields "--".
            unaryStringMap.Add(TokenID.PreIncrOp, "--");
        }

        /// <summary>
        /// Appends exactly one indentation unit, whatever the current indent level is.
        /// </summary>
        void addTab(StringBuilder sb)
        {
            sb.Append(tabChar);
        }

        /// <summary>
        /// Re-indents a multi-line string by replacing each Environment.NewLine with a line break
        /// followed by indent tab units. With indent 2, "a" NewLine "b" becomes "a" NewLine plus
        /// eight spaces plus "b". Text before the first line break gets no indentation, and lineCnt
        /// is not changed.
        /// </summary>
        protected string indentNewLine(string str)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(System.Environment.NewLine);
            for (int i=0;i<indent;i++) 
            {
                sb.Append(tabChar);
            }
            return str.Replace(System.Environment.NewLine, sb.ToString());
        }

        /// <summary>
        /// Starts a new output line at the current indent and counts it. In Debug builds it writes
        /// the first pending rule error as a block comment, removes it and calls itself again, so a
        /// single call drains the whole error queue, one comment per line.
        /// </summary>
        void newLine(StringBuilder sb)
        {
            sb.Append(System.Environment.NewLine);
            for (int i=0;i<indent;i++) 
            {
                sb.Append(tabChar);
            }
            
            	lineCnt++;

                if (this.context.CurrentBuildMode == BuildMode.Debug) 
                {
                    if (this.rules.CurrentErrors.Count > 0) 
                    {
                         sb.Append("/* WinToWeb Error: " + this.rules.CurrentErrors[0].ToString() + " */");
                         // The error is removed before the recursive call; that removal is what
                         // stops the recursion once the queue is empty.
                         this.rules.CurrentErrors.RemoveAt(0);
                         this.newLine(sb);
                    }
               }
        }

        public ContextManager Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Walks a member-access chain from right to left and adds one ControlRefInfo per segment,
        /// skipping a leading "this". For this.panel.button the list becomes [button, panel].
        /// Button is looked up as "PanelType.button" because its left side is not literally "this".
        /// Panel is looked up by its bare name because its left side is "this". The recursion stops
        /// at the first node that is not a member access.
        /// </summary>
        void buildControlPath(ArrayList controlList, DDW.ExpressionNode node)
        {
            string parentClass = null;
            string varName = null;
            string varType = null;

            if (node is MemberAccessExpression)
            {
                MemberAccessExpression memberAccess = (MemberAccessExpression)node;
                parentClass = memberAccess.Left.TypeInfo.TypeName;
                // Both sides of each member access must be PrimaryExpression nodes, or the casts
                // throw InvalidCastException.
                varName = toSource((PrimaryExpression)memberAccess.Right);
                varType = memberAccess.Right.TypeInfo.TypeName;
                ControlRefInfo controlInfo = new ControlRefInfo(parentClass, varName, varType);

                // A segment hanging directly off "this" is found by its bare name; any other
                // segment is found by "ParentClass.name".
                if (toSource((PrimaryExpression)memberAccess.Left) == "this" && context.ControlVariables.Contains(varName))
                    controlInfo.ControlID = ((ControlVariable)context.ControlVariables[varName]).ControlID;
                else if (context.ControlVariables.Contains(controlInfo.ParentClass + "." + varName))
                    controlInfo.ControlID = ((ControlVariable)context.ControlVariables[controlInfo.ParentClass + "." + varName]).ControlID;

                controlList.Add(controlInfo);
                buildControlPath(controlList, memberAccess.Left);
            }
            else
            {
                varName = toSource((PrimaryExpression)node);



                if (varName != "this") // skip the "this" part
                {

                    // Only class members get a parent class; locals and parameters keep a null
                    // parent, so the lookup below uses the bare name.
                    if (node.TypeInfo.IsClassMember)
                    {
                        parentClass = context.CurrentClassFullName;
                    }

                    varType = node.TypeInfo.TypeName;
                    ControlRefInfo controlInfo = new ControlRefInfo(parentClass, varName, varType);

                    string varInfoName = varName;
                    if (controlInfo.ParentClass != null)
                        varInfoName = controlInfo.ParentClass + "." + varName;

                    if (context.ControlVariables.Contains(varInfoName))
                        controlInfo.ControlID = ((ControlVariable)context.ControlVariables[varInfoName]).ControlID;



                    controlList.Add(controlInfo);
                }
            }



        }

        /// <summary>
        /// Builds a table from parameter-type signature to constructor. It skips constructors whose
        /// first parameter type's source text ends with "Win2WebArgs". The signature joins the type
        /// names, each cut after its last dot and with "[]" replaced by "Arr", using "_". For
        /// example (System.String, System.Int32[]) gives "String_Int32Arr", and a parameterless
        /// constructor gives "". When two constructors share a signature, the first one is kept.
        /// </summary>
        Hashtable groupConstructors(IEnumerable<ConstructorNode> constructors)
        {
            Hashtable htMethods = new Hashtable();
            foreach (ConstructorNode con in constructors)
            {
                if ((con.Params.Count == 0 || !toSource((PrimaryExpression)con.Params[0].Type).EndsWith("Win2WebArgs")))
                {
                    NodeCollection<ParamDeclNode> displayParams = con.Params;
                    string displayOverloadString = "";
                    string tmpStr = "";
                    for (int i = 0; i <= displayParams.Count - 1; i++)
                    {
                        String paramTypeInfo = displayParams[i].Type.TypeInfo.TypeName;
                        if (paramTypeInfo.Contains("."))
                            paramTypeInfo = paramTypeInfo.Substring(paramTypeInfo.LastIndexOf('.') + 1);
                        displayOverloadString = displayOverloadString + tmpStr + paramTypeInfo.Replace("[]", "Arr");
                        tmpStr = "_";
                    }
                    if (!htMethods.Contains(displayOverloadString))
                        htMethods.Add(displayOverloadString, con);
                }
            }

            return htMethods;
        }

        /// <summary>
        /// Builds a two-level table: method name to an inner table, which maps the same "_"-joined
        /// signature used by groupConstructors to the MethodNode. Methods that the rules exclude
        /// for the current class are left out of both levels.
        /// </summary>
        Hashtable groupMethods(NodeCollection<MethodNode> methods)
        {
            //first check for overloaded methods - create nodelist for each method name
            Hashtable htMethods = new Hashtable();
            foreach (MethodNode member in methods)
            {
                string methodName = toSource((PrimaryExpression)member.Names[0]);
                // If this method is excluded from the generation list, then exclude 
                // it when it comes to the overloads.
                if (!rules.ShouldExcludeMethod(context.CurrentClassFullName, methodName))
                {


                    Hashtable htOverloads;

                    NodeCollection<ParamDeclNode> displayParams = member.Params;
                    string displayOverloadString = "";
                    string tmpStr = "";
                    for (int i = 0; i <= displayParams.Count - 1; i++)
                    {
                        String paramTypeInfo = displayParams[i].Type.TypeInfo.TypeName;
                        if (paramTypeInfo.Contains("."))
                            paramTypeInfo = paramTypeInfo.Substring(paramTypeInfo.LastIndexOf('.') + 1);
                        displayOverloadString = displayOverloadString + tmpStr + paramTypeInfo.Replace("[]", "Arr");
                        tmpStr = "_";
                    }

                    // The first method seen with a given name creates its inner table; later
                    // overloads are added to that same table.
                    if (htMethods.Contains(methodName))
                    {
                        htOverloads = (Hashtable)htMethods[methodName];
                    }
                    else
                    {
                        htOverloads = new Hashtable();
                        htMethods.Add(methodName, htOverloads);
                    }
                    // A second method with an identical signature is dropped, so the first one
                    // encountered wins.
                    if (!htOverloads.ContainsKey(displayOverloadString))
                        htOverloads.Add(displayOverloadString, member);
                }
            }
            return htMethods;
        }

        /// <summary>
        /// Returns the JavaScript member name for a method or constructor. A qualified name such as
        /// "IFoo.Bar" is cut to "Bar". Every node that is not a MethodNode, constructors included,
        /// is named "ctor".
        /// </summary>
        string getMethodName(MemberNode node)
        {
            string rtn = "";
            if (node is MethodNode)
            {
                rtn = toSource((PrimaryExpression)node.Names[0]);
                if (rtn.Contains("."))
                    rtn = rtn.Substring(rtn.LastIndexOf('.') + 1);
                if (rtn == "delete") // reserved word
                    rtn = "_delete";
            }
            else // constructors
            {
                rtn = "ctor";
            }
            return rtn;
        }

        /// <summary>
        /// Find the first portion of a MemberAccessExpression wiht controls - translate only that
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        DDW.ExpressionNode findExprFirstPart(DDW.ExpressionNode node)
        {
            // Descends through Left sides until it reaches something other than a member access,
            // so a.b.c yields a. Element accesses are not descended into, and a node that is not a
            // member access is returned unchanged.
            if (node is MemberAccessExpression)
            {
                MemberAccessExpression memberAccessExpression = (MemberAccessExpression)node;
                while (memberAccessExpression.Left is MemberAccessExpression)
                {
                    memberAccessExpression = (MemberAccessExpression)memberAccessExpression.Left;
                }
                return memberAccessExpression.Left;
            }
            else
            {
                return node;
            }
        }

        /// <summary>
        /// Reports whether the leftmost part of the expression is typed as a form other than the
        /// class being translated. When it is, the ref parameters are filled with the form class,
        /// its assembly and the JavaScript text for the leftmost part. That text is rendered by
        /// visiting the part into a fresh builder. On false, the ref parameters are left untouched.
        /// </summary>
        bool isDialogRef(DDW.ExpressionNode controlExpr, ref string formClassName, ref string formIdentifier, ref string formAssm)
        {
            ExpressionNode leftMost = findExprFirstPart(controlExpr);
            bool rtn = false;
            string className = leftMost.TypeInfo.TypeName;
            // So since CurrentClassFullName is now initialized from the manager and we call this before it's changed we need to bail out to ensure we don't
            // mistakenly think this is a dialog when it's not.
            if ((className != null) && rules.IsForm(className) && (className != context.CurrentClassFullName))
            {
                StringBuilder sb = new StringBuilder();
                leftMost.AcceptVisitor(this, sb);
                string identifier = sb.ToString();
                formClassName = className;
                formAssm = leftMost.TypeInfo.AssemblyName;
                // Class members that do not already render with a "this." or "(this." prefix get
                // "this." in front. The += keeps any value the caller passed in ahead of the
                // identifier, and writeControlRef passes "".
                if (leftMost.TypeInfo.IsClassMember && (!identifier.StartsWith("this.") && (!identifier.StartsWith("(this.") )))
                    formIdentifier = "this.";
                formIdentifier += identifier;
                rtn = true;
            }
            return rtn;
        }

        /// <summary>
        /// True only for a MethodNode carrying the Static modifier; constructors always return
        /// false.
        /// </summary>
        bool isStatic(MemberNode node)
        {
            bool rtn = false;
            if (node is MethodNode && (((MethodNode)node).Modifiers & MemberModifier.Static) == MemberModifier.Static)
                rtn = true;

            return rtn;
        }

        /// <summary>
        /// True only for a MethodNode carrying the Extern modifier.
        /// </summary>
        bool isExtern(MemberNode node)
        {
            bool rtn = false;
            if (node is MethodNode && (((MethodNode)node).Modifiers & MemberModifier.Extern) == MemberModifier.Extern)
                rtn = true;
            return rtn;
        }

        /// <summary>
        /// Returns the object part of a member access or element access, and null for any other
        /// node.
        /// </summary>
        DDW.ExpressionNode findParent(DDW.ExpressionNode node)
        {
            DDW.ExpressionNode rtn = null;
            if (node is MemberAccessExpression)
                rtn = ((MemberAccessExpression)node).Left;
            else if (node is ElementAccessExpression)
                rtn = ((ElementAccessExpression)node).LeftSide;
            return rtn;
        }

        /// <summary>
        /// Walks leftward through member and element accesses, checking the node itself first. It
        /// returns the first node whose type the inheritance rules say is the searched type. For
        /// grid.Rows[0], searching for the grid's type returns grid. A null search type, or no
        /// match, yields null.
        /// </summary>
        DDW.ExpressionNode searchUp(DDW.ExpressionNode node, string searchForType)
        {
            DDW.ExpressionNode rtn = null;

            if (searchForType != null && rules.Inheritance.IsTypeOf(node.TypeInfo.TypeName, searchForType, false))
                rtn = node;
            else if (node is MemberAccessExpression)
                rtn = searchUp(((MemberAccessExpression)node).Left, searchForType);
            else if (node is ElementAccessExpression)
                rtn = searchUp(((ElementAccessExpression)node).LeftSide, searchForType);
            return rtn;
        }

        /// <summary>
        /// Writes a JavaScript control reference for the expression and returns true, or returns
        /// false with nothing appended when no control ID resolves. The reference takes one of four
        /// forms. A dialog reference becomes formIdentifier.GetControl("id"). With FindControl
        /// syntax it becomes this.FindControl("id"). A known control variable or a parameter keeps
        /// its identifier. Anything else becomes Global.BindingEngine.Controls["id"].
        /// </summary>
        bool writeControlRef(DDW.ExpressionNode expr, StringBuilder sb)
        {
            bool isDialogRef = false;
            string formIdentifier = "";
            string formAssm = "";
            bool inCurrentControlsCollection = false;
            bool inAssingingCurrentVariable = false;

            // For one specific generated class, expressions ending in browserPanel are never
            // treated as control references.
            if (context.CurrentClassGenName == "LormevexPcBrowser")
            {
                if (toSource(expr).EndsWith("browserPanel"))
                {
                    return false;
                }
            }

            // Check if we're assigning a control to a variable -- that would be a clientcontrol. Not valid here!
            if (context.AssigningControlVariable)
                return false;


            string formClassName = null;
            // Only member accesses are checked as dialog references; otherwise formClassName stays
            // null when passed to GetControlID.
            if (expr is DDW.MemberAccessExpression)
            {
                isDialogRef = this.isDialogRef((DDW.MemberAccessExpression)expr, ref formClassName, ref formIdentifier, ref formAssm);
            }

            string controlID = null;
            DDW.StringPrimitive stringPrimitive = expr as DDW.StringPrimitive;
            DDW.IdentifierExpression idExpr = expr as DDW.IdentifierExpression;

            // See if this IdentifierExpression is a parameter - if so, don't do the replacement
            if (context.CurrentClassMethods != null)
            {
                // Parameter names are taken from the first variant the enumerator yields for the
                // current method name; the loop below breaks after one entry.
                Hashtable htMethodVariants = context.CurrentClassMethods[context.CurrentMethodName] as Hashtable;
                if (htMethodVariants != null &&
                    idExpr != null)
                {
                    IDictionaryEnumerator variantEnum = htMethodVariants.GetEnumerator();
                    MethodNode variant = null;
                    ArrayList methodIdExprList = new ArrayList();

                    while (variantEnum.MoveNext())
                    {
                        variant = variantEnum.Value as MethodNode;
                        break;
                    }

                    if (variant != null)
                    {
                        foreach (ParamDeclNode par in variant.Params)
                        {
                            methodIdExprList.Add(par.Name);
                        }
                    }
                    // True when the identifier matches one of those parameter names; such an
                    // identifier is then written as-is rather than turned into a lookup.
                    inAssingingCurrentVariable = methodIdExprList.Contains(idExpr.Identifier);
                }
            }

            if (idExpr != null)
                inCurrentControlsCollection = context.ControlVariables.Contains(idExpr.Identifier);

            // A string literal is used directly as the control ID, with no path resolution.
            if (stringPrimitive != null)
            {
                controlID = stringPrimitive.Value;
            }
            else
            {
                ArrayList controlList = new ArrayList();
                buildControlPath(controlList, expr);

                // For any other expression the segment list from buildControlPath is resolved to
                // an ID by the rules, scoped to the dialog form class when one was found.
                controlID = rules.GetControlID(controlList, formClassName);
            }
            string controlIDString = null;
            // A null or empty ID means this is not a control reference; the method returns false
            // and the caller's builder is unchanged.
            if (controlID != null && controlID != "")
            {
                controlIDString = "\"" + controlID + "\"";
                if (isDialogRef)
                {
                    sb.Append(formIdentifier);
                    sb.Append(".GetControl(");
                    sb.Append(controlIDString);
                    sb.Append(")");
                    // Records the control ID in the context under the form class and its assembly.
                    context.AddDialogReference(formClassName, formAssm, "control", controlID, false);
                }
                else if (context.UseFindControlSyntax)
                {
                    // just use this.FindControl here instead of Global.BindingEngine.Controls
                    if (sb.ToString().EndsWith("."))
                        sb.Append("FindControl(");
                    else
                        sb.Append("this.FindControl(");
                    sb.Append(controlIDString);
                    sb.Append(")");
                }
                else if (inCurrentControlsCollection || inAssingingCurrentVariable)
                {
                    // idExpr is non-null here, because both flags can only become true when the
                    // expression is an IdentifierExpression.
                    sb.Append(idExpr.Identifier);
                }
                else
                {
                    // We're outside the normal form controls so we need to back up and change up the left side 
                    // of the expression so the code is consistent.
                    if (sb.ToString().EndsWith("this."))
                        sb.Remove(sb.Length - 5, 5);

                    sb.Append("Global.BindingEngine.Controls[");
                    sb.Append(controlIDString);
                    sb.Append("]");
                }
                // Stores the resolved ID on the expression's type info so it stays with that node.
                expr.TypeInfo.ControlID = controlID;
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Writes the message as an inline block comment, without starting a new line.
        /// </summary>
        void writeError(string errString, StringBuilder sb)
        {
            sb.Append("/* WINTOWEB ERROR: ");
            sb.Append(errString);
            sb.Append(" */");
        }

        /// <summary>
        /// Emits a statement that creates _debug through DebugHelper.Enter with the class name and
        /// context.CurrentMethodName, so the method name must be set in context before this call.
        /// </summary>
        void writeDebugEnter(StringBuilder sb)
        {
            sb.Append("var _debug = DebugHelper.Enter(\"") ;
            sb.Append(context.CurrentClassGenName) ;
            sb.Append("\",\"") ;
            sb.Append(context.CurrentMethodName) ;
            sb.Append("\", \"\");");
            newLine(sb);
        }

        /// <summary>
        /// For each implementation name the rules list for the current class, every base class name
        /// ending with it is pushed onto this._impl, each on its own line. The match is a suffix
        /// match, so "IFoo" also matches "Ns.MyIFoo". A base name matching several implementation
        /// names is pushed several times.
        /// </summary>
        void writeImpl(StringBuilder sb)
        {    
            List<string> implList = rules.Inheritance.GetImplList(context.CurrentClassFullName);
            foreach (string impl in implList)
            {
                foreach(string baseClassName in context.CurrentClassBaseClassNames)
                {
                    if (baseClassName.EndsWith(impl))
                    {
                        newLine(sb);
                        sb.Append("this._impl.push(\"" + baseClassName + "\");");
                    }
                }
            }
        }

        /// <summary>
        /// Emits one method group taken from a signature table. If the rules request a stub, only
        /// the stub is written. A single overload is visited directly under its plain name.
        /// Otherwise a dispatcher function is written, followed by every overload visited as
        /// name_1, name_2 and so on.
        /// </summary>
        void writeMethods(Hashtable htNodes, StringBuilder sb)
        {
            // The values are copied into a list so that the case labels and the visit loop below
            // both use the same order, and so the same numbering. Hashtable enumeration order is
            // not defined.
            ArrayList nodes = new ArrayList();
            foreach (object node in htNodes.Values)
            {
                nodes.Add(node);
            }

            bool additionalOverloadExists = false;
            // The extra base-class fallback applies only to overloaded MethodNodes in a class
            // whose base type differs from itself. It covers FindID and RunDirect, GetList on one
            // named adapter, and GetList in subclasses of the listed adapter bases that lack a
            // SearchOptions_Boolean overload.
            if ((nodes.Count > 0) && (nodes[0] is MethodNode) && (((BaseNode)nodes[0]).TypeInfo.IsOverloaded))
            {
                if (context.CurrentClassFullName != rules.Inheritance.GetBaseType(context.CurrentClassFullName))
                {
                    additionalOverloadExists = getMethodName((MemberNode)nodes[0]) == "FindID" || getMethodName((MemberNode)nodes[0]) == "RunDirect" || (context.CurrentClassFullName == "Ice.Adapters.DynamicQueryAdapter" && getMethodName((MemberNode)nodes[0]) == "GetList");

                    if (!additionalOverloadExists)
                        additionalOverloadExists = (rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexBaseAdapter", false) || rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexReportAdapter", false) || rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexReportAdapter`3", false)) && getMethodName((MemberNode)nodes[0]) == "GetList" && !htNodes.ContainsKey("SearchOptions_Boolean");
                }
            }


            if (nodes.Count >= 1)
            {
                string methName = getMethodName((MemberNode)nodes[0]);
                string custStub = "";
                // The stub decision uses the first node's name. A non-empty custStub becomes the
                // function body. No overload in the group is visited on this path.
                if (rules.ShouldGenerateMethodStub(context.CurrentClassFullName, methName, out custStub))
                {
                    if (isStatic((MemberNode)nodes[0]))
                    {
                        sb.Append(context.CurrentClassGenName);
                        sb.Append(".");
                        sb.Append(methName);
                    }
                    else
                    {
                        sb.Append(context.CurrentClassGenName);
                        sb.Append(".prototype.");
                        sb.Append(methName);
                    }
                    if (custStub != "")
                    {
                        sb.Append("=");
                        if (this.isAsync((MemberNode)nodes[0]))
                            sb.Append("/*async*/ ");

                        sb.Append("function()");
                        newLine(sb);
                        sb.Append("{");
                        indent++;
                        newLine(sb);
                        sb.Append(custStub);
                        indent--;
                        newLine(sb);
                        sb.Append("}");
                        newLine(sb);
                    }
                    else
                    {
                        sb.Append("=function(){}"); // Just setting the method to noop.
                        newLine(sb);
                    }
                    return; // only the stub is generated
                }
            }



            // A lone overload with no base fallback is emitted through its own Visit method under
            // the unnumbered name.
            if (nodes.Count == 1 && !additionalOverloadExists)
            {
                context.CurrentMethodName = getMethodName((MemberNode)nodes[0]);
                ((MemberNode)nodes[0]).AcceptVisitor(this, sb);
            }
            else if ((nodes.Count > 1) || ((nodes.Count == 1) && additionalOverloadExists))
            {
                bool isConstructor = nodes[0] is ConstructorNode;   
                bool isStaticMethod = isStatic((MemberNode)nodes[0]);

                string methodName = getMethodName((MemberNode)nodes[0]);
                // The reference manager is told about the dispatcher once, under the plain method
                // name.
                refMgr.VisitMethod(context.CurrentClassFullName, methodName);

                bool isItAsync = false;

                // The dispatcher is marked async if any one of its overloads is async.
                foreach(var methodNode in nodes)
                { 
                    if (isAsync((MemberNode)methodNode))
                    {
                      isItAsync = true;
                      break;
                    }
                }


                // build main method switch code
                if (isStaticMethod)
                {
                    sb.Append(context.CurrentClassGenName);
                    sb.Append(".");
                    sb.Append(methodName);
                    sb.Append("=");
                    if (isItAsync)
                        sb.Append("/*async*/ ");
                    sb.Append("function()");

                }
                else
                {
                    sb.Append(context.CurrentClassGenName);
                    sb.Append(".prototype.");
                    sb.Append(methodName);
                    sb.Append("=");
                    
                    if (isItAsync)
                        sb.Append("/*async*/ ");
                    sb.Append("function()");
                }
                newLine(sb);
                sb.Append("{");
                indent++;
                newLine(sb);

                // The generated code copies arguments into a real array and asks
                // Global.GetOLSeqForArgTypes for a signature string. That string is matched
                // against case labels built with the same "_"-joined scheme used by groupMethods.
                sb.Append("var a = arguments;");
                newLine(sb);
                sb.Append("var tempArray = new Array();");
                newLine(sb);
                sb.Append("for (i=0;i<a.length;i++) { tempArray[i] = a[i] }");
                newLine(sb);
                sb.Append("var overload = Global.GetOLSeqForArgTypes(tempArray);");
                newLine(sb);
                sb.Append("switch(overload)");
                newLine(sb);

                sb.Append("{");
                indent++;

                // One case per overload, numbered from 1; overload l is reached by calling
                // methodName_(l+1).
                for (int l = 0; l <= nodes.Count - 1; l++)
                {
                    refMgr.VisitInvocation(context.CurrentClassFullName + "." + methodName + "_" + (l + 1).ToString(), context.AssemblyName);

                    newLine(sb);
                    NodeCollection<ParamDeclNode> parms;
                    if ((nodes[l] is MethodNode))
                    {
                        parms = ((MethodNode)nodes[l]).Params;
                    }
                    else
                    {
                        parms = ((ConstructorNode)nodes[l]).Params;
                    }
                    string displayOverloadString = "";
                    string overloadString = "";
                    string tmpStr = "";
                    string tmpStr2 = ""; 

                    // has a params parameter?
                    bool isCalled = false;
                    // For parameters (String s, Int32 n) the label becomes "String_Int32" and the
                    // call arguments become "a[0],a[1]".
                    for (int i = 0; i <= parms.Count - 1; i++)
                    {
                        ParamDeclNode parm = parms[i];
                        string paramTypeInfo = parm.Type.TypeInfo.TypeName;
                        if (paramTypeInfo.Contains("."))
                            paramTypeInfo = paramTypeInfo.Substring(paramTypeInfo.LastIndexOf('.') + 1);

                        displayOverloadString = displayOverloadString + tmpStr + paramTypeInfo.Replace("[]", "Arr");

                        overloadString = overloadString + tmpStr2 + "a[" + i.ToString() + "]";
                        tmpStr2 = ",";
                        tmpStr = "_";
                        // Any parameter with the params modifier routes this overload through
                        // Global.CallWithArgs, because a fixed a[i] argument list cannot carry a
                        // variable argument count.
                        if ((parm.Modifiers & ParameterModifier.Params) == ParameterModifier.Params)
                            isCalled = true;
                    }

                    sb.Append("case \"");
                    sb.Append(displayOverloadString);
                    sb.Append("\":");

                    // A constructor taking ILormevexTransaction or Transaction also answers to the
                    // "LormevexTransaction" label, falling through into the same call.
                    if (isConstructor)
                    {
                        if ((displayOverloadString == "ILormevexTransaction") || (displayOverloadString == "Transaction"))
                        {
                            newLine(sb);
                            sb.Append("case \"LormevexTransaction\":");
                        }
                    }

                    indent++;
                    newLine(sb);
                    if (isCalled)
                        sb.Append("return Global.CallWithArgs(this,\"" + methodName + "_" + (l + 1).ToString() + "\",arguments);break;");
                    else
                    {
                        // Static overloads are called on the class name, or on the replacement
                        // name when the rules translate the class's namespace.
                        if (isStaticMethod)
                        {

                            // If this method has been declared as a typeAlias to be replaced by a different declaring type,
                            // trap it here and correct the name on the function to be called.
                            string callClassName = context.CurrentClassGenName;
                            string replacedClassName = rules.TranslateTypeNamespace(context.CurrentClassFullName);
                            if (replacedClassName != null)
                                callClassName = replacedClassName;

                            sb.Append("return ");

                            if ((nodes[l] is MethodNode) && isAsync((MethodNode)nodes[l]))
                            {
                                sb.Append("/*await*/ ");
                            }

                            sb.Append(callClassName + ".");
                        }
                        else
                        { 
                            sb.Append("return ");
                            
                            if ((nodes[l] is MethodNode) && isAsync((MethodNode)nodes[l]))
                            {
                                sb.Append("/*await*/ ");
                            }

                            sb.Append("this.");
                        }

                        // For example, the second instance overload of Save with two parameters
                        // produces "return this.Save_2(a[0],a[1]); break;".
                        sb.Append(methodName);
                        sb.Append("_");
                        sb.Append((l + 1).ToString());  // l starts from 0, so increment by 1.
                        sb.Append("(");
                        sb.Append(overloadString);
                        sb.Append("); break;");
                    }
                    indent--;
                }

                // where the method has been overloaded in a static method from a base class.
                if (additionalOverloadExists)
                {
                    // The default case calls the root class's prototype method with the original
                    // arguments, but only when that global and that method exist. rootName is the
                    // text after the last dot, so "Ns.BaseAdapter" gives "BaseAdapter".
                    string rootClass = rules.Inheritance.GetBaseType(context.CurrentClassFullName);
                    if (context.CurrentClassFullName != rootClass)
                    {
                        newLine(sb);
                        sb.Append("default:");
                        indent++;
                        newLine(sb);
                        string rootName = rootClass.Substring(rootClass.LastIndexOf('.') + 1);
                        sb.Append("if(" + rootName + " && " + rootName + ".prototype." + methodName + ") ");
                        sb.Append("return " + rootName);
                        sb.Append(".prototype." + methodName + ".apply(this,arguments);break;");
                        indent--;
                    }
                }

                // Indent is lowered before each newLine so the switch's closing brace and the
                // function's closing brace line up with their openers.
                indent--;
                newLine(sb);
                sb.Append("}");
                indent--;
                newLine(sb);
                sb.Append("}");
                newLine(sb);

                // Before each overload is visited, CurrentMethodName is set to the same name_N the
                // dispatcher calls, in the same order as the case labels.
                for (int i = 0; i <= nodes.Count - 1; i++)
                {
                    context.CurrentMethodName = methodName + "_" + (i + 1).ToString();
                    ((MemberNode)nodes[i]).AcceptVisitor(this, sb);
                }
            }
        }

        /// <summary>
        /// Writes the _LormevexHostForm JavaScript constructor. It is assigned both to a var and to
        /// a property on the Ice.Lib.Framework namespace object, and it sets _assembly, calls the
        /// base LormevexHostForm with settings, and appends the toolbar structure from the controls
        /// metadata. Its prototype is then set to a base instance created with SkipProcessing:true.
        /// Debug builds first create a global DebugHelper and wrap the body in Enter and Leave.
        /// </summary>
        public void WriteLormevexHostFormClass(StringBuilder sb)
        {
            string className = "_LormevexHostForm";
            string supClassName = "Ice.Lib.Framework";

            if (this.context.CurrentBuildMode == BuildMode.Debug)
            {
                sb.Append("Global.DebugHelper = new DebugHelper();");
                newLine(sb);
            }
            sb.Append("//------------------------------");
            newLine(sb);
            sb.Append("//  " + className);
            newLine(sb);
            sb.Append("//------------------------------");
            newLine(sb);
            sb.Append("var ");
            sb.Append(className);
            sb.Append("=");
            sb.Append(supClassName);
            sb.Append(".");
            sb.Append(className);
            sb.Append(" = function(settings)");
            newLine(sb);
            sb.Append("{");
            indent++;
            newLine(sb);
            if (this.context.CurrentBuildMode == BuildMode.Debug)
            {
                // The class name is used as the method name for the debug entry, and it stays in
                // context after this method returns.
                context.CurrentMethodName = className;
                writeDebugEnter(sb);
            }
            sb.Append("this._assembly=\"");
            sb.Append(context.AssemblyName);
            sb.Append("\";");
            newLine(sb);
            sb.Append("LormevexHostForm.call(this,settings);");
          sb.Append(XslTranslationsManager.GetToolsBarStruct(rules.ControlsMetadata, "LormevexHostForm"));
            if (this.context.CurrentBuildMode == BuildMode.Debug)
            {
                newLine(sb);
                sb.Append("DebugHelper.Leave(_debug);");
                newLine(sb);
            }

            indent--;
            newLine(sb);
            sb.Append("}");

            // Prototype the class to make it inherit the parent
            newLine(sb);
            sb.Append(className);
            sb.Append(".prototype=new LormevexHostForm({SkipProcessing:true});");
            newLine(sb);
        }

        /// <summary>
        /// For every referenced dialog marked as created, this writes four things. First, a
        /// one-time namespace registration. Second, a guarded proxy constructor built on
        /// LaunchEngineForm. Third, a LaunchEngineForm.Concat call listing properties, fields and
        /// controls. Fourth, getters and forwarding methods on the proxy's prototype. Each form
        /// name must contain a dot, otherwise Substring(0, -1) throws ArgumentOutOfRangeException.
        /// </summary>
        public void WriteReferencedForms(StringBuilder sb)
        {
            foreach (string formName in context.ReferencedDialogs.Keys)
            {
                FormReferences formRef = (FormReferences)context.ReferencedDialogs[formName];
                if (formRef.IsCreated)
                {
                    string namespaceName = formName.Substring(0,formName.LastIndexOf('.'));
                    string simpleName = formName.Substring(formName.LastIndexOf('.') + 1);
                    string refAssm = formRef.AssemblyName;
                    // A namespace is registered only if it is neither a using reference nor
                    // already added; adding it to NamespaceRefs keeps later forms from registering
                    // it again.
                    if ((!context.UsingRefs.Contains(namespaceName)) && (!context.NamespaceRefs.Contains(namespaceName)))
                    {
                        sb.Append("Global.AddNamespace(\"" + namespaceName + "\");");
                        newLine(sb);
                        context.NamespaceRefs.Add(namespaceName);
                    }

                    // The proxy is defined only when window does not already hold a same-named
                    // class from the same assembly, so a same-named form from another assembly is
                    // redefined.
                    sb.Append("if(!(window.");
                    sb.Append(simpleName);
                    sb.Append("&&window.");
                    sb.Append(simpleName);
                    sb.Append(".prototype&&window.");
                    sb.Append(simpleName);
                    sb.Append(".Assm==\"");
                    sb.Append(refAssm);
                    sb.Append("\"))");
                    newLine(sb);
                    sb.Append("{");
                    indent++;

                    newLine(sb);
                    sb.Append("window.");
                    sb.Append(simpleName);
                    sb.Append("=");
                    sb.Append(formName);
                    sb.Append("=function()");
                    newLine(sb);
                    sb.Append("{");
                    indent++;
                    newLine(sb);
                    sb.Append("LaunchEngineForm.call(this);");
                    newLine(sb);
                    // Constructor arguments are copied into this.Args so the launched form
                    // receives them.
                    sb.Append("for(var i=0;i<=arguments.length-1;i++){this.Args.push(arguments[i]);}");
                    newLine(sb);
                    sb.Append("this.Assembly=\"");
                    sb.Append(refAssm);
                    sb.Append("\";");
                    newLine(sb);
                    sb.Append("this.Name=\"");
                    sb.Append(simpleName);
                    sb.Append("\";");
                    newLine(sb);
                    sb.Append("this._type=\"");
                    sb.Append(formRef.FullTypeName);
                    sb.Append("\";");
                    newLine(sb);
                    sb.Append("this.DialogProps=");
                    sb.Append(simpleName);
                    sb.Append(".DialogProps;");
                    newLine(sb);
                    sb.Append("this.DialogControls=");
                    sb.Append(simpleName);
                    sb.Append(".DialogControls;");
                    newLine(sb);
                    sb.Append("this.Variables=");
                    sb.Append(simpleName);
                    sb.Append(".Variables;");
                    indent--;
                    newLine(sb);
                    sb.Append("}");
                    newLine(sb);
                    sb.Append(simpleName);
                    sb.Append(".Assm=\"");
                    sb.Append(refAssm);
                    sb.Append("\";");
                    newLine(sb);
                    sb.Append(simpleName);
                    sb.Append(".prototype = new LaunchEngineForm();");

                    indent--;
                    newLine(sb);
                    sb.Append("}");
                    newLine(sb);

                    // The three lists are each de-duplicated with a separate ArrayList; fields are
                    // written as object keys with null values.
                    sb.Append("LaunchEngineForm.Concat(window.");
                    sb.Append(simpleName);
                    sb.Append(",[");
                    string comma = "";

                    if (formRef.Properties.Count > 0)
                    {
                        ArrayList alAdded = new ArrayList();
                        string property;
                        foreach (object o in formRef.Properties)
                        {
                            property = (string)o;
                            // A property entry may carry a default value after a bar; here only
                            // the name is listed, so "Caption|Hello" contributes "Caption".
                            if (property.Contains("|"))
                            {
                                property = property.Split('|')[0];
                            }
                            if (!alAdded.Contains(property))
                            {
                                sb.Append(comma);
                                sb.Append("\"");
                                sb.Append(property);
                                sb.Append("\"");
                                comma = ",";
                                alAdded.Add(property);
                            }
                        }
                    }
                    sb.Append("],{");
                    comma = "";

                    if (formRef.Fields.Count > 0)
                    {
                        ArrayList alAdded = new ArrayList();
                        foreach (string fieldName in formRef.Fields)
                        {
                            if (!alAdded.Contains(fieldName))
                            {
                                sb.Append(comma);
                                sb.Append("\"");
                                sb.Append(fieldName);
                                sb.Append("\":null");
                                comma = ",";
                                alAdded.Add(fieldName);
                            }
                        }
                    }
                    sb.Append("},[");
                    comma = "";

                    if (formRef.Controls.Count > 0)
                    {
                        ArrayList alAdded = new ArrayList();
                        foreach (string controlName in formRef.Controls)
                        {
                            if (!alAdded.Contains(controlName))
                            {
                                sb.Append(comma);
                                sb.Append("\"");
                                sb.Append(controlName);
                                sb.Append("\"");
                                comma = ",";
                                alAdded.Add(controlName);
                            }
                        }
                    }
                    sb.Append("]);");


                    // Each property gets a get_ getter that calls GetDialogPropVal with the name
                    // and a default. "Caption|Hello" yields the default "Hello" as a string, and a
                    // property without a bar yields null.
                    foreach (object o in formRef.Properties)
                    {
                        string property = (string)o;
                        string defaultValue = "null";
                        if (property.Contains("|"))
                        {
                            string[] splitted = property.Split('|');
                            property = splitted[0];
                            defaultValue = "\"" + splitted[1] + "\"";
                        }
                        newLine(sb);
                        sb.Append(simpleName);
                        sb.Append(".prototype.get_");
                        sb.Append(property);
                        sb.Append("=function()");
                        newLine(sb);
                        sb.Append("{");
                        indent++;
                        newLine(sb);
                        sb.Append("return this.GetDialogPropVal(\"");
                        sb.Append(property);
                        sb.Append("\",");
                        sb.Append(defaultValue);
                        sb.Append(");");
                        indent--;
                        newLine(sb);
                        sb.Append("}");
                        newLine(sb);
                        // A set_ entry is added to the form's Methods list, at most once, so the
                        // loop below emits a forwarding setter for it; the addition remains in
                        // formRef afterward.
                        if (!formRef.Methods.Contains("set_" + property))
                        {
                            formRef.Methods.Add("set_" + property);
                        }
                    }
                    foreach (string methodName in formRef.Methods)
                    {
                        // Every other method becomes a forwarder that copies its arguments into an
                        // array and passes them to CallFunction under the same name.
                        if (methodName != "ShowDialog" && methodName != "Show" && methodName != "Dispose")   // crossDialog calls show can dispose the form
                        {
                            newLine(sb);
                            sb.Append(simpleName);
                            sb.Append(".prototype.");
                            sb.Append(methodName);
                            sb.Append("=function()");
                            newLine(sb);
                            sb.Append("{");
                            indent++;
                            newLine(sb);
                            sb.Append("var args=[];");
                            newLine(sb);
                            sb.Append("for(var i=0;i<=arguments.length-1;i++){args.push(arguments[i]);}");
                            newLine(sb);
                            sb.Append("return this.CallFunction(\"");
                            sb.Append(methodName);
                            sb.Append("\", args);");
                            indent--;
                            newLine(sb);
                            sb.Append("}");
                        }
                    }
                    newLine(sb);
                }
            }
        }

        /// <summary>
        /// Appends the dataset text that XslTranslationsManager builds from the reference document,
        /// without adding any line break.
        /// </summary>
        public void WriteDatasets(DatasetsRefDoc datasetsRefDoc, StringBuilder sb)
        {
            StringBuilder dataSetBlueprint  = XslTranslationsManager.BuildDataSets(datasetsRefDoc.Document, false);
            sb.Append(dataSetBlueprint);
        }

        #region VisitXXX methods
        #region Primitives
        public override object VisitBooleanPrimitive(BooleanPrimitive booleanPrimitive, object data)
        {
            ((StringBuilder)data).Append(booleanPrimitive.Value.ToString().ToLower() + " "); // convert True or False to lowercase for JavaScript
            return null;
        }

        /// <summary>
        /// A char literal becomes a one-character JavaScript string in double quotes. Quote,
        /// backslash, newline, carriage return and tab are escaped, and every other character is
        /// written raw. A backslash char is therefore written as a quote, two backslashes and a
        /// quote.
        /// </summary>
        public override object VisitCharPrimitive(CharPrimitive charPrimitive, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            string prim = charPrimitive.Value.ToString();
            if (prim == "\"")
            {
                // The double quote is escaped, because the value is wrapped in double quotes.
                prim = "\\\"";// escape the quote
            }
            else if (prim == "\\")
                prim = "\\\\";
            else if (prim == "\n")
                prim = "\\n";
            else if (prim == "\r")
                prim = "\\r";
            else if (prim == "\t")
                prim = "\\t";
            sb.Append("\"" + prim + "\"");
            return null;
        }

        public override object VisitDecimalPrimitive(DecimalPrimitive decimalPrimitive, object data)
        {
            ((StringBuilder)data).Append(decimalPrimitive.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " ");
            return null;
        }

        public override object VisitIntegralPrimitive(IntegralPrimitive integralPrimitive, object data)
        {
            ((StringBuilder)data).Append(integralPrimitive.Value);
            return null;
        }

        public override object VisitNullPrimitive(NullPrimitive nullPrimitive, object data){
            ((StringBuilder)data).Append("null");
            return null;
        }


        #endregion

        #endregion
    }
}
