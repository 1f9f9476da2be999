/*
 * Turns parsed C# literals, default expressions, property accessors, anonymous methods, array
 * creation and one assembly attribute into JavaScript text, appending it to the StringBuilder
 * passed as the visitor's data argument. Each visit method returns null, so the output is the side
 * effect on that builder. Accessor output depends on context values (current class name, property
 * name and type) that must already be set before VisitAccessorNode runs, and it also sets
 * context.CurrentMethodName and records the accessor with the reference manager. An anonymous
 * method's body is rendered into its own builder first, so its text can be checked for an await
 * marker before the function header is written.
 */
using DDW;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Ice.Norvetra.TranslationTool
{
    internal partial class ToJavascriptVisitor : AbstractVisitor
    {
        #region Primitive
        public override object VisitRealPrimitive(RealPrimitive realPrimitive, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // InvariantCulture keeps the decimal separator as a dot on every machine, so 1.5 is
            // written as "1.5" and never as "1,5", which JavaScript would not parse as one number.
            sb.Append(Convert.ToString(realPrimitive.Value, CultureInfo.InvariantCulture));
            return null;
        }

        public override object VisitStringPrimitive(StringPrimitive stringPrimitive, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // A null string value writes nothing at all, not even an empty pair of quotes.
            if (stringPrimitive.Value != null)
            {
                sb.Append("\"");
                string str = stringPrimitive.Value;

                for (int i = 0; i < str.Length; i++)
                {
                    char c = str[i];

                    if (c == '"')
                    {
                        sb.Append("\\\"");
                        continue;
                    }

                    if (c == '\\')
                    {
                        sb.Append("\\\\");
                        continue;
                    }

                    int code = c;
                    if (code < 32 || code > 127)
                    {
                        // X04 pads to four uppercase hex digits; because a C# char is one UTF-16
                        // unit, each half of a surrogate pair gets its own escape, and JavaScript
                        // reads the two halves back as one character.
                        sb.AppendFormat("\\u{0:X04}", code);
                    }
                    else
                    {
                        sb.Append(c);
                    }
                }
                sb.Append("\"");
                return null;
            }
        
            return null;
        }

        public override object VisitVoidPrimitive(VoidPrimitive voidPrimitive, object data)
        {

            StringBuilder sb = (StringBuilder)data;
            sb.Append("void");

            return null;
        }
        #endregion

        #region Expression
        public override object VisitDefaultValueExpression(DefaultConstantExpression defaultConstantExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            // The result looks like Global.GetDefaultForType('T'), where T is the source type name
            // after conversion by the inheritance rules.
            sb.Append("Global.GetDefaultForType('");
            StringBuilder typeSb = new StringBuilder();
            defaultConstantExpression.Type.ToSource(typeSb);
            sb.Append((rules.Inheritance.ConvertBuiltInType(typeSb.ToString())));
            sb.Append("')");
        
            return null;
        }
        #endregion

        public override object VisitAccessorNode(AccessorNode accessorNode, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            TypeInformation parentTypeInfo = accessorNode.TypeInfo;

            // For a getter of property Name this sets "get_Name".
            context.CurrentMethodName = accessorNode.Kind + "_" + context.CurrentPropertyName;

            if (accessorNode.Kind == "get")
            {
                // to handle interfaces, the prototype first gets a default value for the property
                if (accessorNode.IsAbstractOrInterface)
                {
                    // Abstract and interface getters first seed a prototype field with the
                    // property's own name. The default depends on the type: false for bool, 0 for
                    // int, long or decimal, a fixed date for DateTime, Guid.Empty for Guid, and
                    // null for anything else. The generated accessors below read and write that
                    // same field.
                    string type = context.CurrentPropertyType;
                    sb.Append(context.CurrentClassGenName + ".prototype." + context.CurrentPropertyName + "=");
                    if (type == "bool")
                        sb.Append("false");
                    else if (type == "int" || type == "long" || type == "decimal")
                        sb.Append("0");
                    else if (type == "DateTime")
                        sb.Append(@"Convert.ToDateTime(""1900-01-01T00:00:00"")");
                    else if (type == "Guid")
                        sb.Append("Guid.Empty");
                    else
                        sb.Append("null");
                    sb.Append(";");
                    newLine(sb);
                }

                sb.Append(context.CurrentClassGenName);
                // Members of static types are attached to the generated class name itself, e.g.
                // Foo.get_Name, while all other members go on Foo.prototype.get_Name.
                if (parentTypeInfo.IsStatic)
                {
                    sb.Append(".get_");
                }
                else
                {
                    sb.Append(".prototype.get_");
                }
                sb.Append(context.CurrentPropertyName);
                sb.Append("=");

                // Async accessors are marked only by this comment in the output; the function
                // itself stays a plain function.
                if (isAsync(accessorNode))
                    sb.Append("/*async*/ ");

                sb.Append("function()");
                newLine(sb);
                // Abstract and interface accessors have no statement block, so a body is made up
                // here that returns the seeded field.
                if (accessorNode.IsAbstractOrInterface)
                {
                    sb.Append("{");
                    indent++;
                    newLine(sb);
                    sb.Append("return this.");
                    sb.Append(context.CurrentPropertyName);
                    sb.Append(";");
                    indent--;
                    newLine(sb);
                    sb.Append("}");
                    newLine(sb);
                }
                // Registers get_Name on the current class with the reference manager.
                refMgr.VisitMethod(context.CurrentClassFullName, "get_" + context.CurrentPropertyName);
            }
            else //its a setter
            {
                sb.Append(context.CurrentClassGenName);
                if (parentTypeInfo.IsStatic)
                {
                    sb.Append(".set_");
                }
                else
                {
                    sb.Append(".prototype.set_");
                }
                sb.Append(context.CurrentPropertyName);
                sb.Append("=");

                if (isAsync(accessorNode))
                    sb.Append("/*async*/ ");

                sb.Append("function(value)");
                newLine(sb);
                if (accessorNode.IsAbstractOrInterface)
                {
                    sb.Append("{");
                    indent++;
                    newLine(sb);
                    sb.Append("this.");
                    sb.Append(context.CurrentPropertyName);
                    sb.Append("=value;");
                    indent--;
                    newLine(sb);
                    sb.Append("}");
                    newLine(sb);
                }
                refMgr.VisitMethod(context.CurrentClassFullName, "set_" + context.CurrentPropertyName);
            }

            // for interfaces, there is no code to resolve
            if (!accessorNode.IsAbstractOrInterface)
            {
                accessorNode.StatementBlock.AcceptVisitor(this, sb);
            }
            return null;
        }

        public override object VisitAnonymousMethodExpression(AnonymousMethodNode anonymousMethodExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            StringBuilder bodySb = new StringBuilder();

            anonymousMethodExpression.StatementBlock.AcceptVisitor(this, bodySb);
            // new Delegate(functionBody)

            sb.Append("new Delegate(");
            if (bodySb.ToString().Contains("/*await*/"))
                sb.Append("/*async*/ ");
            sb.Append("function(");
            // Parameters are written as bare names joined by commas, so (int a, string b) becomes
            // (a,b); a null list gives ().
            if (anonymousMethodExpression.Parameters != null)
            {
                string delimiter = "";
                foreach (ParamDeclNode param in anonymousMethodExpression.Parameters)
                {
                    sb.Append(delimiter);
                    sb.Append(param.Name);
                    delimiter = ",";
                }
            }
            sb.Append(")");

            // The body text follows the parameter list directly, and the enclosing this is passed
            // as the second Delegate argument, giving new Delegate(function(a,b)...,this).
            sb.Append(bodySb);
            sb.Append(",this)");

            return null;
        }

        public override object VisitArrayCreateExpression(ArrayCreationExpression arrayCreateExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;


            // Without an initializer any size is dropped and an empty literal is written, so new
            // int[5] becomes [].
            if (arrayCreateExpression.Initializer != null) // regular array initializer
            {
                arrayCreateExpression.Initializer.AcceptVisitor(this, sb);
            }
            else
            {
                sb.Append("[]");
            }
            return null;
        }

        public override object VisitArrayInitializerExpression(ArrayInitializerExpression arrayInitializerExpression, object data)
        {
            StringBuilder sb = (StringBuilder)data;
            sb.Append("[");
            // The elements go between the brackets, so { 1, 2 } becomes [1,2] once
            // VisitExpressionList has written them.
            VisitExpressionList(arrayInitializerExpression.Expressions, sb);
            sb.Append("]");
            return null;
        }

        public override object VisitAttribute(AttributeNode attribute, object data)
        {
            // Only the AppControlPublisher attribute produces output; every other attribute writes
            // nothing.
            if (IsAppControlPublisherAttribute(attribute.Name.QualifiedIdentifier))
            {
                StringBuilder sb = (StringBuilder)data;

                sb.Append("Global.AddAssemblyCustomAttribute('"+ context.AssemblyName +"',new AppControlPublisher(");
                string separator = "";
                foreach (AttributeArgumentNode attributeArgument in attribute.Arguments)
                {
                    sb.Append(separator);
                    // Each argument is visited with the same builder, and whatever the visit
                    // returns is appended as well; a null return adds nothing.
                    sb.Append(attributeArgument.AcceptVisitor(this, data));
                    separator = ",";
                }
                // The call ends with a raw platform newline instead of the newLine helper used
                // elsewhere.
                sb.Append("));" + Environment.NewLine);
            }

            return null;  // not interested
        }

        private static bool IsAppControlPublisherAttribute(string identifier)
        {
            // Both the short and the Attribute-suffixed name are accepted, but only in fully
            // qualified form.
            return identifier == "Ice.Lib.Framework.UIApp.AppControlPublisher" || identifier == "Ice.Lib.Framework.UIApp.AppControlPublisherAttribute";
        }

    }
}
