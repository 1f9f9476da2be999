/*
 * Translates C# assignment expressions and `base` member references into JavaScript text,
 * appending it to the StringBuilder passed as the visitor's data argument.
 * VisitAssignmentExpression first renders the value side into a separate buffer. It then picks one
 * output shape from the target's kind and type: a rule-supplied replacement, a set_Item or
 * SetExtendedProperty call, a set_X setter call, an event subscribe/unsubscribe call, a "+="
 * append, or a plain "target=value". It reads and updates shared context state, including control
 * variables, used custom-class variables, dialog references and the IsLeftSideOfAssignment and
 * IsBaseAccessExpression flags. It also reports setter calls to refMgr and, in Validate mode, to
 * rules.VerifyFunction.
 */
namespace Ice.Norvetra.TranslationTool
{
	using System;
	using System.Collections;
	using DDW;

	using System.Reflection;
	using System.Runtime;
	using System.Runtime.CompilerServices;
using System.Text;
using System.Security.Cryptography;

internal partial class ToJavascriptVisitor : AbstractVisitor
    {
        /// <summary>
        /// Renders one assignment and returns null; all output goes to the StringBuilder in data.
        /// Early returns skip the later branches, so their order decides which translation wins.
        /// </summary>
        public override object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data)
        {
            // The data argument must be a StringBuilder, or this cast throws.
            StringBuilder sb = (StringBuilder)data;
            // Parentheses around the target are peeled off, so "(x) = 1" is classified like "x =
            // 1". The unstripped Variable is still what gets registered as a control variable
            // below.
            ExpressionNode left = assignmentExpression.Variable;
            while (left is ParenthesizedExpression)
                left = ((ParenthesizedExpression)left).Expression;

			// rightSb holds the rendered value. For plain "=" it is the right side alone. For
			// "??=" (ColonAssign) it is a null-test conditional. For compound operators it is
			// "target op right", e.g. "total -= 2" gives "total - 2".
			var rightSb = new StringBuilder();

			if(assignmentExpression.Operator ==  TokenID.Assign)
			{
				assignmentExpression.RightSide.AcceptVisitor(this, rightSb);

				// When the value carries a control id and the target is not a property, the target
				// is recorded as a control variable. AssigningControlVariable stays set until it
				// is cleared at the end or before the element-access returns.
				if(assignmentExpression.RightSide.TypeInfo.ControlID != null &&  !left.TypeInfo.IsProperty)
				{
						context.AddControlVariable(assignmentExpression.Variable,assignmentExpression.RightSide.TypeInfo.ControlID );
						context.AssigningControlVariable = true;
				}
			}
			else if(assignmentExpression.Operator == TokenID.ColonAssign)
			{
				// Builds "(x!=null)?x:y" for "x ??= y", visiting the target twice.
				rightSb.Append("(");
				left.AcceptVisitor(this,rightSb);
				rightSb.Append("!=null)?");
				left.AcceptVisitor(this,rightSb);
				rightSb.Append(":");
				assignmentExpression.RightSide.AcceptVisitor(this, rightSb);
            }
            else
            { 
                // Only the operators listed below contribute an operator symbol; any other
                // compound token leaves just the two operands separated by spaces.
                left.AcceptVisitor(this, rightSb);
                rightSb.Append(" ");
                switch (assignmentExpression.Operator)
                {
                    case TokenID.PlusAssign:      rightSb.Append("+");   break;
                    case TokenID.MinusAssign:     rightSb.Append("-");   break;
                    case TokenID.StarAssign:      rightSb.Append("*");   break;
                    case TokenID.DivAssign:       rightSb.Append("/");   break;
                    case TokenID.ModAssign:       rightSb.Append("%");   break;
                    case TokenID.AndAssign:       rightSb.Append("&");   break;
                    case TokenID.OrAssign:        rightSb.Append("|");   break;
                    case TokenID.XOrAssign:       rightSb.Append("^");   break;
                    case TokenID.ShiftLeftAssign: rightSb.Append("<<");  break;
                    case TokenID.SignedShiftRight:rightSb.Append(">>");  break;
                }
                rightSb.Append(" ");
                assignmentExpression.RightSide.AcceptVisitor(this, rightSb);
            }

            // These hold the facts about a property target that later branches need: whether the
            // rules allow setter syntax, the declaring class, the base type, the property name and
            // the assembly.
            bool isPropertySet = false;
            string className = "";
            string baseTypeName = "";
            string propertyName = "";
            string assemblyName = "";

			bool isSearchOptionAssignment = false;
			// In custom code, the variable on the left of "v.Member = ..." is recorded in
			// UsedCustomClassVariables if it is a known global custom-class variable. The list is
			// created on first use and holds each name once.
			if(context.IsCustomCode && left is MemberAccessExpression)
			{
				StringBuilder varName = new StringBuilder();
				((MemberAccessExpression)left).Left.ToSource(varName);
				string varNameStr = varName.ToString();
				if(context.GlobalCustomClassVariables.Contains(varNameStr))
				{
					if(context.UsedCustomClassVariables == null)
					{
						context.UsedCustomClassVariables = new ArrayList();
					}
					if(!context.UsedCustomClassVariables.Contains(varNameStr))
						context.UsedCustomClassVariables.Add(varNameStr);
				}
			}
			// For "obj.Prop = value", the declaring type falls back to the object's own type when
			// TypeInfo gives no declaring type.
			if(left.TypeInfo.IsProperty && left is MemberAccessExpression)
            {
                baseTypeName = ((MemberAccessExpression)left).Left.TypeInfo.TypeName;
                className = ((MemberAccessExpression)left).Right.TypeInfo.DeclaringType;
                assemblyName = ((MemberAccessExpression)left).Right.TypeInfo.MethodAssembly;
                if (className == null)
                    className = baseTypeName;
                if (baseTypeName != null && baseTypeName != "")
                {
                    propertyName = toSource((PrimaryExpression)((MemberAccessExpression)left).Right);
                    isPropertySet = rules.IsPropertySyntax(baseTypeName, propertyName, "set");
                                // When the rules map this setter to replacement text, only that
                                // text is emitted and the rendered value in rightSb is discarded.
                                // This return leaves AssigningControlVariable as set above.
                                string sUFunction = rules.TranslateUnsupportedFunction(baseTypeName,"set_" + propertyName);
                                if (sUFunction != null)
                                {
                                    sb.Append(sUFunction);
                                    return null;
                                }
                                // Marks SearchOptions.SearchMethod targets so that the value is
                                // wrapped in an AlternateSearchMethod further down.
                                if (baseTypeName == "Ice.Lib.Searches.SearchOptions" && propertyName == "SearchMethod")
                                {
                                    isSearchOptionAssignment = true;
                                }
                }
            }
            else if (left.TypeInfo.IsProperty && left is BaseAccessExpression)
            {
                propertyName = toSource((PrimaryExpression)((BaseAccessExpression)left).Expression);
                // For "base.Prop = value", setter syntax is checked against the base type of the
                // class being translated.
                isPropertySet = rules.IsPropertySyntax(rules.Inheritance.GetBaseType(context.CurrentClassFullName), propertyName, "set");
            }
            else if (context.CurrentObjectInitializationType != null && left.TypeInfo.IsProperty && left is IdentifierExpression)
            {
                propertyName = toSource((IdentifierExpression)left);
                isPropertySet = rules.IsPropertySyntax(context.CurrentObjectInitializationType, propertyName, "set");
            }
            if (left is ElementAccessExpression) //check for {left}.set_Item(*first*, {right}) pattern
            {
                ElementAccessExpression elementAccessExpression = (ElementAccessExpression)left;

				// Assignments into a DataColumn's ExtendedProperties collection become calls on
				// the owning DataTable when both the column and the table expression can be found
				// through searchUp.
				if(elementAccessExpression.LeftSide.TypeInfo.TypeName == "System.Data.PropertyCollection" && (toSource(elementAccessExpression.LeftSide).EndsWith("ExtendedProperties")) )
				{
					ExpressionNode exp = searchUp(elementAccessExpression,"System.Data.DataColumn");
					if(exp != null)
					{
						if(exp is ElementAccessExpression)
						{
							ExpressionNode table = searchUp(exp,"System.Data.DataTable");
							if(table != null)
							{
								table.AcceptVisitor(this, sb);
								sb.Append(".SetExtendedProperty(");
								((ElementAccessExpression)exp).Expressions[0].AcceptVisitor(this, sb);
								sb.Append(",");
								elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
								sb.Append(",");
								sb.Append(rightSb);
								sb.Append(")");
								context.AssigningControlVariable = false;
								return null;
							}
							else
							{
								elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
								sb.Append(".set_Item(");
								elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
								sb.Append(",");
								assignmentExpression.RightSide.AcceptVisitor(this, sb);
								sb.Append(")");
								context.AssigningControlVariable = false;
								return null;
							}
						}
						else if(exp is MemberAccessExpression)
						{
							// A column reached by member name passes that name as a string
							// literal. The property key is rendered from the index expression.
							MemberAccessExpression ma = (MemberAccessExpression)exp;
							ExpressionNode table = searchUp(exp,"System.Data.DataTable");
							if(table != null && ma.Right is IdentifierExpression)
							{
								table.AcceptVisitor(this, sb);
								sb.Append(".SetExtendedProperty(\"");
								string name = ((IdentifierExpression)ma.Right).Identifier;
								// A trailing "Column" is dropped, so the identifier
								// CustomerIDColumn becomes the key "CustomerID": length 16 minus 6
								// leaves 10 characters.
								if(name.EndsWith("Column"))
									name = name.Substring(0,name.Length-6);
								sb.Append(name);
								sb.Append("\",");
								elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
								sb.Append(",");
								sb.Append(rightSb);
								sb.Append(")");
								context.AssigningControlVariable = false;
								return null;
							}
							else
							{
								elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
								sb.Append(".set_Item(");
								elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
								sb.Append(",");
								assignmentExpression.RightSide.AcceptVisitor(this, sb);
								sb.Append(")");
								context.AssigningControlVariable = false;
								return null;
							}
						}
						else
						{
							elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
							sb.Append(".set_Item(");
							elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
							sb.Append(",");
							assignmentExpression.RightSide.AcceptVisitor(this, sb);
							sb.Append(")");
							context.AssigningControlVariable = false;
							return null;
						}
					}
					else
					{
						elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
						sb.Append(".set_Item(");
						elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
						sb.Append(",");
						assignmentExpression.RightSide.AcceptVisitor(this, sb);
						sb.Append(")");
						context.AssigningControlVariable = false;
						return null;
					}
				}
				else if((
					   rules.Inheritance.IsTypeOf(elementAccessExpression.LeftSide.TypeInfo.TypeName,"System.Data.DataRowView")
					|| rules.Inheritance.IsTypeOf(elementAccessExpression.LeftSide.TypeInfo.TypeName,"System.Data.DataRow")
					|| rules.Inheritance.IsTypeOf(elementAccessExpression.LeftSide.TypeInfo.TypeName,"System.Collections.Hashtable")
						))
				{
					if(elementAccessExpression.LeftSide.TypeInfo.TypeName != elementAccessExpression.TypeInfo.TypeName)
					{
							if(isAsync(elementAccessExpression))
							{
								// The await keyword is emitted only inside a comment, so the
								// generated call is not awaited.
								sb.Append("/*await*/ ");
							}
						//changed to handle inlined used: mydataview["row"] = someRow;
						elementAccessExpression.LeftSide.AcceptVisitor(this, sb);
						sb.Append(".set_Item(");
						elementAccessExpression.Expressions[0].AcceptVisitor(this, sb);
						sb.Append(",");
						// rightSb is preferred so that compound operators keep their "target op
						// right" form; the raw right side is used only when rightSb came out
						// empty.
						if(rightSb.Length > 0)
							sb.Append(rightSb);
						else
							assignmentExpression.RightSide.AcceptVisitor(this, sb);
						sb.Append(")");
						context.AssigningControlVariable = false;
						return null;
					}
				}
			}

			// doAssign ends up false only where no specific form was written, which triggers the
			// plain "target=value" fallback near the end.
			bool doAssign = true;
			//logic to assign alternateSearch. 
			if(isSearchOptionAssignment && assignmentExpression.RightSide is MemberAccessExpression)
			{

				// The flag is raised only while the target is visited so that it renders in
				// assignment-target form.
				context.IsLeftSideOfAssignment = true;
					left.AcceptVisitor(this, sb);
				context.IsLeftSideOfAssignment = false;

				sb.Append("=");
				var methodSb = new StringBuilder();

				assignmentExpression.RightSide.AcceptVisitor(this, methodSb);
				string searchMethodName = methodSb.ToString();
				string classStr = "";
				// The class part is everything before the last dot. "Search.Run" gives "new
				// AlternateSearchMethod(Search.Run,Search)", and "Run" gives "new
				// AlternateSearchMethod(Run)".
				if(searchMethodName.Contains("."))
				{
					classStr = "," + searchMethodName.Substring(0,searchMethodName.LastIndexOf('.'));
				}
                sb.Append("new AlternateSearchMethod(" + searchMethodName + classStr + ")");
				doAssign = true;
			}
			else
			{
			//changed for bug fix in Expression (ice-21820)...
			if (isPropertySet && left is MemberAccessExpression &&
				!(assignmentExpression.Operator == TokenID.PlusAssign && assignmentExpression.RightSide is ObjectCreationExpression ))
			{
					// In Validate build mode, each setter use is reported with its source position
					// so the rules can check that the function is allowed.
					if((int)context.CurrentBuildMode == (int)NorvetraCompileMode.Validate)
					{
						rules.VerifyFunction(assemblyName, className, "set_" + propertyName, context.AssemblyName, context.CurrentClassFullName, context.CurrentMethodName, false, context.CurrentFilePath, assignmentExpression.RelatedToken.Line, assignmentExpression.RelatedToken.Col);
					}
                MemberAccessExpression member = (MemberAccessExpression)left;
                // Both checks compare the immediate base type returned by Inheritance.GetBaseType,
                // not the full inheritance chain.
                if (rules.Inheritance.GetBaseType(member.Left.TypeInfo.TypeName) == "System.Data.DataRowView" ||
                    rules.Inheritance.GetBaseType(member.Left.TypeInfo.TypeName) == "System.Data.DataRow")
                {                    
					if(toSource(member.Right) != "ItemArray") //CR: 131427 if accessing ItemArrray property use property setter instead of setItem
					{
                            if (isAsync(left as MemberAccessExpression))
                            {
                                sb.Append("/*await*/ ");
                            }
                        // A data-row column written as a member becomes a keyed write: row.Amount
                        // = v gives row.set_Item("Amount",v).
                        member.Left.AcceptVisitor(this, sb);
                        sb.Append(".");
                        sb.Append("set_Item(\"");
                        member.Right.AcceptVisitor(this, sb);
                        sb.Append("\",");
                        sb.Append(rightSb);
                        sb.Append(")");
                    }
                    else
                    {
                            if (isAsync(left as MemberAccessExpression))
                            {
                                sb.Append("/*await*/ ");
                            }
                        ((MemberAccessExpression)left).Left.AcceptVisitor(this, sb);
                        sb.Append(".");
                        sb.Append("set_");
                        ((MemberAccessExpression)left).Right.AcceptVisitor(this, sb);
                        sb.Append("(");
                        sb.Append(rightSb);
                        sb.Append(")");
                    }
                }
                else
                {
                        if (isAsync(left as MemberAccessExpression))
                        {
                            sb.Append("/*await*/ ");
                        }
                    ((MemberAccessExpression)left).Left.AcceptVisitor(this, sb);
					sb.Append(".");
					sb.Append("set_");
					((MemberAccessExpression)left).Right.AcceptVisitor(this, sb);
					sb.Append("(");
					sb.Append(rightSb);
					sb.Append(")");
                }
				// The setter is registered with the reference manager under the target object's
				// type name plus ".set_" + property, together with that type's assembly.
				refMgr.VisitInvocation(((MemberAccessExpression)left).Left.TypeInfo.TypeName + ".set_" + toSource((PrimaryExpression)((MemberAccessExpression)left).Right) , ((MemberAccessExpression)left).Left.TypeInfo.AssemblyName);
			}
			else if(isPropertySet && left is BaseAccessExpression)
			{
				if(((BaseAccessExpression)left).Expression is MemberAccessExpression)
				{
					// The setter call is built in its own buffer so its text can be tested before
					// the prototype prefix is decided.
					var paSb = new StringBuilder();
					((MemberAccessExpression)((BaseAccessExpression)left).Expression).Left.AcceptVisitor(this, paSb);
					paSb.Append(".");
					paSb.Append("set_");
					((MemberAccessExpression)((BaseAccessExpression)left).Expression).Right.AcceptVisitor(this, paSb);
					paSb.Append("(");
					paSb.Append(rightSb);
					paSb.Append(")");
					// Calls that start with Global.BindingEngine.Controls are emitted without the
					// current web object's prototype prefix.
					if(!paSb.ToString().StartsWith("Global.BindingEngine.Controls"))
					{
						sb.Append(context.CurrentWebObject);
						sb.Append(".prototype.");
					}
					sb.Append(paSb);
				}
				else
				{
					sb.Append(context.CurrentWebObject);
					sb.Append(".prototype");

					// IsBaseAccessExpression is raised only around this branch's output and
					// cleared right after.
					context.IsBaseAccessExpression = true;
					
					if(((BaseAccessExpression)left).Expression != null)
					{
						sb.Append(".set_");
						sb.Append(toSource((PrimaryExpression)(((BaseAccessExpression)left).Expression)));
						// "base.Count = 3" becomes "W.prototype.set_Count.call(this,3)", where W
						// is context.CurrentWebObject.
						sb.Append(".call(this,");
						sb.Append(rightSb);
						sb.Append(")");
					}

					context.IsBaseAccessExpression = false;
				}
			}
			else if(left.TypeInfo.IsProperty && left.TypeInfo.IsClassMember)
			{
            		if (isAsync(left))
            		{
                        sb.Append("/*await*/ ");
                    }
                // Properties of the class being translated are set through this, so "Count = 5"
                // gives this.set_Count(5) and records the setter for the current class and
                // assembly.
                sb.Append("this.set_");
				sb.Append(toSource((PrimaryExpression)left));
				sb.Append("(");
				sb.Append(rightSb);
				sb.Append(")");
				refMgr.VisitInvocation(context.CurrentClassFullName  + ".set_" + toSource((PrimaryExpression)left), context.AssemblyName );
			}
			else if(context.CurrentObjectInitializationType != null && isPropertySet)
			{
				// Inside an object initializer the setter is written without a receiver, e.g.
				// set_Text(v).
				sb.Append("set_");
				sb.Append(toSource((PrimaryExpression)left));
				sb.Append("(");
				sb.Append(rightSb);
				sb.Append(")");
			}
			else if((assignmentExpression.Operator == TokenID.PlusAssign) && assignmentExpression.RightSide is ObjectCreationExpression)
            {
				// "evt += new Handler(OnClick)" becomes evt.subscribe(OnClick,this,true), using
				// only the first constructor argument.
				ObjectCreationExpression expression = (ObjectCreationExpression)assignmentExpression.RightSide;
				left.AcceptVisitor(this, sb);
				sb.Append(".subscribe(");
				expression.ArgumentList[0].Expression.AcceptVisitor(this, sb);
				sb.Append(",this,true)");
            }
			else if((assignmentExpression.Operator == TokenID.PlusAssign) && (assignmentExpression.RightSide is IdentifierExpression) &&
				(rules.Inheritance.IsTypeOf(assignmentExpression.RightSide.TypeInfo.TypeName,"System.Delegate") ||
					(assignmentExpression.RightSide.TypeInfo.IsMethod && assignmentExpression.RightSide.TypeInfo.IsClassMember)))
			{
					left.AcceptVisitor(this, sb);
					sb.Append(".subscribe(");
					// The handler name is visited with IsLeftSideOfAssignment raised, the same
					// mode used when rendering assignment targets.
					context.IsLeftSideOfAssignment = true;
					assignmentExpression.RightSide.AcceptVisitor(this, sb);
					context.IsLeftSideOfAssignment = false;
					sb.Append(",this,true)");
			}
			else if((assignmentExpression.Operator == TokenID.MinusAssign) && assignmentExpression.RightSide is ObjectCreationExpression)
			{
				// "evt -= new Handler(OnClick)" becomes evt.unsubscribe(OnClick,this) and passes
				// no third argument.
				ObjectCreationExpression expression = (ObjectCreationExpression)assignmentExpression.RightSide;
				left.AcceptVisitor(this, sb);
				sb.Append(".unsubscribe(");
				expression.ArgumentList[0].Expression.AcceptVisitor(this, sb);
				sb.Append(",this)");
			}
			else if((assignmentExpression.Operator == TokenID.PlusAssign) && assignmentExpression.RightSide is AnonymousMethodNode)
			{
				// An anonymous method is inlined as a JavaScript function with the same parameter
				// names, e.g. evt.subscribe( function(s,e){...},this,true).
				AnonymousMethodNode method = (AnonymousMethodNode)assignmentExpression.RightSide;
				left.AcceptVisitor(this, sb);
				sb.Append(".subscribe( function(");
				if(method.Parameters != null)
				{
					string seperator = "";
					foreach(ParamDeclNode param in method.Parameters)
					{
						sb.Append(seperator);
						sb.Append(param.Name);
						seperator = ",";
					}
				}
				sb.Append(")");
				method.StatementBlock.AcceptVisitor(this, sb);
				sb.Append(",this,true)");
			}
				else if((assignmentExpression.Operator == TokenID.PlusAssign) && (assignmentExpression.RightSide is MemberAccessExpression))
			{
				// doAssign is reset to true only when a matching method is found. Otherwise
				// control falls back to "evt=evt + obj.Handler" through the plain-assignment path.
				doAssign = false;
					MemberAccessExpression expression = assignmentExpression.RightSide as MemberAccessExpression;
					if(expression != null)
					{
						// we need to figure out what our current class is implementing....
						string eventName = ((IdentifierExpression)expression.Right).Identifier;
                string paramList = "";
                string sp="";
                // CurrentClassMethods maps a method name to a Hashtable of its overloads. Only the
                // first entry the enumerator yields is used to build the wrapper's parameter list.
                if(context.CurrentClassMethods.Contains(eventName))
                {
                    Hashtable overloadMethods = context.CurrentClassMethods[eventName] as Hashtable;
                    if(overloadMethods != null)
                    {
                        IDictionaryEnumerator methodEnum = overloadMethods.GetEnumerator();
                        MethodNode method = null;
                        while(methodEnum.MoveNext())
							{
                            method = methodEnum.Value as MethodNode;
                            break;
                        }
                        if(method != null)
						{
                            foreach(ParamDeclNode pd in method.Params)
							{
                                paramList = paramList + sp + pd.Name;
                                sp = ",";
                            }
                            // The result is evt.subscribe(
                            // function(s,e){obj.Handler(s,e);},this,true), forwarding every
                            // wrapper parameter to the handler.
                            left.AcceptVisitor(this, sb);
                            sb.Append(".subscribe( function(");
                            sb.Append(paramList);
                            sb.Append("){");
                            expression.AcceptVisitor(this, sb);
                            sb.Append("(");
                            sb.Append(paramList);
                            sb.Append(");},this,true)");
                            doAssign = true;
                    }
                }
            }
					}
				}
				else if(assignmentExpression.Operator == TokenID.PlusAssign && Context.IsCustomCode && assignmentExpression.RightSide is IdentifierExpression && !AssignmentExpression.isAppendExpression(assignmentExpression))
				{
					// In custom code, a bare handler name is always wrapped, even when no matching
					// method is found. In that case the parameter list is empty, giving
					// evt.subscribe( function(){Handler();},this,true).
					IdentifierExpression idex = (IdentifierExpression)assignmentExpression.RightSide;
					// we need to figure out what our current class is implementing....
					string eventName = idex.Identifier;
					string paramList = "";
					string sp="";
					if(context.CurrentClassMethods.Contains(eventName))
					{
						Hashtable overloadMethods = context.CurrentClassMethods[eventName] as Hashtable;
						if(overloadMethods != null)
						{
							IDictionaryEnumerator methodEnum = overloadMethods.GetEnumerator();
							MethodNode method = null;
							while(methodEnum.MoveNext())
							{
								method = methodEnum.Value as MethodNode;
								break;
							}
							if(method != null)
							{
								foreach(ParamDeclNode pd in method.Params)
								{
									paramList = paramList + sp + pd.Name;
									sp = ",";
								}
							}
						}
					}
					left.AcceptVisitor(this, sb);
					sb.Append(".subscribe( function(");
					sb.Append(paramList);
					sb.Append("){");
					idex.AcceptVisitor(this, sb);
					sb.Append("(");
					sb.Append(paramList);
					sb.Append(");},this,true)");
				}
				else if(assignmentExpression.Operator == TokenID.PlusAssign && AssignmentExpression.isAppendExpression(assignmentExpression))
				{
					// The operator between the target and the right side is written as "+=". For
					// example, "s + t" becomes "s += t".
					var appendSb = new StringBuilder();
					// The target is rendered without raising IsLeftSideOfAssignment, unlike the
					// plain-assignment fallback.
					left.AcceptVisitor(this, appendSb);
					appendSb.Append(" += ");
					assignmentExpression.RightSide.AcceptVisitor(this, appendSb);
					sb.Append(appendSb);
				}
				else if(assignmentExpression.Operator == TokenID.ColonAssign)
			{
				// Only the conditional built earlier is emitted, e.g. "(x!=null)?x:y", with no
				// assignment to the target.
				sb.Append(rightSb);
			}
				else
					doAssign= false;
			}
			// The fallback writes "target=value" using rightSb, so "x += 1" on a plain variable
			// becomes "x=x + 1".
			if(!doAssign)
			{
				context.IsLeftSideOfAssignment = true;
					left.AcceptVisitor(this, sb);
				context.IsLeftSideOfAssignment = false;
                sb.Append("=");
				sb.Append(rightSb);
            }
            // Writes to a field or property of a different form's type are recorded as dialog
            // references. The member's type name is also passed along when it is a DataSet type.
            if (left is MemberAccessExpression)
            {
                string leftTypeName = ((MemberAccessExpression)left).Left.TypeInfo.TypeName;
                string ownerAssembly = ((MemberAccessExpression)left).Left.TypeInfo.AssemblyName;
                if (leftTypeName != null && leftTypeName != "" &&
                    rules.IsForm(leftTypeName) && leftTypeName != context.CurrentClassFullName)
                {
                    string dataView = null;
                    if (rules.Inheritance.IsTypeOf(((MemberAccessExpression)left).Right.TypeInfo.TypeName, "System.Data.DataSet"))
                    {
                        dataView = ((MemberAccessExpression)left).Right.TypeInfo.TypeName;
                    }
                    string nodeName = toSource((PrimaryExpression)(((MemberAccessExpression)left).Right));
                    if (left.TypeInfo.IsProperty)
                        context.AddDialogReference(leftTypeName, ownerAssembly, "property", nodeName, false, dataView);
                    else
                        context.AddDialogReference(leftTypeName, ownerAssembly, "field", nodeName, false, dataView);
                }
            }
			// Clearing the flag here keeps a control-variable assignment from affecting the next
			// expression visited.
			context.AssigningControlVariable = false;

            return null;

        }

				/// <summary>
				/// Renders a base access into the data StringBuilder and returns null. Nothing is
				/// written when the accessed expression is null.
				/// </summary>
				public override object VisitBaseReferenceExpression(BaseAccessExpression baseAccessExpression, object data)
				{ 
					StringBuilder sb = (StringBuilder)data;
					string exp = "";
					// A base access to a non-method identifier, or to one without a full method
					// name, is rendered on this. Everything else goes through the current web
					// object's prototype.
					if(baseAccessExpression.Expression is IdentifierExpression && 
						(!baseAccessExpression.Expression.TypeInfo.IsMethod || baseAccessExpression.Expression.TypeInfo.FullMethodName == null))
					{
						exp = "this";
					}
					else
						exp = context.CurrentWebObject + ".prototype";
			
					// The flag is raised while the inner expression is visited and lowered
					// afterwards.
					context.IsBaseAccessExpression = true;
					if(baseAccessExpression.Expression != null)
					{
						exp = exp +  ".";
						var expSb = new StringBuilder();
						baseAccessExpression.Expression.AcceptVisitor(this, expSb);
						string str = expSb.ToString();
						// A leading "this." from the inner rendering is dropped, so that the
						// prefix chosen above is not doubled.
						if(str.StartsWith("this."))
						{
							str = str.Substring(5);
						}
						// Binding-engine control paths are written as-is when the prefix would
						// only be "this.".
						if(str.StartsWith("Global.BindingEngine.Controls") && exp == ("this."))
						{
							exp="";
						}
						if(str.StartsWith("({_call") && (baseAccessExpression.Expression is InvocationExpression))
						{
							var invEx = baseAccessExpression.Expression as InvocationExpression;
							if(invEx.LeftSide is IdentifierExpression)
							{
								var ex = (IdentifierExpression)invEx.LeftSide;
								string id = ex.Identifier;
								// For a rendered call whose text starts with "({_call", the prefix
								// is inserted before every occurrence of the callee's name instead
								// of at the front. With callee Foo and prefix "W.prototype.", each
								// Foo becomes W.prototype.Foo.
								str = str.Replace(id, exp + id );
								exp="";
							}
						}
						if(exp != "")
							sb.Append(exp);
						sb.Append(str);
					}
			
					context.IsBaseAccessExpression = false;
            return null;
        }
    }
    
}
