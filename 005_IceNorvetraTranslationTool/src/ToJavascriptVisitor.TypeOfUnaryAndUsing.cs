/*
 * Translates C# syntax nodes into JavaScript text by appending to the StringBuilder passed as each
 * visitor's data argument, and returns null so that all output travels through that builder.
 * Type-of expressions become either a bare built-in name or a Type.GetType call. Casts become
 * Convert calls or charCodeAt. Using directives become Global.Using calls, and using statements
 * become the resource, the body and guarded Dispose calls. The shared context object carries state
 * between visits: recorded using targets, the current class and the current method name. The last
 * two helpers read that state to decide whether a node belongs to the configurator library or must
 * be treated as asynchronous.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DDW;
using DDW.Collections;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Run-time visitor used for converting C# code to JavaScript code. It was created by
    /// extending C## Programmer's DDW Run-time visitor and overriding specific functions
    /// to alter the behavior and produce JavaScript.
    /// </summary>
    partial class ToJavascriptVisitor : DDW.AbstractVisitor
    {
        #region TypeOf

        /// <summary>
        /// Visit and translate TypeOf node.
        /// </summary>
        /// <param name="typeOfExpression">TypeOf node.</param>
        /// <param name="data">StringBuilder object</param>
        /// <returns></returns>
        public override object VisitTypeOfExpression(TypeOfExpression typeOfExpression, object data)
        {
            var sb = (StringBuilder)data;

            // The nullable marker is removed before conversion, so "int?" becomes "int"; Replace
            // drops every '?' in the text, not just the trailing one.
            string typeOf = toSource(typeOfExpression.Expression);

            if (typeOf.EndsWith("?"))
            {
                typeOf = typeOf.Replace("?", "");
            }

            var convTypeOf = rules.Inheritance.ConvertBuiltInType(typeOf);

            switch (convTypeOf)
            {
                // Only this form's name is written as a quoted string inside Type.GetType.
                case "Erp.UI.App.JobEntry.JobEntryForm":
                    convTypeOf = "Type.GetType(\"Erp.UI.App.JobEntry.JobEntryForm\")";
                    break;

                default:
                    switch (convTypeOf)
                    {
                        // Names in this list are appended exactly as the conversion returned them,
                        // with no Type.GetType wrapper.
                        case "System.Double":
                        case "Decimal":
                        case "decimal":
                        case "Int16":
                        case "Int32":
                        case "int":
                        case "System.int":
                        case "System.short":
                        case "System.Boolean":
                        case "System.bool":
                        case "bool":
                        case "global::System.Guid":
                        case "Guid":
                        case "System.Guid":
                        case "System.string":
                        case "System.String":
                        case "string":
                        case "System.DateTime":
                        case "DateTime":
                        case "System.Decimal":
                        case "System.Char":
                        case "Strings":
                            break;
                        case "byte[]":
                            // A byte array type maps to the JavaScript typed array constructor.
                            convTypeOf = "Uint8Array";
                            break;
                        default:
                            // Any other type is passed to Type.GetType as an unquoted expression,
                            // so "Foo.Bar" is emitted as "Type.GetType(Foo.Bar)".
                            convTypeOf = "Type.GetType(" + convTypeOf + ")";
                            break;
                    }
                    break;
            }


            sb.Append(convTypeOf);

            return null;
        }
        #endregion

        #region TypeParameter

        /// <summary>
        /// Visit and translate TypeParameter node.
        /// </summary>
        /// <param name="typeParameter">TypeParameter node.</param>
        /// <param name="data">StringBuilder object</param>
        /// <returns></returns>
        public override object VisitTypeParameter(TypeParameterNode typeParameter, object data)
        {
            // Type parameters produce no output.
            return null;
        }
        #endregion

        #region UnaryExpression
        /// <summary>
        /// Visit and translate UnaryExpression node.
        /// </summary>
        /// <param name="unaryExpression">UnaryExpression node.</param>
        /// <param name="data">StringBuilder object</param>
        public override object VisitUnaryExpression(UnaryExpression unaryExpression, object data)
        {

            var sb = (StringBuilder)data;
            if (unaryExpression is UnaryCastExpression)
            {
                bool isCharCodeAt = false;
                bool closeParen = true;
                UnaryCastExpression u = (UnaryCastExpression)unaryExpression;
                // The cast target is read from the resolved TypeInfo as a qualified name such as
                // "System.Int32", so the comparisons below use qualified names.
                string tpName = ((PrimaryExpression)u.Type).TypeInfo.TypeName;

                if (tpName == "System.Boolean")
                    sb.Append("Convert.ToBoolean(");
                else if (tpName == "System.Int32")
                {
                    // A cast from char to int emits the operand followed by ".charCodeAt(" and
                    // then ")", so "(int)c" becomes "c.charCodeAt()". No Convert call is opened in
                    // this case.
                    if (u != null && u.Child != null && u.Child.TypeInfo != null && u.Child.TypeInfo.TypeName == "System.Char")
                    {
                        isCharCodeAt = true;
                    }
                    else
                    {
                        // For example, "(int)x" becomes "Convert.ToInt32(x)".
                        sb.Append("Convert.ToInt32(");

                    }
                }
                else if (tpName == "System.Decimal")
                    sb.Append("Convert.ToDecimal(");
                else if (tpName == "System.DateTime")
                    sb.Append("Convert.ToDateTime(");
                else if (rules.Inheritance.IsTypeOf(tpName, "System.Array", false) ||
                         rules.Inheritance.IsTypeOf(tpName, "System.Linq.TSource[]", false) ||
                         rules.Inheritance.IsTypeOf(tpName, "System.Dynamic.Utils.T[]", false))
                    sb.Append("Convert.ToArray(");
                else if (tpName == "System.Collections.IList")
                    sb.Append("Convert.ToArrayList(");
                else
                    closeParen = false;


                // The operand is written into the same builder, which places it inside any call
                // opened above. For casts that match none of the listed types, closeParen is
                // false, so only the operand is emitted and the cast disappears.
                unaryExpression.Child.AcceptVisitor(this, data);
                if (isCharCodeAt)
                    sb.Append(".charCodeAt(");

                if (closeParen)
                    sb.Append(")");
            }
            else
            {
                // For non-cast operators, the operator text looked up in unaryStringMap is written
                // in front of the operand.
                sb.Append(unaryStringMap[unaryExpression.Op]);
                unaryExpression.Child.AcceptVisitor(this, data);
            }

            return null;
        }
        #endregion

        #region UsingDirective
        /// <summary>
        /// Visit and translate UsingDirective node.
        /// </summary>
        /// <param name="using">UsingDirective node.</param>
        /// <param name="data">StringBuilder object</param>
        public override object VisitUsingDirective(UsingDirectiveNode @using, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            // Output is written when this target has not been recorded yet, or for every alias
            // directive. The result looks like Global.Using("Target"); or Global.Using("Target",
            // "alias");, with the target rendered inside the quotes.
            if (!context.HasUsingRef(@using.Target) || @using.IsAlias)
            {
                sb.Append("Global.Using(\"");
                @using.Target.AcceptVisitor(this, sb);
                if (@using.IsAlias)
                {
                    string aliasName = @using.AliasName.Identifier;
                    // When the alias name is already taken and the current class is not named
                    // "Launch", a numbered suffix is tried until one is free. For example, if
                    // "Foo" and "Foo_alias1" are both taken, "Foo_alias2" is used, and the mapping
                    // from the original name to the new one is stored in replaceAliasList.
                    if (aliasList.Contains(aliasName) && ((DDW.ConstructedTypeNode)context.CurrentClass).Name.Identifier != "Launch")
                    {
                        int idx = 1;
                        string newAlias = aliasName + "_alias" + idx;
                        while (aliasList.Contains(newAlias))
                        {
                            newAlias = aliasName + "_alias" + ++idx;
                        }
                        replaceAliasList.Add(aliasName, newAlias);
                        aliasName = newAlias;
                    }
                    // The final alias name is recorded so that later directives see it as taken.
                    aliasList.Add(aliasName);
                    sb.Append("\", \"");
                    sb.Append(aliasName);
                }
                sb.Append("\");");
                newLine(sb);

            }
            // The target is recorded even when nothing was emitted, so a later non-alias directive
            // for the same target text is skipped.
            context.AddUsingRef(@using.Target);
            return null;
        }
        #endregion



        #region UsingStatesment

        /// <summary>
        /// Visit and translate UsingStatesment node.
        /// </summary>
        /// <param name="usingDeclaration">UsingStatesment node.</param>
        /// <param name="data">StringBuilder object</param>
        public override object VisitUsingStatement(UsingStatement usingDeclaration, object data)
        {
            var sb = (StringBuilder)data;

            // A resource created with "new" is bound to _using so it can be disposed after the
            // body. Invocations and declarations are emitted as plain statements.
            if (usingDeclaration.Resource is DDW.ObjectCreationExpression)
                sb.Append("var _using=");

            usingDeclaration.Resource.AcceptVisitor(this, sb);
            sb.Append(";");

            newLine(sb);

            // The body statements follow the resource, so any disposal code emitted below lands
            // after the body.
            usingDeclaration.Statements.AcceptVisitor(this, sb);

            // Add call to pop status when using dialog show method.  Otherwize application context will remain on dialog after close
            if (usingDeclaration.Resource is DDW.InvocationExpression && rules.Inheritance.IsTypeOf(usingDeclaration.Resource.TypeInfo.TypeName, "System.IDisposable", false))
            {
                sb.Append("this.PopStatus();");
                newLine(sb);
            }

            if (usingDeclaration.Resource is DDW.ObjectCreationExpression)
            {
                // The guard skips disposal when _using is falsy or has no Dispose member.
                sb.Append("if(_using&&_using.Dispose) _using.Dispose();");
                newLine(sb);
            }
            if (usingDeclaration.Resource is DDW.LocalDeclaration)
            {
                DDW.LocalDeclaration local = (DDW.LocalDeclaration)usingDeclaration.Resource;
                foreach (DDW.Declarator decl in local.Declarators)
                {
                    // Each declarator initialized with "new" gets its own guarded Dispose, unless
                    // the declared type is OpenFileDialog. For example, "using (var f = new
                    // Foo())" ends with "if(f&&f.Dispose) f.Dispose();". Declarators with any
                    // other initializer get no Dispose call.
                    if (decl.Initializer is DDW.ObjectCreationExpression && ((TypeNode)local.Type).GenericIdentifier != "OpenFileDialog")
                    {
                        string outValue = toSource(decl.Identifier);

                        sb.Append("if(" + outValue + "&&" + outValue + ".Dispose) " + outValue + ".Dispose();");
                        newLine(sb);
                    }
                }
            }
            return null;
        }
        #endregion

        #region WhileStatesment

        /// <summary>
        /// Visit and translate WhileStatesment node.
        /// </summary>
        /// <param name="whileStatement">WhileStatesment node.</param>
        /// <param name="data">StringBuilder object</param>
        public override object VisitWhileStatement(WhileStatement whileStatement, object data)
        {
            StringBuilder sb = (StringBuilder)data;

            sb.Append("while(");
            // The loop condition is translated in place between the parentheses.
            whileStatement.Test.AcceptVisitor(this, sb);
            sb.Append(")");

            newLine(sb);

            // An empty body is emitted as an empty block after the header.
            if (whileStatement.Statements.Statements.Count > 0)
            {
                whileStatement.Statements.AcceptVisitor(this, sb);
            }
            else
            {
                sb.Append("{}");
                newLine(sb);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Returns true for either configurator assembly name, or when the current class's full
        /// name starts with "Erp.UI.Cfg.".
        /// </summary>
        private bool isConfiguratorLib()
        {
            return context.AssemblyName == "Erp.Lib.Configurator" ||
                   context.AssemblyName == "Erp.Shared.Lib.Configurator" ||
                   context.CurrentClassFullName.StartsWith("Erp.UI.Cfg.");
        }

        /// <summary>
        /// The checks run in order, and the first match decides the result. Constructors, and
        /// methods named "ctor" or starting with "ctor_", are never async, even when their TypeInfo
        /// flag is set. Next comes the IsAsync flag. Then a method counts as async if
        /// "CurrentClassFullName.methodName" appears in allDialogRefsList, and an invocation counts
        /// as async if its target's full method name appears there, except inside TransactionLoad.
        /// Every other node returns false.
        /// </summary>
        private bool isAsync(BaseNode node)
        {
            bool isAsync = false;

            if (node is ConstructorNode ||
                (context.CurrentMethodName != null && (context.CurrentMethodName == "ctor" || context.CurrentMethodName.StartsWith("ctor_"))))
            {
                isAsync = false;
            }
            else if (node.TypeInfo.IsAsync)
            {
                isAsync = true;
            }
            else if (node is MethodNode)
            {
                MethodNode m = (MethodNode)node;
                string methName = getMethodName(m);
                isAsync = allDialogRefsList.Contains(context.CurrentClassFullName + "." + methName);
            }
            else if (node is InvocationExpression && context.CurrentMethodName != "TransactionLoad")
            {
                InvocationExpression exp = (InvocationExpression)node;
                isAsync = allDialogRefsList.Contains(exp.LeftSide.TypeInfo.FullMethodName);
            }

            return isAsync;
        }
    }


}
