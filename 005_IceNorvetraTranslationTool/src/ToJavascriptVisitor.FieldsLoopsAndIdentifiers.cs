/*
 * Converts C# syntax nodes into JavaScript text: each visit method casts `data` to a
 * StringBuilder, appends its output and returns null, handing the same builder to its child nodes
 * through AcceptVisitor. Where a child's text must go into a rule template or be reused, it is
 * rendered into a separate builder first. Most decisions come from two shared objects: `context`,
 * which holds the current class, namespace, foreach state and queued insert instructions, and
 * `rules`, which holds type-based translations and exclusions. The foreach visitor queues an
 * assignment of the loop variable, and the expression-statement and if-statement visitors write it
 * at the start of the loop body when `context.IsForEach` is set. The `indent` counter and
 * `newLine` control layout, and `refMgr` records which methods the output calls.
 */
using DDW;
using DDW.Collections;
using DDW.SymTab;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Ice.Norvetra.TranslationTool
{
    // -------------------------------------------------------------------------------------------
    // Visits C# syntax nodes and all of their child nodes and converts them to
    // equivalent JavaScript source.
    // -------------------------------------------------------------------------------------------
    internal partial class ToJavascriptVisitor : AbstractVisitor
    {
        /// <summary>
        /// Scans every event declared on the current class and returns true when the event's type,
        /// as source text or as its resolved type name, equals delegateName; a class with no events
        /// gives false.
        /// </summary>
        private bool isEvent(string delegateName)
        {
            foreach (EventNode ev in context.CurrentClass.Events)
            {
                if (toSource(ev.Type) == delegateName || ev.TypeInfo.TypeName == delegateName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The body is written before the condition, and the condition is closed with `);`, so the
        /// loop keeps C#'s run-at-least-once order.
        /// </summary>
        public override object VisitDoLoopStatement(DoStatement doLoopStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            sb.Append("do ");
            newLine(sb);
            doLoopStatement.Statements.AcceptVisitor(this, sb);
            sb.Append("while(");
            doLoopStatement.Test.AcceptVisitor(this, sb);
            sb.Append(");");
            newLine(sb);
            return null;
        }

        /// <summary>
        /// A Value holding the member collection marks a full enum declaration; any other use of
        /// the node writes only the enum name.
        /// </summary>
        public override object VisitEnumDeclaration(EnumNode enumDeclaration, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            if (enumDeclaration.Value is NodeCollection<EnumNode>)
            {
                sb.Append("var ");
                enumDeclaration.Name.AcceptVisitor(this, sb);    // Using construct as a declaration only generates the name.
                // When a namespace is known, the output becomes a chained assignment such as `var
                // Color=Ns.Color={...};`, so the local variable and the namespaced property hold
                // the same object. With a null or empty namespace, it is just `var Color={...};`.
                if (context.CurrentNamespaceName != "" && context.CurrentNamespaceName != null)
                {
                    sb.Append("=");
                    // A non-null current class means the enum is nested, so it hangs off the
                    // generated class name under the namespace instead of off the namespace
                    // itself.
                    if (context.CurrentClassFullName != null) // When enumeration is inside a class
                    {
                        sb.Append(context.CurrentNamespaceName + "." + context.CurrentClassGenName);
                    }
                    else
                    {
                        sb.Append(context.CurrentNamespaceName);
                    }
                    sb.Append(".");
                    enumDeclaration.Name.AcceptVisitor(this, sb);
                }

                // Members become string keys of a JavaScript object literal, for example
                // `{"A":0,"B":1}`.
                sb.Append("={");
                NodeCollection<EnumNode> enumInitializers = (NodeCollection<EnumNode>)enumDeclaration.Value;

                int counter = 0;
                string lastValue = null;
                string comma = "";
                foreach (EnumNode e in enumInitializers)
                {
                    sb.Append(comma);
                    sb.Append("\"");
                    e.AcceptVisitor(this, sb);
                    sb.Append("\":");

                    // As in C#, members without a value are numbered from 0 in order; after an
                    // explicit value numbering continues from that value plus one.
                    if (e.Value != null)
                    {
                        // The explicit value is rendered into its own builder because its text is
                        // both written now and kept as the base for the members that follow.
                        StringBuilder valueSb = new StringBuilder();
                        e.Value.AcceptVisitor(this, valueSb);
                        sb.Append(valueSb);
                        lastValue = valueSb.ToString();
                        counter = 1;
                    }
                    else if (lastValue != null)
                    {
                        // Trace for `enum { A, B=5, C, D }`: A gets 0 and counter becomes 1; B
                        // writes 5, stores "5" and resets counter to 1; C writes `(5)+1`; D writes
                        // `(5)+2`. The parentheses keep an expression value such as `1<<2` grouped
                        // before the addition.
                        sb.Append("(" + lastValue + ")+" + counter++);
                    }
                    else
                    {
                        sb.Append(counter++);
                    }

                    // The comma goes in front of every member after the first, so no trailing
                    // comma appears before the closing brace.
                    comma = ",";
                }
                sb.Append("};");
                newLine(sb);
            }
            else
            {
                // This branch writes only the name, with no declaration and no semicolon.
                enumDeclaration.Name.AcceptVisitor(this, sb);    // Using construct as a declaration only generates the name.
            }

            return null;
        }

        /// <summary>
        /// For each declared name, writes `this.Name = new LormevexEvent("Name",this);`. The name
        /// is visited twice: once as the property target and once inside the string literal.
        /// </summary>
        public override object VisitEventDeclaration(EventNode eventDeclaration, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // A single declaration such as `event X a, b;` lists several names, and each gets its
            // own assignment line.
            foreach (QualifiedIdentifierExpression id in eventDeclaration.Names)
            {
                BaseNode bn = (BaseNode)id;
                sb.Append("this.");
                bn.AcceptVisitor(this, sb);
                // Each event becomes an LormevexEvent field named after the event, with the owning
                // object passed in.
                sb.Append(" = new LormevexEvent(\"");
                bn.AcceptVisitor(this, sb);
                sb.Append("\",this);");
                newLine(sb);
            }
            return null;
        }

        /// <summary>
        /// Tries three translations in order: a grid column lookup, a data column extended
        /// property, and then the rule-based or plain bracket access. The first that matches writes
        /// the whole expression and returns.
        /// </summary>
        public override object VisitElementAccessExpression(ElementAccessExpression elementAccessExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            // The grid path applies only when the indexed object is a grid ColumnsCollection, an
            // enclosing LormevexUltraGrid expression is found, and the key is a string literal.
            if (elementAccessExpression.LeftSide.TypeInfo.TypeName == "Infragistics.Win.UltraWinGrid.ColumnsCollection")
            {
                ExpressionNode lormevexUltraGridExp = searchUp(elementAccessExpression.LeftSide, "Ice.Lib.Framework.LormevexUltraGrid");
                if (lormevexUltraGridExp != null && (elementAccessExpression.Expressions[0] is StringPrimitive))
                {
                    string lormevexTypeName = null;
                    ArrayList controlPath = new ArrayList();
                    // The column reference is "col" plus the literal key, so `Columns["PartNum"]`
                    // gives `colPartNum`.
                    string colRef = "col" + ((StringPrimitive)elementAccessExpression.Expressions[0]).Value;
                    string colTarget = "Infragistics.Win.UltraWinGrid.UltraGridColumn";
                    string lormevexTrans = null;
                    // For a member access, the owner type is the type of the object on its left,
                    // and the grid's control ID is looked up from the path built along that member
                    // chain.
                    if (lormevexUltraGridExp is MemberAccessExpression)
                    {
                        MemberAccessExpression memAccExp = (MemberAccessExpression)lormevexUltraGridExp;
                        lormevexTypeName = ((MemberAccessExpression)lormevexUltraGridExp).Left.TypeInfo.TypeName;
                        buildControlPath(controlPath, memAccExp);
                        lormevexTrans = rules.GetControlID(controlPath, null);
                    }
                    else if (lormevexUltraGridExp is PrimaryExpression)
                    {
                        // For a bare identifier, an owner type is recorded only when the
                        // identifier is a member of the current class; otherwise it stays null.
                        if (((PrimaryExpression)(lormevexUltraGridExp as PrimaryExpression)).TypeInfo.IsClassMember)
                        {
                            lormevexTypeName = context.CurrentClassFullName;
                        }
                        buildControlPath(controlPath, lormevexUltraGridExp as PrimaryExpression);
                        lormevexTrans = rules.GetControlID(controlPath, null);
                    }
                    // Putting the column entry at the front of the path turns the grid path into a
                    // column path, which is then looked up on its own.
                    controlPath.Insert(0, new ControlRefInfo(lormevexTypeName, colRef, colTarget));
                    string compPath = rules.GetControlID(controlPath, null);
                    // With no translation for the column path, the plain `col...` name is used.
                    // When a column translation is found, it is taken as the full reference and
                    // the grid's own ID is dropped.
                    if (compPath == null || compPath == "")
                    {
                        compPath = colRef;
                    }
                    else
                    {
                        lormevexTrans = null;
                    }
                    if (compPath != null)
                    {
                        // With a grid ID, the column is resolved through that control, for example
                        // `Global.BindingEngine.Controls["id"].GetGridColumn("colX")`; without
                        // one, `Global.GetGridColumn` is called.
                        if (!string.IsNullOrEmpty(lormevexTrans))
                        {
                            sb.Append("Global.BindingEngine.Controls[\"" + lormevexTrans + "\"].GetGridColumn(\"" + compPath + "\")");
                        }
                        else
                        {
                            sb.Append("Global.GetGridColumn(\"" + compPath + "\")");
                        }
                        return null;
                    }
                }
            }
            // Handles indexers on a DataColumn's ExtendedProperties. An access shaped like
            // `table.Columns["Name"].ExtendedProperties["Fmt"]` becomes
            // `<table>.GetExtendedProperty("Name","Fmt")`.
            if (elementAccessExpression.LeftSide.TypeInfo.TypeName == "System.Data.PropertyCollection" && toSource(elementAccessExpression.LeftSide).EndsWith("ExtendedProperties"))
            {
                ExpressionNode dataColumnExp = searchUp(elementAccessExpression, "System.Data.DataColumn");
                // The column must itself come from an indexer, because its first index is taken as
                // the column name; otherwise control falls through to the general path.
                if (dataColumnExp != null && (dataColumnExp is ElementAccessExpression))
                {
                    ExpressionNode dataTableExp = searchUp(dataColumnExp, "System.Data.DataTable");
                    if (dataTableExp != null)
                    {
                        dataTableExp.AcceptVisitor(this, sb);
                        sb.Append(".GetExtendedProperty(");
                        ((ElementAccessExpression)dataColumnExp).Expressions[0].AcceptVisitor(this, sb);    // Column Name
                        sb.Append(",");
                        elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);    // Property Name
                        sb.Append(")");
                        return null;
                    }
                }
            }
            //Use the typeinformation if available. Else search upwards in case the left side of the element acccess expression is one in a eq. dataRow.Field["FirstName"]

            string translate = null;
            // When the left side has a parent expression, as `dataRow` is the parent of
            // `dataRow.Field`, the rules are asked using the parent's type and the last dotted
            // segment of the left side.
            ExpressionNode parentNode = findParent(elementAccessExpression.LeftSide);



            if (parentNode != null)
            {
                string checkFullName = toSource(elementAccessExpression.LeftSide);
                // LastIndexOf returns -1 when there is no dot, so the whole text is used; for
                // example, "dataRow.Field" gives "Field".
                string qualifiedIdentifierExpression = checkFullName.Substring(checkFullName.LastIndexOf('.') + 1);

                translate = rules.TranslateElementAccess(parentNode.TypeInfo.TypeName, qualifiedIdentifierExpression);
                if (translate != null)
                {
                    // On a match, only the parent is written and the template supplies the member
                    // access and the indices.
                    parentNode.AcceptVisitor(this, sb);
                }
                else
                {
                    string parentTypeName = elementAccessExpression.LeftSide.TypeInfo.TypeName;

                    // An element marked as a key-value pair, as the foreach visitor does for
                    // dictionaries, is translated with the KeyValuePair rule instead of its
                    // collection's rule.
                    if (elementAccessExpression.TypeInfo != null && elementAccessExpression.TypeInfo.IsKeyValuePair)
                    {
                        parentTypeName = "System.Collections.Generic.KeyValuePair";
                    }
                    translate = rules.TranslateElementAccess(parentTypeName, null);
                    if (translate != null)
                    {
                        elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
                    }
                }
            }
            else
            {
                string parentTypeName = elementAccessExpression.LeftSide.TypeInfo.TypeName;
                if (elementAccessExpression.TypeInfo != null && elementAccessExpression.TypeInfo.IsKeyValuePair)
                {
                    parentTypeName = "System.Collections.Generic.KeyValuePair";
                }
                translate = rules.TranslateElementAccess(parentTypeName, null);
                if (translate != null)
                {
                    elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
                }
            }
            // With no template, the output is a plain JavaScript bracket access with
            // comma-separated indices, for example `list[i]` or `m[i,j]`.
            if (translate == null)
            {
                elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
                sb.Append("[");

                VisitExpressionList(elementAccessExpression.Expressions, sb);
                sb.Append("]");
            }
            else
            {
                StringBuilder convertSb = new StringBuilder();
                VisitExpressionList(elementAccessExpression.Expressions, convertSb);
                // The indices are substituted for `{0}` in the template and appended after the
                // text already written; a template such as `.get_Item({0})` with index `i` gives
                // `.get_Item(i)`. Because String.Format is used, any literal brace in a template
                // must be doubled.
                sb.Append(String.Format(translate, convertSb.ToString()));
            }
            return null;
        }

        /// <summary>
        /// Writes call or constructor arguments separated by commas. ctr is the zero-based position
        /// of the argument. Arguments are wrapped in delegate objects when
        /// `context.CurrentObjCreationName` names one of two types.
        /// </summary>
        public object VisitArgumentList(NodeCollection<ArgumentNode> arguments, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // A scratch builder reused for the BackgroundWorker case; setting Length to 0 empties
            // it before each use.
            StringBuilder _sb = new StringBuilder();
            string comma = "";
            int ctr = 0;
            // Set when a delegate wrapper has been opened before an argument, so the closing
            // `,this)` is added after that argument is written.
            bool appendInvocation = false;

            foreach (ArgumentNode arg in arguments)
            {
                ExpressionNode an = arg.Expression;
                // The separator is written before every argument except the first.
                sb.Append(comma);
                comma = ",";

                if (context.CurrentObjCreationName != null)
                {
                    // For a RowRule construction, only the second argument (ctr is 1) is checked.
                    // If it names a method, it is emitted as `new
                    // RowRuleConditionDelegate(<method>,this)`.
                    if (context.CurrentObjCreationName == "Ice.Lib.ExtendedProps.RowRule" && ctr == 1)
                    {
                        if ((an is IdentifierExpression) || (an is MemberAccessExpression))
                        {
                            IdentifierExpression ie = (an as IdentifierExpression);
                            if (ie != null)
                            {
                                if (ie.TypeInfo.IsMethod && ie.TypeInfo.FullMethodName != null)
                                {
                                    sb.Append("new RowRuleConditionDelegate(");
                                    appendInvocation = true;
                                }
                            }
                            else
                            {
                                MemberAccessExpression member = (an as MemberAccessExpression);
                                if (member != null)
                                {
                                    // A member-access method qualifies only when its left side is
                                    // a type, which means a static method reference.
                                    if (member.Left.TypeInfo.IsType && member.Right.TypeInfo.IsMethod && member.TypeInfo.FullMethodName != null)
                                    {
                                        sb.Append("new RowRuleConditionDelegate(");
                                        appendInvocation = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a LormevexBackgroundWorker construction, any argument that names a
                        // method is wrapped in `new MethodInvoker(...)`, whatever its position.
                        if (context.CurrentObjCreationName == "Ice.Lib.Framework.LormevexBackgroundWorker")
                        {
                            IdentifierExpression ie = (an as IdentifierExpression);
                            if (ie != null)
                            {
                                if (ie.TypeInfo.IsMethod && ie.TypeInfo.FullMethodName != null)
                                {
                                    // A bare method name is bound to `this`, giving `new
                                    // MethodInvoker(<method>,this)`.
                                    sb.Append("new MethodInvoker(");
                                    an.AcceptVisitor(this, sb);
                                    sb.Append(",this)");
                                    ctr++;
                                    // `continue` skips the shared append and counter step at the
                                    // end of the loop, so ctr is increased here instead.
                                    continue;
                                }
                            }
                            else
                            {
                                MemberAccessExpression member = (an as MemberAccessExpression);
                                if (member != null)
                                {
                                    if (member.Right.TypeInfo.IsMethod && member.TypeInfo.FullMethodName != null)
                                    {
                                        sb.Append("new MethodInvoker(");
                                        an.AcceptVisitor(this, sb);
                                        _sb.Length = 0;
                                        // The invocation target is the left side written by
                                        // ToSource, so it is the raw C# text of that object and
                                        // not its translated form.
                                        member.Left.ToSource(_sb);
                                        sb.Append(",");
                                        sb.Append(_sb);
                                        sb.Append(")");
                                        ctr++;
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                }
                // Every argument not handled by the BackgroundWorker branch is written here,
                // including one opened by the RowRule branch.
                an.AcceptVisitor(this, sb);

                if (appendInvocation)
                {
                    sb.Append(",this)");
                    appendInvocation = false;
                }

                ctr++;
            }
            return null;
        }

        /// <summary>
        /// Writes each expression separated by commas; an empty list writes nothing.
        /// </summary>
        public object VisitExpressionList(ExpressionList expressions, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            string comma = "";
            foreach (ExpressionNode exp in expressions)
            {

                sb.Append(comma);
                comma = ",";
                exp.AcceptVisitor(this, sb);
            }
            return null;
        }

        public override object VisitExpressionStatement(ExpressionStatement expressionStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // IsForEach marks this statement as the first one in a foreach body, so it is wrapped
            // in braces and preceded by the queued loop-variable assignment.
            bool foreachIndent = context.IsForEach;
            if (foreachIndent)
            {
                sb.Append("{");
                indent++;
                newLine(sb);
                // The list is walked backwards so entries can be removed during the loop without
                // skipping any. As a result, the most recently queued instruction is written
                // first.
                for (int i = (context.CurrentContextInstructions.Count - 1); i >= 0; i--)
                {
                    ContextInstructions ci = (ContextInstructions)context.CurrentContextInstructions[i];
                    if (ci.StatementType == "BlockStatement")
                    {
                        if (ci.InsertLocation == "first")
                        {
                            sb.Append(ci.ScriptToInsert);
                            newLine(sb);
                        }
                        // Auto-remove instructions are used once. Any others stay queued for later
                        // statements.
                        if (ci.AutomaticRemove)
                        {
                            context.CurrentContextInstructions.Remove(ci);
                        }
                    }
                }
                // Clearing the flag stops nested or following statements from opening another
                // brace and repeating the assignment.
                context.IsForEach = false;
            }
            if (expressionStatement.Expression is InvocationExpression)
            {
                InvocationExpression invExp = (InvocationExpression)expressionStatement.Expression;
                string ctxMethodName = toSource(invExp.LeftSide);
                // Excluded calls are looked up by the current class and the call target's source
                // text, and are dropped from the output.
                if (rules.ShouldExcludeMethod(context.CurrentClassFullName, ctxMethodName))
                {
                    // The brace opened for a foreach body still has to be closed, so the queued
                    // assignment is left alone inside `{ }`.
                    if (foreachIndent)
                    {
                        indent--;
                        newLine(sb);
                        sb.Append("}");
                        newLine(sb);
                    }
                    return null;
                }
            }
            // The expression is followed by `;`. A foreach wrapper is closed after it.
            expressionStatement.Expression.AcceptVisitor(this, sb);
            sb.Append(";");
            if (foreachIndent)
            {
                indent--;
                newLine(sb);
                sb.Append("}");
            }
            newLine(sb);
            return null;
        }

        /// <summary>
        /// Writes field initializers. In static-fields mode, static fields become
        /// `GenName.field=...;`; otherwise, instance fields become `this.field=...;`. A field whose
        /// static flag does not match the current mode writes nothing.
        /// </summary>
        public override object VisitFieldDeclaration(FieldNode fieldDeclaration, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // The type info of the first declared name decides the static check and the exclusion
            // key for every name in the declaration. Despite its name, someFieldName holds that
            // type name.
            TypeInformation fieldTypeInfo = fieldDeclaration.Names[0].TypeInfo;
            string someFieldName = fieldTypeInfo.TypeName;

            foreach (QualifiedIdentifierExpression name in fieldDeclaration.Names)
            {
                string fieldType = toSource(fieldDeclaration.Type);
                // A field with no initializer is written only when its source type text is
                // decimal, bool, int, long, DateTime or Guid. Names such as `Int32` or
                // `System.Boolean` do not match, and other uninitialized fields produce no output.
                if (fieldDeclaration.Value != null || (fieldDeclaration.Value == null && (fieldType == "decimal" || fieldType == "bool" || fieldType == "int" || fieldType == "long" || fieldType == "DateTime" || fieldType == "Guid")))
                {
                    if (context.IsStaticFieldsMode && fieldTypeInfo.IsStatic)
                    {
                        // Exclusion is checked for each name, using the field name and the type
                        // name of the first declarator.
                        if (!rules.ShouldExcludeField(toSource(name), someFieldName))
                        {
                            sb.Append(context.CurrentClassGenName);
                            sb.Append(".");
                            name.AcceptVisitor(this, sb);
                            sb.Append("=");
                            // Without an initializer, a default follows the C# zero value: false
                            // for bool, 0 for numbers, Guid.Empty for Guid, and a fixed 1900-01-01
                            // date for DateTime.
                            if (fieldDeclaration.Value != null)
                            {
                                fieldDeclaration.Value.AcceptVisitor(this, sb);
                            }
                            else if (fieldType == "bool")
                            {
                                sb.Append("false");
                            }
                            else if (fieldType == "int" || fieldType == "long" || fieldType == "decimal")
                            {
                                sb.Append("0");
                            }
                            else if (fieldType == "DateTime")
                            {
                                //Default date value
                                sb.Append("Convert.ToDateTime(\"1900-01-01T00:00:00\")");
                            }
                            else if (fieldType == "Guid")
                            {
                                sb.Append("Guid.Empty");
                            }

                            sb.Append(";");
                            newLine(sb);
                        }
                    }
                    else if (!context.IsStaticFieldsMode && !fieldTypeInfo.IsStatic)
                    {
                        if (!rules.ShouldExcludeField(toSource(name), someFieldName))
                        {
                            sb.Append("this.");
                            // `_type` is written as `__type`, matching the renaming in the
                            // identifier and foreach visitors so that the declaration and its uses
                            // agree.
                            if (name.QualifiedIdentifier == "_type")
                            {
                                sb.Append("__type");
                            }
                            else
                            {
                                name.AcceptVisitor(this, sb);
                            }
                            sb.Append("=");
                            if (fieldDeclaration.Value != null)
                            {
                                fieldDeclaration.Value.AcceptVisitor(this, sb);
                            }
                            else if (fieldType == "bool")
                            {
                                sb.Append("false");
                            }
                            else if (fieldType == "int" || fieldType == "long" || fieldType == "decimal")
                            {
                                sb.Append("0");
                            }
                            else if (fieldType == "DateTime")
                            {
                                //Default date value
                                sb.Append("Convert.ToDateTime(\"1900-01-01T00:00:00\")");
                            }
                            else if (fieldType == "Guid")
                            {
                                sb.Append("Guid.Empty");
                            }
                            sb.Append(";");
                            newLine(sb);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Writes `finally` and then the block; the preceding try and catch are written by other
        /// visitors.
        /// </summary>
        public override object VisitFinallyStatement(FinallyNode finallyStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            sb.Append("finally");
            newLine(sb);
            finallyStatement.FinallyBlock.AcceptVisitor(this, sb);
            return null;
        }

        public override object VisitForStatement(ForStatement forStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            sb.Append("for(");
            // Each of the three header parts is optional, so missing parts leave empty slots; a
            // loop with none gives `for(;;)`.
            if (forStatement.Init != null)
                forStatement.Init.AcceptVisitor(this, sb);
            sb.Append(";");
            if (forStatement.Test != null)
                forStatement.Test.AcceptVisitor(this, sb);
            sb.Append(";");
            if (forStatement.Inc != null)
                forStatement.Inc.AcceptVisitor(this, sb);
            sb.Append(")");
            newLine(sb);
            forStatement.Statements.AcceptVisitor(this, sb);
            return null;
        }

        /// <summary>
        /// Turns foreach into a JavaScript for-in loop. Because for-in yields keys, the loop
        /// variable is reassigned to the element at the start of the body through an instruction
        /// queued in `context`.
        /// </summary>
        public override object VisitForeachStatement(ForEachStatement foreachStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            bool createEnumerator = false;
            bool formatEnum = false;
            // The rule for the collection's type returns enumerator text and two flags. formatEnum
            // means the text is a template with `{0}` for the collection; otherwise the text is
            // appended after the collection. createEnumerator means the collection expression is
            // stored once in `_enumerator`.
            string enumerator = rules.TranslateEnumerator(foreachStatement.Collection.TypeInfo.TypeName, out createEnumerator, out formatEnum);
            StringBuilder sbCollection = new StringBuilder();
            if (enumerator != null)
            {
                if (formatEnum)
                {
                    StringBuilder sbFormatCollection = new StringBuilder();
                    foreachStatement.Collection.AcceptVisitor(this, sbFormatCollection);
                    sbCollection.Append(String.Format(enumerator, sbFormatCollection.ToString()));
                }
                else
                {
                    foreachStatement.Collection.AcceptVisitor(this, sbCollection);    // Used the actual collection name to avoid the this. at the start.
                    sbCollection.Append(enumerator);
                }
            }
            else
            {
                foreachStatement.Collection.AcceptVisitor(this, sbCollection);
            }

            // A LINQ query, whether bare or in parentheses, is iterated through its `.items`. The
            // parenthesized form is skipped when the enumerator text starts with
            // `Enumerator.get_Items`, and `.items` is never added twice.
            if (foreachStatement.Collection is LinqQueryExpression || (foreachStatement.Collection is ParenthesizedExpression && ((ParenthesizedExpression)foreachStatement.Collection).Expression is LinqQueryExpression && (enumerator == null || !enumerator.StartsWith("Enumerator.get_Items"))))
            {
                //Append .items if not currently applied.
                if (!sbCollection.ToString().EndsWith(".items"))
                {
                    sbCollection.Append(".items");
                }
            }

            if (createEnumerator)
            {
                sb.Append("var _enumerator=");
                sb.Append(sbCollection);
                sb.Append(";");
                newLine(sb);
            }
            // The header is written as `for(<iterator> in <collection or _enumerator>)`.
            sb.Append("for(");
            foreachStatement.Iterator.AcceptVisitor(this, sb);
            sb.Append(" in ");
            if (createEnumerator)
            {
                sb.Append("_enumerator");
            }
            else
            {
                sb.Append(sbCollection);
            }
            sb.Append(")");
            newLine(sb);
            StringBuilder forEachSb = new StringBuilder();
            // A synthetic `collection[iterator]` node is built from the original collection node,
            // so the element access visitor can translate the element lookup as if it had appeared
            // in the source. The enumerator text is not applied to it.
            IdentifierExpression iterator = new IdentifierExpression(foreachStatement.Iterator.Name, new Token());
            ElementAccessExpression accessor = new ElementAccessExpression(foreachStatement.Collection, new ExpressionList());
            accessor.Expressions.Add(iterator);
            string fieldType = toSource(foreachStatement.Iterator.Type);

            // Key-value iterators, a DictionaryEntry iterator or a Dictionary`2 collection mark
            // the lookup so that VisitElementAccessExpression uses the KeyValuePair rule.
            if (fieldType.StartsWith("KeyValuePair") || fieldType == "DictionaryEntry" || foreachStatement.Collection.TypeInfo.TypeName == "System.Collections.Generic.Dictionary`2")
            {
                accessor.TypeInfo.IsKeyValuePair = true;
            }

            string variableName = foreachStatement.Iterator.Name;
            // These renamings match those in VisitIdentifierExpression, so uses of the variable
            // inside the body refer to the same JavaScript name; for example, `@class` becomes
            // `_class`.
            if (variableName == "import")
            {
                variableName = "_import"; // JS Keyword issue
            }
            else if (variableName == "export")
            {
                variableName = "__export"; // JS Keyword issue
            }
            else if (variableName == "var")
            {
                variableName = "__var"; // JS Keyword issue
            }
            else if (variableName == "delete")
            {
                variableName = "__delete"; // JS Keyword issue
            }
            else if (variableName == "_type")
            {
                variableName = "__type"; // JS Keyword issue
            }
            else if (variableName.StartsWith("@"))
            {
                variableName = variableName.Replace('@', '_'); // JS Keyword issue
            }

            forEachSb.Append(variableName);
            forEachSb.Append("=");
            // Trace for `foreach (var r in rows)` with no enumerator rule: the loop is for-in over
            // `rows`, and the body starts with `r=rows[r];` or with whatever the element access
            // rules produce for `rows[r]`.
            if (createEnumerator)
            {
                forEachSb.Append("_enumerator[");
                forEachSb.Append(variableName);
                forEachSb.Append("]");
            }
            else
            {
                accessor.AcceptVisitor(this, forEachSb);
            }
            forEachSb.Append(";");
            // The assignment is queued only when the body has statements, so it is not left
            // waiting for some later statement to write it.
            if (foreachStatement.Statements.Statements.Count > 0)
            {
                context.AddContextInstructions("first", "BlockStatement", forEachSb, true);
            }

            // An empty body visits no statement, so no assignment is queued and an empty block
            // is written instead.
            if (foreachStatement.Statements.Statements.Count > 0)
            {
                foreachStatement.Statements.AcceptVisitor(this, sb);
            }
            else
            {
                sb.Append("{}");
                newLine(sb);
            }
            return null;
        }

        public override object VisitGotoStatement(GotoStatement gotoStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            writeError("Goto statements are not supported.", sb);
            newLine(sb);
            sb.Append("/* goto ");
            if (gotoStatement.IsDefaultCase)
            {
                sb.Append("default");
            }
            else
            {
                if (gotoStatement.IsCase)
                {
                    sb.Append("case ");
                }
                // The target is written with ToSource, which gives its C# text and not a
                // translation.
                gotoStatement.Target.ToSource(sb);
            }
            sb.Append("; */");
            newLine(sb);
            return null;
        }

        public override object VisitIdentifierExpression(IdentifierExpression identifierExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            bool applyCtrlTrans = false;
            //  We can not apply control translations if
            //  - the context.IsCustomCode is true.  A new instance of the object would be created via invoke rather than in the base method.
            //  - Not inside a method and this is not a property
            //  - The delegate rule should be applied first
            // -  Only translated properties declared on the form


            string checkTypeName = identifierExpression.TypeInfo.TypeName;
            bool isAwaitable = false;
            // Control translation is skipped for local declarations, custom code, this,
            // properties, and when the left side of the member access is an LormevexTransaction.
            if (!context.IsLocalDeclaration && !context.IsCustomCode && identifierExpression.Identifier != "this" && checkTypeName != null && !identifierExpression.TypeInfo.IsProperty &&
                rules.IsControl(checkTypeName))
            {
                // A control reached through an object that is, or inherits from,
                // LormevexTransaction keeps its normal member access; every other control
                // reference is offered to writeControlRef.
                string controlLeftSideTypeName = context.LeftSideOfMemberAccessType;
                bool isLeftSideLormevex = string.IsNullOrEmpty(controlLeftSideTypeName) ? false : rules.Inheritance.IsTypeOf(controlLeftSideTypeName, "Ice.Lib.Framework.LormevexTransaction", false);
                if (!isLeftSideLormevex)
                {
                    // When writeControlRef returns true it has written the full reference itself,
                    // and all steps below are skipped.
                    applyCtrlTrans = writeControlRef(identifierExpression, sb);
                }               
            }
            if (!applyCtrlTrans)
            {
                bool hasPropertySyntax = false;
                bool isEnabledLocalVarTranslation = false;
                string localVarTranslation = "";
                string variableTranslation = null;
                // In custom code, each global custom-class variable referenced is recorded once;
                // the list is created when the first one is found.
                if (context.IsCustomCode)
                {
                    string idName = identifierExpression.Identifier; 
                    if (context.GlobalCustomClassVariables.Contains(idName))
                    {
                        if (context.UsedCustomClassVariables == null)
                        {
                            context.UsedCustomClassVariables = new System.Collections.ArrayList();
                        }
                        if (!context.UsedCustomClassVariables.Contains(idName))
                        {
                            context.UsedCustomClassVariables.Add(idName);
                        }
                    }
                }

                // Instance class members that are not enums get a `this.` prefix. Before that, a
                // member translation is looked up, and getter syntax is checked when there is no
                // translation.
                if (identifierExpression.TypeInfo.IsClassMember && !identifierExpression.TypeInfo.IsStatic && !identifierExpression.TypeInfo.IsEnum)
                {
                    // The left-side-of-assignment flag is passed so that a rule can give different
                    // text when the member is being written.
                    variableTranslation = rules.TranslateMember(context.CurrentClassFullName, identifierExpression.Identifier, identifierExpression.TypeInfo.TypeName, context.IsLeftSideOfAssignment, ref isEnabledLocalVarTranslation, ref localVarTranslation);
                    if (variableTranslation == null && identifierExpression.TypeInfo.IsProperty && checkTypeName != null)
                    {
                        hasPropertySyntax = rules.IsPropertySyntax(context.CurrentClassFullName, checkTypeName, "get");
                    }
                    if (hasPropertySyntax && isAsync(identifierExpression))
                    {
                        sb.Append("(/*await*/ ");
                        isAwaitable = true;
                    }
                    sb.Append("this.");
                }
                else if (identifierExpression.TypeInfo.IsClassMember && identifierExpression.TypeInfo.IsStatic)
                {
                    // Static members are prefixed with a class name. A static method declared in
                    // another class uses the class part of its full name, so `A.B.Helper.Run`
                    // gives `A.B.Helper`; otherwise the current generated class name is used, or
                    // its namespace translation when one exists.
                    string writeClassName = context.CurrentClassGenName;
                    if (identifierExpression.TypeInfo.IsMethod && !identifierExpression.TypeInfo.FullMethodName.StartsWith(context.CurrentClassFullName))
                    {
                        string methodClassFullName = identifierExpression.TypeInfo.FullMethodName;
                        string methodName = methodClassFullName.Substring(methodClassFullName.LastIndexOf('.') + 1);
                        writeClassName = methodClassFullName.Substring(0, methodClassFullName.Length - methodName.Length - 1);
                    }
                    else
                    {
                        string namespaceTranslation = rules.TranslateTypeNamespace(context.CurrentClassFullName);
                        if (namespaceTranslation != null)
                        {
                            writeClassName = namespaceTranslation;
                        }
                    }
                    sb.Append(writeClassName);
                    sb.Append(".");
                }
                if (variableTranslation != null)
                {
                    sb.Append(variableTranslation);
                }
                else if (hasPropertySyntax)
                {
                    // Getter syntax turns a property read into a `get_Name()` call and records
                    // that getter with the current assembly as an invoked method.
                    sb.Append("get_");
                    sb.Append(identifierExpression.Identifier);
                    sb.Append("()");
                    refMgr.VisitInvocation(context.CurrentClassFullName + ".get_" + identifierExpression.Identifier, this.context.AssemblyName);
                }
                else
                {
                    // A method reference records its full name and declaring assembly with refMgr
                    // before the name is written.
                    if (identifierExpression.TypeInfo.IsMethod && identifierExpression.TypeInfo.FullMethodName != null)
                    {
                        refMgr.VisitInvocation(identifierExpression.TypeInfo.FullMethodName, identifierExpression.TypeInfo.MethodAssembly);
                    }
                    // These renamings must stay in step with those in the foreach visitor and the
                    // `_type` case in VisitFieldDeclaration.
                    if (identifierExpression.Identifier == "import") // JS Keyword issue
                    {
                        sb.Append("_import");
                    }
                    else if (identifierExpression.Identifier == "delete") // JS Keyword issue
                    {
                        sb.Append("__delete");
                    }
                    else if (identifierExpression.Identifier == "export") // JS Keyword issue
                    {
                        sb.Append("__export");
                    }
                    else if (identifierExpression.Identifier == "_type") // JS Keyword issue
                    {
                        sb.Append("__type");
                    }
                    else if (identifierExpression.Identifier == "var") // JS Keyword issue
                    {
                        sb.Append("__var");
                    }
                    else if (identifierExpression.Identifier.StartsWith("@")) // JS Keyword issue
                    {
                        sb.Append(identifierExpression.Identifier.Replace('@', '_'));
                    }
                    else
                    {
                        // In custom code, an identifier naming the current class as a type is
                        // written as the generated class name when that name differs from the full
                        // name.
                        if (context.IsCustomCode && identifierExpression.TypeInfo.IsType && identifierExpression.TypeInfo.FullMethodName.StartsWith(context.CurrentClassFullName) && identifierExpression.TypeInfo.TypeName == context.CurrentClassFullName && identifierExpression.TypeInfo.TypeName != context.CurrentClassGenName)
                        {
                            sb.Append(context.CurrentClassGenName);
                        }
                        else
                        {
                            sb.Append(identifierExpression.Identifier);
                        }
                    }
                }
            }
            if (isAwaitable)
            {
                sb.Append(")");
            }

            return null;
        }

        public override object VisitIfStatement(IfStatement ifStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // An if statement that opens a foreach body gets the same brace wrapper and queued
            // loop-variable assignment as an expression statement.
            bool ifIndent = context.IsForEach;
            if (ifIndent)
            {
                sb.Append("{");
                indent++;
                newLine(sb);
                for (int i = (context.CurrentContextInstructions.Count - 1); i >= 0; i--)
                {
                    ContextInstructions ci = (ContextInstructions)context.CurrentContextInstructions[i];
                    if (ci.StatementType == "BlockStatement")
                    {
                        if (ci.InsertLocation == "first")
                        {
                            sb.Append(ci.ScriptToInsert);
                            newLine(sb);
                        }
                        if (ci.AutomaticRemove)
                        {
                            context.CurrentContextInstructions.Remove(ci);
                        }
                    }
                }

                context.IsForEach = false;
            }

            // A null test writes an empty condition, `if()`.
            sb.Append("if(");
            if (ifStatement.Test != null)
                ifStatement.Test.AcceptVisitor(this, sb);
            sb.Append(")");
            newLine(sb);
            ifStatement.Statements.AcceptVisitor(this, sb);

            // The else part is written only when it contains statements, so an empty else produces
            // no output.
            if (ifStatement.ElseStatements != null && ifStatement.ElseStatements.Statements.Count > 0)
            {
                sb.Append("else ");
                newLine(sb);
                ifStatement.ElseStatements.AcceptVisitor(this, sb);
            }
            // The foreach wrapper is closed after both branches, so the whole if/else sits inside
            // the braces.
            if (ifIndent)
            {
                indent--;
                newLine(sb);
                sb.Append("}");
                newLine(sb);
            }
            return null;
        }
    }
}
