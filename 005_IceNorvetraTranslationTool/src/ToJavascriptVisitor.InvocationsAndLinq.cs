using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DDW;
using DDW.Collections;

namespace Ice.Norvetra.TranslationTool
{
	internal partial class ToJavascriptVisitor : DDW.AbstractVisitor 
	{
		#region Invocations

		public override object VisitInvocationExpression(InvocationExpression invocationExpression, object data)
		{
			StringBuilder strTemp = (StringBuilder) data;
			StringBuilder sb = new StringBuilder();

			bool alreadyHandled = false;
			bool alreadyHandled2 = false;

			if (invocationExpression.LeftSide is MemberAccessExpression)
			{
				MemberAccessExpression MemberAcc = (MemberAccessExpression) invocationExpression.LeftSide;
				string leftSideType = MemberAcc.Left.TypeInfo.TypeName; 

				// maps unsupported methods to function calls - see rules.xml, section <UnsupportedFunctions>
				if (leftSideType!=null)
				{
					// A rule match replaces the whole call, arguments included.
					string fncCall = rules.TranslateUnsupportedFunction(leftSideType, this.toSource(MemberAcc.Right));
					if (fncCall != null)
					{
						strTemp.Append(fncCall);
						return null;
					}
					// handle System.Enum's LITTLE methods
					if (leftSideType!="System.Enum" && rules.Inheritance.IsTypeOf(leftSideType, "System.Enum", false))
					{
						sb.Append("Enum.");
						MemberAcc.Right.AcceptVisitor(this, sb);
						alreadyHandled = true;

						// pass the system type along as the first parameter
						ArgumentNode newArg = new ArgumentNode();
						newArg.Expression = MemberAcc.Left;
						invocationExpression.ArgumentList.Insert(0, newArg);

						string fullMethodName = MemberAcc.Right.TypeInfo.FullMethodName; 
						if (fullMethodName!=null && fullMethodName.EndsWith("ToString"))
						{
							// pass along the name of the enum as the second argument of ToString
							// so it can be fabricated as a string constant, rather than evaluation
							// of the member (which is what happens by default, and not what we want)
							string enumTypeName = leftSideType.Substring(leftSideType.LastIndexOf('.')+1);
							IdentifierExpression enumIdentifier = new IdentifierExpression(enumTypeName);
							ArgumentNode secondArg = new ArgumentNode();
							secondArg.Expression = enumIdentifier;
							invocationExpression.ArgumentList.Add(secondArg);
						}
					}
					// handle System.Array's LOTS of methods 
					else if (rules.Inheritance.IsTypeOf(leftSideType, "System.Array", false) || rules.Inheritance.IsTypeOf(leftSideType, "System.Linq.TSource[]", false) || rules.Inheritance.IsTypeOf(leftSideType, "System.Dynamic.Utils.T[]", false) || (MemberAcc.Left.TypeInfo.TypeName == "System.Collections.Generic.IEnumerable`1" && MemberAcc.Left.TypeInfo.GenericType1 != null && MemberAcc.Left.TypeInfo.GenericType1.TypeName == "DynamicCriteriaPromptDefinition"))
					{
						sb.Append("Array.");
						MemberAcc.Right.AcceptVisitor(this, sb);
						alreadyHandled2 = true;

						// The collection becomes the first argument unless the call is already
						// static on Array, or the method is IndexOf.
						if (MemberAcc.Right is IdentifierExpression && this.toSource(MemberAcc.Left) != "Array" && ((IdentifierExpression) MemberAcc.Right).Identifier != "IndexOf")
						{
							// pass the ExpressionNode along as the first parameter
							ArgumentNode newArg = new ArgumentNode();
							newArg.Expression = MemberAcc.Left;
							invocationExpression.ArgumentList.Insert(0, newArg);
						}
					}
				}
			}

			bool callBaseMethod = false;
			if (!alreadyHandled && !alreadyHandled2)
			{
				context.SkipArgs = false;
				// The await marker is written before the callee so the out/ref wrapper and lambdas
				// can detect it and mark their function async.
				if (isAsync(invocationExpression))
				{
					sb.Append("/*await*/ ");
				}

				invocationExpression.LeftSide.AcceptVisitor(this, sb);
                if (invocationExpression.TypeInfo.AddAsyncUnderscore)
                    sb.Append("/*_*/");
				string method = invocationExpression.LeftSide.TypeInfo.FullMethodName;

				if (method != null)
				{
					string methodName = method.Substring(method.LastIndexOf('.') + 1);

					// An overloaded call on this whose argument signature is not declared in the
					// current class is taken to target an inherited overload, and is redirected to
					// the base type's prototype.
					if (invocationExpression.LeftSide.TypeInfo.IsOverloaded &&
						invocationExpression.TypeInfo.OverloadArgs != null &&
						!invocationExpression.LeftSide.TypeInfo.FullMethodName.EndsWith("ToString") &&
						sb.ToString() == "this." + methodName &&
						context.CurrentClassMethods != null &&
						context.CurrentClassMethods.Contains(methodName) &&
						!((Hashtable)context.CurrentClassMethods[methodName]).Contains(invocationExpression.TypeInfo.OverloadArgs))
					{
						string baseType = rules.Inheritance.GetBaseType(context.CurrentClassFullName);
						// With no base type the call stays on this unchanged.
						if (baseType.Length > 0)
						{
							callBaseMethod = true;
							// The builder is replaced outright, dropping the "this." text written
							// by the left side; the receiver is passed later as the first argument
							// of .call.
							sb = new StringBuilder(baseType.Substring(baseType.LastIndexOf('.') + 1) + ".prototype." + methodName);
						}
					}
				}

				// SkipArgs is cleared before the left side is visited, so only that visit can set
				// it; when it is set, the callee is written without an argument list.
				if (context.SkipArgs)
				{
					strTemp.Append(sb);
					refMgr.VisitInvocation(invocationExpression.LeftSide.TypeInfo.FullMethodName, invocationExpression.LeftSide.TypeInfo.MethodAssembly);
					context.SkipArgs = false;
					return null;					
				}			
			}

			if (invocationExpression.LeftSide is BaseAccessExpression || callBaseMethod) 
			{
				sb.Append(".call");
			}
			else if (rules.Inheritance.IsTypeOf(invocationExpression.LeftSide.TypeInfo.TypeName, "System.Delegate", false) &&
				invocationExpression.LeftSide.TypeInfo.TypeName != "Ice.Lib.Framework.ProcessCallerCallBack" && 
				!invocationExpression.LeftSide.TypeInfo.TypeName.StartsWith("System.Action") &&
				!invocationExpression.LeftSide.TypeInfo.TypeName.StartsWith("System.Func"))
			{
				// The only argument on invoking a delegate is the array of parameters!!!
				if (isEvent(invocationExpression.LeftSide.TypeInfo.TypeName) || sb.ToString().StartsWith("this."))
				{
					sb.Append(".fire");
                    if (invocationExpression.TypeInfo.IsAsync)
                        sb.Append("/*_*/");
                }
			}			
			
			ArrayList outParameters = new ArrayList();

			sb.Append("(");
			string comma = "";
			// Base calls and redirected overloads use Function.call, so the current object must be
			// the first argument.
			if (invocationExpression.LeftSide is BaseAccessExpression || callBaseMethod)
			{
				sb.Append("this");
				comma = ",";
			}
            
            string fullName = invocationExpression.LeftSide.TypeInfo.FullMethodName;
			bool usesCorrelationID = false;

			// Only adapter classes record typed DataSets for the dataset documentation step below.
			if (rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexBaseAdapter", false) ||
				rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexReportAdapter", false) ||
				rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Lib.Framework.LormevexReportAdapter`3", false))
				usesCorrelationID = true;

			if (fullName != null)
			{
				if (fullName.StartsWith("Ice.Proxy.") || fullName.StartsWith("Erp.Proxy.") || fullName.StartsWith("Csf*.Proxy.")) //SL support
				{
					if (fullName.EndsWith(".GetList") || fullName.EndsWith(".GetRows"))
					{
						// The proxy GetList and GetRows calls get two leading arguments before the
						// source arguments.
						sb.Append("returnFormat, xslParameters");
						comma = ",";
					}
				}
				refMgr.VisitInvocation(fullName, invocationExpression.LeftSide.TypeInfo.MethodAssembly);
			}

			int argCount = 0;
			foreach (ArgumentNode argNode in invocationExpression.ArgumentList)
			{
				// For ChangeType in this assembly the second argument is written as null and not
				// counted, so argCount stays 1 and every later argument is also replaced by null.
				// The comma is still pending from the first argument.
				if (argCount == 1 && invocationExpression.LeftSide.TypeInfo.FullMethodName == "System.Convert.ChangeType" && context.AssemblyName == "Erp.Lib.Configurator" && context.CurrentMethodName != "GetInputColumnChanging" )
				{
					sb.Append(comma);
					sb.Append("null");
					// don't increment comma
				}
				else
				{
					argCount++;
					ExpressionNode child = argNode.Expression;

					sb.Append(comma);
					comma = ",";

					// A method group passed as an argument is wrapped in a Delegate bound to this,
					// so the callee keeps its receiver.
					if (child is IdentifierExpression && child.TypeInfo.IsMethod && child.TypeInfo.IsClassMember)
					{
						sb.Append("new Delegate(");
						child.AcceptVisitor(this, sb);
						sb.Append(",this)");
					}
					else
					{
						child.AcceptVisitor(this, sb);
					}

					if (argNode.IsOut || argNode.IsRef)
					{
						StringBuilder ob = new StringBuilder();
						child.AcceptVisitor(this, ob);
						outParameters.Add(ob.ToString());
					}
				}
			}

			if (invocationExpression.LeftSide.TypeInfo.FullMethodName != null && invocationExpression.LeftSide.TypeInfo.FullMethodName == "Erp.Shared.Lib.Configurator.IInputProvider.GetInputColumnChanging")
			{
				sb.Append(comma);
				sb.Append("this._TValue");								
			}

			if (fullName != null)
			{
				if (fullName.StartsWith("Ice.Proxy.") || fullName.StartsWith("Erp.Proxy.") || fullName.StartsWith("Csf*.Proxy.")) //SL support
				{
					if (fullName.EndsWith(".OnStartConfiguration") || fullName.EndsWith(".OnSaveConfiguration"))
					{
						sb.Append(comma);
						sb.Append("this.configVersion");
					}
				}
			}

			// Overloaded calls get an LormevexOverloadedArgs marker as the last argument so the script
			// side can pick the overload. ToString is skipped except for the PCConvert version.
			if (invocationExpression.LeftSide.TypeInfo.IsOverloaded  &&
				invocationExpression.TypeInfo.OverloadArgs != null  &&
				(!invocationExpression.LeftSide.TypeInfo.FullMethodName.EndsWith("ToString")  ||
				 invocationExpression.LeftSide.TypeInfo.FullMethodName == "PCCompatibility.PCConvert.ToString"))
			{			
                string baseMethodName = "";
                if (fullName != null)
                {
                    // This assumes fullName contains a dot; without one Substring(0, -1) would
                    // throw.
                    baseMethodName = fullName.Substring(0, fullName.LastIndexOf("."));
                }
                if (baseMethodName == "" || !rules.ShouldIgnoreOverload(baseMethodName))
                {
                    sb.Append(comma);
                    // Each extra default argument is written ahead of the marker, followed by a
                    // comma: null as null, strings quoted, booleans as lower-case true or false,
                    // anything else by its ToString.
                    if (invocationExpression.TypeInfo.ExtraDefaultArgs != null)
                    {
                        foreach (object obj in invocationExpression.TypeInfo.ExtraDefaultArgs)
                        {
                            if (obj == null)
                            {
                                sb.Append("null");
                            }
                            //only happens in special cases when you pass a string (or null) instead of an overloaded arg class as argument
                            else if (obj is string || invocationExpression.TypeInfo.TypeName == "System.String" || obj.ToString() == ",")
                            {
                                sb.Append("\"" + obj.ToString() + "\"");
                            }
                            else if (obj is bool)
                            {
                                sb.Append(obj.ToString().ToLower());
                            }
                            else
                            {
                                sb.Append(obj.ToString());
                            }
                            sb.Append(",");
                        }
                    }
                    sb.Append("new LormevexOverloadedArgs(\"");
                    sb.Append(invocationExpression.TypeInfo.OverloadArgs);
                    sb.Append("\")");
                }
            }

			sb.Append(")");

            if (outParameters.Count == 0)
			{
				// regular method call
				strTemp.Append(sb);
			}
			else
			{
				//monster ternary to balance body during out/ref events
				string call = sb.ToString();
				// Inside the wrapper the call runs in a nested function whose receiver is the "me"
				// parameter, so every whole-word "this" in the call text is rewritten to "me"; the
				// wrapper is invoked with the outer this.
				call = Regex.Replace(call, "\\bthis\\b", "me");

                int n = 1;
                if (call.Contains("/*await*/"))
                    strTemp.Append ("/*await*/ ");
                // Out/ref calls become an object literal whose _call function runs the call,
                // copies the out values back, then returns the call's result, so the whole thing
                // still works as one expression.
                strTemp.Append("({_call:");
                if (call.Contains("/*await*/"))
                    strTemp.Append("/*async*/ ");
                strTemp.Append("function(me){var _ret_=");
                strTemp.Append(call);
				strTemp.Append(";");

				foreach (object outp in outParameters)
				{
					string op = Regex.Replace((string)outp , "\\bthis\\b", "me");

					bool dsRef = false;
					foreach (ArgumentNode argNode in invocationExpression.ArgumentList)
					{
						// The out/ref text is matched back to its argument by comparing rendered
						// source; only the first match is examined.
						if (this.toSource(argNode.Expression) == (string)outp)
						{
							if (argNode.IsRef && !string.IsNullOrEmpty(argNode.Expression.TypeInfo.TypeName) && rules.Inheritance.IsTypeOf(argNode.Expression.TypeInfo.TypeName, "System.Data.DataSet", false))
							{
								//workaround: client side does not like & hates this, merge is a more appropriate method
								dsRef = true;
							}
							break;
						}
					}

					//dataset referenece workaround
					if (!dsRef)
					{
						// A name recorded as a ranked array local is written back through an
						// element index n-1 instead of by plain assignment.
						if (VarRankList.Contains(op))
						{
							strTemp.Append(op);
							strTemp.Append("[");
							strTemp.Append(n-1);
							strTemp.Append("]");
						}
						else
						{
							strTemp.Append(op);
						}
					
						// The nth out/ref argument is read back from Global.ArgManager under the
						// key "Out" plus n, in argument order. For the third out/ref argument n is
						// 3 and the key is "Out3".
						strTemp.Append("=Global.ArgManager[\"Out");
						strTemp.Append(n);
						strTemp.Append("\"];");
					}

					// n counts every out/ref argument, including skipped DataSet refs, so the keys
					// stay aligned with argument positions.
					n++;
				}
				strTemp.Append("return _ret_; }})._call(this)");				
			}

			//need to add dataset usage to document
			try
			{
				if (usesCorrelationID && fullName != null)
				{
					if (fullName.StartsWith("Ice.Proxy.") || fullName.StartsWith("Erp.Proxy.") || fullName.StartsWith("Csf*.Proxy.")) //SL support
					{
						if (rules.Inheritance.IsTypeOf(invocationExpression.LeftSide.TypeInfo.TypeName, "System.Data.DataSet", false) && invocationExpression.LeftSide.TypeInfo.TypeName != "System.Data.DataSet")
						{
							typeItVisitor.DatasetsDoc.Add(rules.Inheritance.GetTypeByString(invocationExpression.LeftSide.TypeInfo.TypeName, false));
						}
					}
				}
			}
			catch
			{}

			//add EET Exception workaround
			if (rules.Inheritance.IsTypeOf(context.CurrentClassFullName, "Ice.Adapters.DynamicQueryAdapter", false) && context.CurrentMethodName == "Execute" && invocationExpression.LeftSide.TypeInfo.FullMethodName == "Ice.Proxy.BO.DynamicQueryImpl.Execute")
			{
				// In DynamicQueryAdapter.Execute the proxy call is followed by a check that throws
				// when the Results table has more than 500 rows.
				strTemp.Append(";" + Environment.NewLine + tabChar + "if (tDS.Tables['Results'] && tDS.Tables['Results'].Rows.length > 500) throw new Exception('TooManyRows_'+ tDS.Tables['Results'].Rows.length.toString())");
			}
			return null;
		}
		#endregion

        #region Unsupported

		public override object VisitLabelStatement(LabeledStatement labelStatement, object data)
		{
			StringBuilder strTemp = (StringBuilder) data;

			string logmsg = "Labeled statements are not supported. ";
			logmsg += this.toSource(labelStatement.Name) + " will not be written.";
            writeError(logmsg, strTemp);
            return null;
		}
		#endregion


		#region Lambda

		public override object VisitLambdaExpression(LambdaExpression lambdaExpression, object data)
		{
			StringBuilder rightPart = new StringBuilder();
			if (lambdaExpression.RightSide is ExpressionStatement)
			{
				// An expression-bodied lambda gets an explicit return, since the script body is
				// always a block.
				rightPart.Append("{return ");
				lambdaExpression.RightSide.AcceptVisitor(this, rightPart);
				rightPart.Append("}");
			}
			else
			{
				lambdaExpression.RightSide.AcceptVisitor(this, rightPart);
			}

			//clean up the output so we can keep track of the context being used
			rightPart.Replace(Environment.NewLine,"").Replace(tabChar,"");

			StringBuilder sb = (StringBuilder)data;
			sb.Append("new Delegate(");

			//check if async
			if (rightPart.ToString().Contains("/*await*/"))
				sb.Append("/*async*/ ");

			sb.Append("function(");

			string argsep = "";
			if (lambdaExpression.Params != null)
			{
				foreach (ParamDeclNode paramDecNode in lambdaExpression.Params)
				{
					sb.Append(argsep + paramDecNode.Name);
					argsep = ",";
				}
			}
            sb.Append(")");
			sb.Append(rightPart);
			sb.Append(",this)");
			return null;
		}

		#endregion

		#region Declarations

		public override object VisitLocalDeclaration(LocalDeclaration localDeclaration, object data)
		{
            // IsStatement is false while the declaration is written, so it gets no trailing
            // semicolon or newline; this is for embedded positions such as for initialisers. It is
            // then set to true, not back to its earlier value.
            IsStatement = false;
            VisitLocalDeclarationStatement(new LocalDeclarationStatement(localDeclaration), data);
            IsStatement = true;
			return null;
		}
		#endregion

        #region LINQD

		/// <summary>
		/// LinqQueryExpression translation
		/// Translates into an anonymous function, which has the statements of the LINQ query, and invokes it immediatly, returning theresult.
		/// </summary>
        public override Object VisitLinqQueryExpression(LinqQueryExpression linqQueryExpression,
            Object data)
        {
            StringBuilder buffer = (StringBuilder)data;
            Object retVal = null;

            #region function start
            //start of an anonymous function with a parameter for current execution context
            buffer.Append("({_call:function(me)");

            //newline and tab the brace on the newline
            newLine(buffer);
            buffer.Append("{"); //tab the opening brace since this is the start of the function
            this.indent++;

            newLine(buffer);
            //create parameter for the list to add the results to 
            buffer.Append("var _list=[];");
            newLine(buffer);
            #endregion

            #region from x in y
            // Each from clause opens one nested for-in loop and one brace. The closing loop later
            // closes the same number, in reverse.
            foreach (FromExpression fromExpression in linqQueryExpression.FromExpressions)
            {
                bool success = false;
                bool requireCorrelationID = false;

                //see if this is a collection or array (use the actionables)
                String fromSubst = rules.TranslateEnumerator(fromExpression.Collection.TypeInfo.TypeName, out success, out requireCorrelationID);

                //for loop
                buffer.Append("for(var ");
                fromExpression.Identifier.AcceptVisitor(this, buffer);
                buffer.Append(" in ");

                //get collection specification
                StringBuilder toReplace = new StringBuilder();
                fromExpression.Collection.AcceptVisitor(this, toReplace);
                String replacement = Regex.Replace(toReplace.ToString(), "\\bthis\\b", "me");

                //append actionable formats or normal stuffs if not actionable
                if (fromSubst != null)
                {
                    //format with the parameters
                    if (requireCorrelationID)
                        buffer.Append(String.Format(fromSubst, replacement));
                    else
                    {
                        buffer.Append(replacement);
                        buffer.Append(fromSubst);
                    }
                }
                else
                {
                    //just append the collection (an array) (no matching or convert criteria found)
                    buffer.Append(replacement);
                }

                buffer.Append(")");

                //newline brace (tab)
                newLine(buffer);
                buffer.Append("{"); //tab on this function as well
                this.indent++;

                //print index expression (id = filterable[0])
                newLine(buffer);

                //create new node to act as the source of the selection
                IdentifierExpression value = new IdentifierExpression(toSource(fromExpression.Identifier));
                // The range variable is reassigned from the collection indexed by the loop key, so
                // it holds the element and not the key.
                ElementAccessExpression indexer = new ElementAccessExpression(fromExpression.Collection, new DDW.Collections.ExpressionList());
                indexer.Expressions.Add(value);

                // hack for KeyValuePair linq
                string typeName = fromExpression.Identifier.TypeInfo.TypeName;
                // && binds tighter than ||, so a null typeName falls to the DictionaryEntry
                // comparison, which is simply false.
                if (typeName != null && typeName.StartsWith("KeyValuePair") || typeName == "DictionaryEntry")
                {
                    indexer.TypeInfo.IsKeyValuePair = true;
                }

                buffer.Append(this.toSource(fromExpression.Identifier));
                buffer.Append("=");

                //print toSource replaced
                toReplace.Clear();
                indexer.AcceptVisitor(this, toReplace);

                //input collections used in LINQ use .get_ItemLinq instead of .get_Item
                if (fromExpression.Collection.TypeInfo.TypeName == "Erp.Shared.Lib.Configurator.InputCollection")
                {
                    toReplace.Replace(".get_Item(", ".get_ItemLinq(");
                }

                buffer.Append(Regex.Replace(toReplace.ToString(), "\\bthis\\b", "me"));

                buffer.Append(";"); //end statment 

                //newline and try and align (beginning of next statement)
                newLine(buffer);
            }
            #endregion

            #region where x.y
            //print where term
            if (linqQueryExpression.Where != null)
            {
                StringBuilder expression = new StringBuilder();

                //a "LINQ" type is assigned to the where clause so rules for "LINQ" types are used (initial-capitals for properties to properties() and fields to Fields).
                if (linqQueryExpression.Where.TypeInfo.TypeName == null)
                {
                    linqQueryExpression.Where.TypeInfo.TypeName = "LINQ";
                }

                linqQueryExpression.Where.AcceptVisitor(this, expression);

                //check for this substitution
                String transformed = Regex.Replace(expression.ToString(), "\\bthis\\b", "me");

                //if ()
                buffer.Append("if(");
                buffer.Append(transformed);
                buffer.Append(")");
                newLine(buffer);

                //open brace - tab
                buffer.Append("{");
                this.indent++;
                //newline brace if -end statment for statrt of code
                newLine(buffer);
            }
            #endregion

            #region select x
            //.Select(value).ToList(........) -- SELECT X (aka x.Initializer)
            buffer.Append("_list.push(");
            StringBuilder initializer = new StringBuilder();
            linqQueryExpression.Initializer.AcceptVisitor(this, initializer);
            buffer.Append(Regex.Replace(initializer.ToString(), "\\bthis\\b", "me"));
            buffer.Append(");");
            #endregion

            #region #finish-closing

            //where
            if (linqQueryExpression.Where != null)
            {
                //close brace - tab
                this.indent--;
                //newline ending brace
                newLine(buffer);
                buffer.Append("}");
            }

            //close braces from from x in y
            foreach (FromExpression fromExpression in linqQueryExpression.FromExpressions)
            {
                //close brace
                this.indent--;
                newLine(buffer);
                buffer.Append("}");
            }
            #endregion

            #region return arraylist
            //return the arraylist
            newLine(buffer);
            // The collected results are returned as an ArrayList, not a plain array.
            buffer.Append("return Convert.ToArrayList(_list);");

            //move out of the function and end with parameters if the called function
            this.indent--;
            newLine(buffer);
            buffer.Append("}})._call(this)");
            #endregion

            return retVal;
        }
        #endregion LINQX

		#region Statements

        public override object VisitLocalDeclarationStatement(LocalDeclarationStatement localVariableDeclaration, object data)
        {
            StringBuilder strTemp = (StringBuilder)data;

            //All local variables must be declared using var otherwise they adopt the javascript global (over)scope
            strTemp.Append("var ");

            string comma = "";
            for (int i = 0; i < localVariableDeclaration.Declarators.Count; i++)
            {
                strTemp.Append(comma);
                // The flag is set only while the identifier is visited, so only that visit sees it
                // as a declaration.
                context.IsLocalDeclaration = true;
                localVariableDeclaration.Declarators[i].Identifier.AcceptVisitor(this, strTemp);
                context.IsLocalDeclaration = false;

                //initial values
                if (localVariableDeclaration.Declarators[i].Initializer != null)
                {
                    strTemp.Append("=");
                    localVariableDeclaration.Declarators[i].Initializer.AcceptVisitor(this, strTemp);

                    //do ranked array test
                    try
                    {
                        Declarator decTest = localVariableDeclaration.Declarators[i];
                        if (decTest.Initializer is ArrayCreationExpression)
                        {
                            ArrayCreationExpression initTest = (ArrayCreationExpression) decTest.Initializer;

                            if (initTest.RankSpecifier != null && initTest.RankSpecifier.Count > 0)
                            {
                                // Names declared with a ranked array initializer are remembered so
                                // out/ref write-back can index into them. The lookup is by name,
                                // not by scope.
                                VarRankList.Insert(0, decTest.Identifier.Identifier);
                            }
                        }
                    }
                    catch
                    {
                    }

                    // A variable is tracked as a control alias only when its initializer is a
                    // control that is not a property.
                    if (localVariableDeclaration.Declarators[i].Initializer.TypeInfo.ControlID != null && !localVariableDeclaration.Declarators[i].Initializer.TypeInfo.IsProperty)
                        //this is a property setter so we do not want to track it as a control.  set properties are read only and will always be treated as a direct copy
                        //all set props should be early bound members not late bound
                        context.AddControlVariable(localVariableDeclaration.Declarators[i].Identifier, localVariableDeclaration.Declarators[i].Initializer.TypeInfo.ControlID);
                }
                else
                {
                    // Uninitialised locals get C# default values; strings get none, and unknown
                    // types get an empty object.
                    switch (localVariableDeclaration.TypeInfo.TypeName)
                    {
                        case "System.String":
                            break;
                        case "System.Boolean":
                            strTemp.Append("=false");
                            break;
                        case "System.Int32":
                        case "System.Decimal":
                        case "System.Double":
                            strTemp.Append("=0");
                            break;
                        case "System.DateTime":
                            strTemp.Append("=Convert.ToDateTime(\"1900-01-01T00:00:00\")");
                            break;
                        default:
                            strTemp.Append("={}");
                            break;
                    }
                }
                comma = ",";
            }

            if (IsStatement)
            {
                strTemp.Append(";");
                newLine(strTemp);
            }

            string fullType = localVariableDeclaration.TypeInfo.TypeName;
            string assm = localVariableDeclaration.TypeInfo.AssemblyName;

            // Another form's type used for a local adds a dialog reference, but the class's own
            // type does not.
            if (fullType != null && fullType != "" && rules.IsForm(fullType) && fullType != context.CurrentClassFullName)
            {
                //need to handle extra reference
                context.AddDialogReference(fullType, assm, null, null, true);
            }

            return null;
        }

		#endregion

        #region Lock
        public override object VisitLockStatement(LockStatement lockStatement, object data)
        {
            StringBuilder strTemp = (StringBuilder)data;

            // The lock is dropped: an error is logged and its target kept only as a comment, while
            // the body is still emitted.
            writeError ("Lock statements are not supported.", strTemp);
            newLine (strTemp);
            strTemp.Append("/* lock(");

            lockStatement.Target.AcceptVisitor(this, strTemp);
            
            strTemp.Append(") */");
            newLine(strTemp);
            lockStatement.Statements.AcceptVisitor(this, strTemp);

            return null;
        }
        #endregion
    }
}
