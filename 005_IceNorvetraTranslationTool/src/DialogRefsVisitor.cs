/*
 * Walks a parsed C# syntax tree in two passes to find which methods reach a dialog, directly or
 * through calls, and marks them and their call sites async. The pass comes from the data given to
 * VisitNamespaceDeclaration. On the first pass, handleMethodCall records caller edges in
 * allReferencesList and seeds indirectRefs. On the second pass, AllDialogReferences builds the
 * transitive set from those edges, and IsAsync is set on method declarations and recorded calls
 * whose name is in it, plus the member enclosing each such call. The class, method and property
 * being visited are held in fields so each call is attributed to its caller as Class.Method. The
 * first pass must run before the second, which only reads what the first recorded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;

using DDW;

namespace Ice.Norvetra.TranslationTool
{
	class DialogRefsVisitor: AbstractVisitor
	{
		RulesManager rules;
		ReferencesManager referencesManager;
		string assemblyName;
		/// <summary>
		/// Call graph from the first pass: the key is a called method or a dialog entry's key, and
		/// the value is the list of callers. Walking it from a key therefore climbs up through
		/// everything that reaches that key.
		/// </summary>
		Dictionary<string, List<string>> allReferencesList = new Dictionary<string, List<string>>();
		/// <summary>
		/// Callers found in the first pass to reach a dialog through an adapter or library method,
		/// or to fire an event in a configurator assembly; they seed AllDialogReferences.
		/// </summary>
		List<string> indirectRefs = new List<string>();
		public Dictionary<string, int> EventsThatOpenDialogs = new Dictionary<string, int>();
		/// <summary>
		/// An entry whose Function is empty or ":all" stands for its whole ClassIs; any other
		/// Function stands for ClassIs.Function.
		/// </summary>
		List<DialogRefItem> dialogRefList;
		/// <summary>
		/// Callers are recorded as currentClass + "." + currentMethod, or as currentMethod alone
		/// when no class is open.
		/// </summary>
		string currentNamespace = null; 
		string currentClass = null;
		ClassNode currentClassNode = null;
		string currentMethod = null; 
		string currentProperty = null; 
		/// <summary>
		/// TypeInfo of the enclosing method, constructor or accessor; setting IsAsync on it marks
		/// the caller once a call inside it reaches a dialog.
		/// </summary>
		TypeInformation currentTypeInfo = null;
		/// <summary>
		/// Decides whether handleMethodCall records edges (false) or applies IsAsync from the
		/// closure (true).
		/// </summary>
		bool isSecondPass = false;
		/// <summary>
		/// True only while a blocked method is walked in the second pass; VisitInvocationExpression
		/// then skips each invocation.
		/// </summary>
		bool inBlockedFunction = false;
		/// <summary>
		/// Cached closure; null means it is rebuilt on the next read of AllDialogReferences.
		/// </summary>
		List<string> allDialogReferences;

		/// <summary>
		/// Methods left out of the analysis, written as assembly~Class.Method to match the key
		/// isCurrentBlocked builds.
		/// </summary>
		string[] blockedFunctions = new string[]
		{
			"Ice.UI.InfoPromptForm~Ice.UI.InfoPrompt.Transaction.LoadForm", 
			"Ice.UI.InfoPromptForm~Ice.UI.InfoPrompt.Transaction.LoadDefaultValues",
			"Ice.UI.InfoPromptForm~Ice.Lib.App.Launch.LaunchForm", //Handled by actual method, LaunchProcess (since it's the delegate)
			"Ice.Adapters.DynamicQuery~Ice.Adapters.DynamicQueryAdapter.AddSysRowIdColumnValue"
		}; 

		public DialogRefsVisitor(string assemblyName, RulesManager rules, List<DialogRefItem> dialogRefList, ReferencesManager referencesManager)
		{
			this.rules = rules;
			this.assemblyName = assemblyName;
			this.dialogRefList = dialogRefList;
			this.referencesManager = referencesManager;
		}

		/// <summary>
		/// Starts from indirectRefs, then adds every transitive caller of each seed and of each
		/// dialog entry's key. Example: with entry ClassIs "A.Dlg", Function "", and edges A.Dlg →
		/// [B.Open] and B.Open → [C.Click], the set gains B.Open and C.Click.
		/// </summary>
		public List<string> AllDialogReferences
		{
			get
			{
				if (allDialogReferences == null)
				{
					allDialogReferences = new List<string>(indirectRefs);
					foreach (string directRef in indirectRefs)
					{
						recurseBuildList(directRef, allDialogReferences);
					}

					foreach (var item in dialogRefList)
					{
						// Same key format the first pass uses for dialog edges, so the walk starts
						// at those nodes.
						string fullRefName = item.Function == "" || item.Function == ":all" ? item.ClassIs : item.ClassIs + "." + item.Function;
						recurseBuildList(fullRefName, allDialogReferences);
					}
				}
				return allDialogReferences;
			}
		}

		/// <summary>
		/// Depth-first walk over callers. A name already in fullList is neither added nor expanded
		/// again, so a cycle such as A calling B and B calling A ends. A name with no recorded
		/// callers adds nothing.
		/// </summary>
		private void recurseBuildList(string fullMethodName, List<string> fullList)
		{
			if (allReferencesList.ContainsKey(fullMethodName))
			{
				foreach (string referenceName in allReferencesList[fullMethodName])
				{
					if (!fullList.Contains(referenceName))
					{
						fullList.Add(referenceName);
						recurseBuildList(referenceName, fullList);
					}
				}
			}
		}

		public override object VisitNamespaceDeclaration(NamespaceNode namespaceDeclaration, object data)
		{
			if (namespaceDeclaration.Name != null)
			{ // There is a namespace. We need to track this for VisitClassDeclaration.
				StringBuilder builder = new StringBuilder();
				namespaceDeclaration.Name.ToSource(builder);
				currentNamespace = builder.ToString();
			}

			// Convert.ToBoolean gives false for null, so a walk started with no data counts as the
			// first pass.
			isSecondPass = Convert.ToBoolean(data);
			if (isSecondPass)
			{
				// Clearing it here and again after the walk means each namespace in the second
				// pass rebuilds the set from the current edges and seeds.
				allDialogReferences = null;
			}

			base.VisitNamespaceDeclaration(namespaceDeclaration, data);
			// Reset so classes outside any namespace are not prefixed with the last one.
			currentNamespace = null;
			allDialogReferences = null;
			return null;
		}

		public override object VisitClassDeclaration(ClassNode classDeclaration, object data)
		{
			// Saved and restored so a nested class's name does not carry over to the outer class's
			// later members.
			string saveClass = currentClass;
			ClassNode saveClassNode = currentClassNode;
			currentClassNode = classDeclaration;

			currentClass = toSource(classDeclaration.Name);
			if (classDeclaration.Generic != null && classDeclaration.Generic.TypeParameters.Count > 0)
			{
				// Adds the CLR arity suffix: Foo<T, U> in namespace A.B becomes "A.B.Foo`2".
				currentClass += "`" + classDeclaration.Generic.TypeParameters.Count.ToString();
			}

			if (!string.IsNullOrEmpty(currentNamespace))
				currentClass = currentNamespace + "." + currentClass;

			base.VisitClassDeclaration(classDeclaration, data);
			currentClass = saveClass; 
			
			currentClassNode = saveClassNode;
			return null;
		}

		private bool isCurrentBlocked()
		{
			// Example: assembly "Ice.UI.InfoPromptForm", class "Ice.UI.InfoPrompt.Transaction" and
			// method "LoadForm" give the first blockedFunctions entry.
			string fullFunctionName = assemblyName + "~" + currentClass + "." + currentMethod;
			return Array.IndexOf(blockedFunctions, fullFunctionName) > -1;
		}

		public override object VisitMethodDeclaration(MethodNode methodDeclaration, object data)
		{
			currentMethod = getMethodName(methodDeclaration);

			// Returns before walking the body, so nothing inside InitializeComponent is recorded
			// or marked in either pass.
			if (currentMethod == "InitializeComponent")
			{ // Skipping this as it's legacy boilerplate which should never be useful
				return null;
			}

			if (!isCurrentBlocked())
			{
				currentTypeInfo = methodDeclaration.TypeInfo;

				// The method itself is flagged when its Class.Method name is in the closure, even
				// if no call inside it resolves to a dialog.
				if (isSecondPass && AllDialogReferences.Contains(currentClass + "." + currentMethod))
					currentTypeInfo.IsAsync = true;

				return base.VisitMethodDeclaration(methodDeclaration, data);
			}
			else
			{  // Don't visit this child, but second pass still needs to know to remove any underscores from invocations to recognized methods
				// In the first pass the body is not walked, so no call inside a blocked method is
				// recorded; in the second pass it is walked with inBlockedFunction set.
				if (isSecondPass)
				{
					inBlockedFunction = true;
					var ret = base.VisitMethodDeclaration(methodDeclaration, data);
					inBlockedFunction = false;
					return ret;
				}
				else
					return null;
			}
		}

		public override object VisitConstructorDeclaration(ConstructorNode constructorDeclaration, object data)
		{
			// Constructors are recorded as Class.ctor; both fields are cleared afterwards so later
			// code is not attributed to the constructor.
			currentMethod = "ctor";
			currentTypeInfo = constructorDeclaration.TypeInfo;
			base.VisitConstructorDeclaration(constructorDeclaration, data);
			currentMethod = null;
			currentTypeInfo = null;
			return null;
		}

		public override object VisitPropertyDeclaration(PropertyNode propertyDeclaration, object data)
		{
			foreach (QualifiedIdentifierExpression nameExpr in propertyDeclaration.Names)
			{ // Always should be only one
				string nameStr = toSource(nameExpr);
				if (nameStr.IndexOf('.') > -1)
				{ // remove any interface or class details
					// Example: "IFoo.Value" becomes "Value", so its accessors are named get_Value
					// and set_Value.
					nameStr = nameStr.Substring(nameStr.LastIndexOf('.') + 1);
				}
				
				// VisitAccessorNode builds its name from currentProperty, so this must be set
				// before the getter and setter are visited.
				currentProperty = nameStr; 
				if (propertyDeclaration.Getter != null)
					propertyDeclaration.Getter.AcceptVisitor(this, null);

				if (propertyDeclaration.Setter != null)
					propertyDeclaration.Setter.AcceptVisitor(this, null);

				currentProperty = null;
			}

			return null;
		}

		public override object VisitAccessorNode(AccessorNode accessorNode, object data)
		{
			// Follows the CLR accessor names: property Total gives get_Total and set_Total. Any
			// kind other than "get" is treated as a setter.
			string accessorPrefix = accessorNode.Kind == "get" ? "get_" : "set_";
			currentMethod = accessorPrefix + currentProperty;
			currentTypeInfo = accessorNode.TypeInfo;
			base.VisitAccessorNode(accessorNode, data);
			currentMethod = null;
			currentTypeInfo = null;
			return null;
		}

		bool inAssignment = false;
		/// <summary>
		/// inLeftSideOfAssignment makes property references build set_ names;
		/// inLeftSideOfMemberAccess keeps the object part of a.b = x as a get_ read.
		/// </summary>
		bool inLeftSideOfAssignment = false; 
		bool inLeftSideOfMemberAccess = false; 
		public override object VisitAssignmentExpression(AssignmentExpression assignmentExpression, object data)
		{
			// The target is walked with the flag set, so properties in it record setters; the
			// right side is then walked as ordinary reads.
			inLeftSideOfAssignment = true; 
			assignmentExpression.Variable.AcceptVisitor(this, data);
			inLeftSideOfAssignment = false;
			assignmentExpression.RightSide.AcceptVisitor(this, data);

			if (assignmentExpression.Variable is MemberAccessExpression)
			{ // Probably expression like row["column1"] = value
				if (assignmentExpression.Operator == TokenID.Assign)
				{
					// A plain = whose right side is an object creation returns before the row
					// check, so it is never recorded as a row write.
					if (assignmentExpression.RightSide is ObjectCreationExpression)
						//We don't care about object inits
						return null;
				}
				
				MemberAccessExpression memberAccess = (MemberAccessExpression)assignmentExpression.Variable;
				// A write through a property member of a DataRow or DataRowView, other than
				// ItemArray, is recorded as a call to that row type's set_Item.
				if (rules.Inheritance.IsTypeOf(memberAccess.Left.TypeInfo.TypeName , "System.Data.DataRowView") ||
					rules.Inheritance.IsTypeOf(memberAccess.Left.TypeInfo.TypeName, "System.Data.DataRow"))
				{
					if (toSource(memberAccess.Right) != "ItemArray" && memberAccess.Right.TypeInfo.IsProperty)
					{
						string methodName = currentClass != null ? currentClass + "." + currentMethod : currentMethod;
						string targetMethod = memberAccess.Left.TypeInfo.TypeName + ".set_Item";
						string targetMethodAssembly = assignmentExpression.Variable.TypeInfo.MethodAssembly;
						handleMethodCall(assignmentExpression.Variable, targetMethod, targetMethodAssembly);
					}

				}
			}
			else if (assignmentExpression.Variable is ElementAccessExpression)
			{ // Other way to assign to a row, like row["column1"] = value
				ElementAccessExpression accessor = (ElementAccessExpression)assignmentExpression.Variable;
				// row["col"] = v on a DataRow or DataRowView is recorded as the row type's
				// set_Item, unless the indexer's result type is the row type itself.
				if (rules.Inheritance.IsTypeOf(accessor.LeftSide.TypeInfo.TypeName , "System.Data.DataRowView") ||
					rules.Inheritance.IsTypeOf(accessor.LeftSide.TypeInfo.TypeName, "System.Data.DataRow"))
				{ // TypeName is DataColumn
					if (accessor.LeftSide.TypeInfo.TypeName != accessor.TypeInfo.TypeName) {
						string methodName = currentClass != null ? currentClass + "." + currentMethod : currentMethod;
						string targetMethod = accessor.LeftSide.TypeInfo.TypeName + ".set_Item";
						string targetMethodAssembly = assignmentExpression.Variable.TypeInfo.MethodAssembly;
						handleMethodCall(assignmentExpression.Variable, targetMethod, targetMethodAssembly);
					}
				}
			}

			return null;
		}

		private DialogRefItem? getDialogRefForMethod(string fullMethodName)
		{
			if (fullMethodName != null)
			{
				// Splits at the last dot: "A.B.Form.ShowDialog" gives method "ShowDialog" and
				// class "A.B.Form". The class is mapped through GetFullWebObjectForClass before
				// the inheritance check, and the first matching entry in list order wins.
				string methodName = fullMethodName.Substring(fullMethodName.LastIndexOf('.') + 1);
				string className = fullMethodName.Substring(0, fullMethodName.Length - methodName.Length - 1);
				className = rules.GetFullWebObjectForClass(className);
				foreach (var item in dialogRefList)
				{
					if (item.Function == ":all" || methodName == item.Function)
					{
						if (rules.Inheritance.IsTypeOf(className, item.ClassIs))
						{
							return (DialogRefItem?)item;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Considers only whole-class entries (empty Function) and returns the first whose ClassIs
		/// the mapped class inherits from; null input or no match gives null.
		/// </summary>
		private DialogRefItem? getDialogRefForObject(string className)
		{
			if (className != null)
			{
				string widgetClassName = rules.GetFullWebObjectForClass(className);
				foreach (var item in dialogRefList)
				{
					if (item.Function == "" && rules.Inheritance.IsTypeOf(widgetClassName, item.ClassIs))
					{
						return (DialogRefItem?)item;
					}
				}
			}

			return null;
		}

		public override object VisitIdentifierExpression(IdentifierExpression identifierExpression, object data)
		{
			if (identifierExpression.TypeInfo.IsProperty && identifierExpression.TypeInfo.IsClassMember)
			{ // Referring to a property in current class (such as a control like grdDataGridView or txtCustomer)
				string methodName = currentClass != null ? currentClass + "." + currentMethod : currentMethod;
				// Example: reading txtCustomer, declared on Ns.Form, records
				// Ns.Form.get_txtCustomer; on the left of an assignment it records
				// Ns.Form.set_txtCustomer.
				string propName = identifierExpression.TypeInfo.DeclaringType + (inLeftSideOfAssignment ? ".set_" : ".get_") + toSource(identifierExpression);
				string propNameAssembly = identifierExpression.TypeInfo.MethodAssembly;
				handleMethodCall(identifierExpression, propName, propNameAssembly);
			}
			return base.VisitIdentifierExpression(identifierExpression, data);
		}

		public override object VisitLocalDeclarationStatement(LocalDeclarationStatement localVariableDeclaration, object data)
		{
			inAssignment = true; 
			var ret = base.VisitLocalDeclarationStatement(localVariableDeclaration, data);
			inAssignment = false; 
			return ret;
		}

		public override object VisitIfStatement(IfStatement ifStatement, object data)
		{
			// The if stays on stackMap while its parts are walked. The test is walked with
			// inAssignment set, and the else branch is walked before the then branch.
			stackMap.Push(ifStatement);
			inAssignment = true;
			ifStatement.Test.AcceptVisitor(this, data);
			inAssignment = false; 
			ifStatement.ElseStatements.AcceptVisitor(this, data);
			ifStatement.Statements.AcceptVisitor(this, data);
			stackMap.Pop();
			
			return null;
		}

		private bool IsSimpleMessageBox(string fnName)
		{
			return false;
		}

		public override object VisitMemberAccessExpression(MemberAccessExpression memberAccessExpression, object data)
		{
			if (memberAccessExpression.TypeInfo.IsProperty)
			{ // Referring to a property in another class, ex: QtyPerUnit.Value  (but could also be like this.ToolStrip.Text)
				string methodName = currentClass != null ? currentClass + "." + currentMethod : currentMethod;
				// Example: in this.grid.Text = x the outer access records the grid type's
				// set_Text, while the inner this.grid, walked with inLeftSideOfMemberAccess set,
				// records get_grid.
				string propName = memberAccessExpression.Left.TypeInfo.TypeName + (inLeftSideOfAssignment && !inLeftSideOfMemberAccess ? ".set_" : ".get_") + toSource(memberAccessExpression.Right);
				string propNameAssembly = memberAccessExpression.Right.TypeInfo.MethodAssembly;
				handleMethodCall(memberAccessExpression, propName, propNameAssembly);
			}
			inLeftSideOfMemberAccess = true; // Physical expressions such as "this" are part of left sides
			memberAccessExpression.Left.AcceptVisitor(this, data);
			inLeftSideOfMemberAccess = false; 
			memberAccessExpression.Right.AcceptVisitor(this, data);
			return null;
		}

		public override object VisitPostDecrementExpression(PostDecrementExpression postDecrementExpression, object data)
		{
			//This is so "rows[i]--" works, because DDW's illogical reason for not consolidating the set into the getter
			// (so "int i = rows[i]" works)
			//  But since there's no IL damage from including the getter anyways (since we're putting it into postDec, too) readability wins here
			if (postDecrementExpression.Expression is MemberAccessExpression maEx && maEx.Right is IdentifierExpression && maEx.Right.TypeInfo.TypeName != null &&
				maEx.Right.TypeInfo.TypeName == "System.Int32" && maEx.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.Framework.LormevexDataView") && ((IdentifierExpression)maEx.Right).Identifier == "Row")
			{
				// Example: view.Row++ on a view whose type starts with
				// Ice.Lib.Framework.LormevexDataView records a call to LormevexDataView.set_Row.
				string targetMethod = "Ice.Lib.Framework.LormevexDataView.set_Row";
				string targetMethodAssembly = maEx.Right.TypeInfo.MethodAssembly;
				handleMethodCall(maEx, targetMethod, targetMethodAssembly);
			}
			// Returns without the base visitor, so nothing inside the operand is walked or
			// recorded.
			return null;
		}

		public override object VisitObjectCreateExpression(ObjectCreationExpression objectCreateExpression, object data)
		{
			string typeName = objectCreateExpression.Type.TypeInfo.TypeName;
			// Creating an LormevexTransaction is treated as a call to LormevexTransaction.Create.
			if (!string.IsNullOrEmpty(typeName) && rules.Inheritance.IsTypeOf(typeName, "Ice.Lib.Framework.LormevexTransaction"))
			{ // Special case for "new LormevexTransaction()" over "new LormevexTransaction().Creat()" as same as above 
				string targetMethod = "Ice.Lib.Framework.LormevexTransaction.Create"; // Needed for Ice.Lib.ProcMonitors.BackgroundBarProcess, "backgroundTrans = boContext.Create();"  
				// The Create call is attributed to the type node of the new expression.
				string targetMethodAssembly = objectCreateExpression.Type.TypeInfo.MethodAssembly;
				handleMethodCall(objectCreateExpression.Type, targetMethod, targetMethodAssembly);
			}
			return base.VisitObjectCreateExpression(objectCreateExpression, data);
		}

		public override object VisitPostIncrementExpression(PostIncrementExpression postIncrementExpression, object data)
		{
			//This is so "rows[i]++" works, because DDW's illogical reason for not consolidating the set into the getter
			// (so "int i = rows[i]" works)
			//  But since there's no IL damage from including the getter anyways (since we're putting it into postInc, too) readability wins here
			if (postIncrementExpression.Expression is MemberAccessExpression maEx && maEx.Right is IdentifierExpression && maEx.Right.TypeInfo.TypeName != null &&
				maEx.Right.TypeInfo.TypeName == "System.Int32" && maEx.Left.TypeInfo.TypeName.StartsWith("Ice.Lib.Framework.LormevexDataView") && ((IdentifierExpression)maEx.Right).Identifier == "Row")
			{
				// Same set_Row recording as for the decrement case, for view.Row++.
				string targetMethod = "Ice.Lib.Framework.LormevexDataView.set_Row";
				string targetMethodAssembly = maEx.Right.TypeInfo.MethodAssembly;
				handleMethodCall(maEx, targetMethod, targetMethodAssembly);
			}
			// The operand is not walked further here either.
			return null;
		}

		public override object VisitInvocationExpression(InvocationExpression invocationExpression, object data)
		{
			// Inside a blocked method no invocation is recorded and its arguments are not walked.
			if (inBlockedFunction)
			{
				return null;
			}

			// A resolved FullMethodName is recorded as is. Otherwise a call through a
			// delegate-typed value is recorded only when the current class declares an event of
			// that delegate type; ProcessCallerCallBack, Action and Func types are excluded.
			string targetMethod = invocationExpression.LeftSide.TypeInfo.FullMethodName;
			string targetMethodAssembly = invocationExpression.LeftSide.TypeInfo.MethodAssembly;
			if (targetMethod != null)
			{
				handleMethodCall(invocationExpression, targetMethod, targetMethodAssembly);
			}
			else if (rules.Inheritance.IsTypeOf(invocationExpression.LeftSide.TypeInfo.TypeName, "System.Delegate") &&
				invocationExpression.LeftSide.TypeInfo.TypeName != "Ice.Lib.Framework.ProcessCallerCallBack" && !invocationExpression.LeftSide.TypeInfo.TypeName.StartsWith("System.Action") && !invocationExpression.LeftSide.TypeInfo.TypeName.StartsWith("System.Func") &&
				//DDW can't figure out the type of firing an event by the event name somehow => handle them as Delegates but slow (since we have to traverse the entire class) 
				isEvent(invocationExpression.LeftSide.TypeInfo.TypeName))
			{
				// For an event, the target is the delegate's type name and assembly, and the call
				// is passed on as firing an event.
				targetMethod = invocationExpression.LeftSide.TypeInfo.TypeName;
				targetMethodAssembly = invocationExpression.LeftSide.TypeInfo.AssemblyName;
				if (targetMethod == "System.EventHandler" && invocationExpression.LeftSide.TypeInfo.IsClassMember)
				{ // This is a class member event (that is using "in" for settting InheritsType correctly in this situation)
					if (invocationExpression.LeftSide is IdentifierExpression)
					{
						// Example: firing Changed(this, e) inside namespace A.B gives target
						// "A.B.Changed" in this assembly.
						targetMethod = currentNamespace + "." + ((IdentifierExpression)invocationExpression.LeftSide).Identifier;
						targetMethodAssembly = assemblyName;
					}
				}
				handleMethodCall(invocationExpression, targetMethod, targetMethodAssembly, true);
			}
			return base.VisitInvocationExpression(invocationExpression, data);
		}

		private bool isEvent(string delegateName)
		{
			// Scans events declared on currentClassNode, the class VisitClassDeclaration set,
			// comparing both their source text and resolved type name.
			foreach (var event1 in currentClassNode.Events)
			{
				if (toSource(event1.Type) == delegateName || event1.TypeInfo.TypeName == delegateName)
				{
					return true; 
				}
			}
			return false; 
		}

		/// <summary>
		/// In the second pass it only checks the target against the closure and, on a hit, flags
		/// the call node and the enclosing member async. In the first pass there are three
		/// branches: an event fired within a configurator assembly (edge plus seed), a call
		/// matching a dialog entry (edge keyed by the entry), or else a same-assembly edge or, for
		/// adapter and library assemblies, a seed when that assembly's dialog references list the
		/// target.
		/// </summary>
		private void handleMethodCall(PrimaryExpression exprNode, string fullMethodName, string methodAssembly, bool isFiringEvent = false)
		{
			bool flippedAsync = false;
			// Example: method Save in class Ns.Form gives "Ns.Form.Save".
			string currentMethodPath = (currentClass == null ? currentMethod : currentClass + "." + currentMethod);
			if (isSecondPass && fullMethodName != null)
			{
				if (AllDialogReferences.Contains(fullMethodName))
				{
					exprNode.TypeInfo.IsAsync = true;
					if (currentTypeInfo != null)
						currentTypeInfo.IsAsync = true;
				}
			}
			else if (fullMethodName != null)
			{
				if (isFiringEvent && methodAssembly == assemblyName && (assemblyName.StartsWith("Erp.UI.Cfg.") || assemblyName == "Erp.Lib.Configurator" || assemblyName == "Erp.UI.ConfigurationRuntimeEntry"))
				{
					//Automatically placed in EODMappings.xml on anything in this list
					if (!allReferencesList.ContainsKey(fullMethodName))
					{
						allReferencesList.Add(fullMethodName, new List<string>());
					}
					if (!allReferencesList[fullMethodName].Contains(currentMethodPath))
					{
						allReferencesList[fullMethodName].Add(currentMethodPath);
					}
					// The caller also becomes a seed, so AllDialogReferences includes it and its
					// callers even though no dialog entry leads to it.
					if (!indirectRefs.Contains(currentMethodPath))
					{
						indirectRefs.Add(currentMethodPath);
					}

					exprNode.TypeInfo.IsAsync = true;
					exprNode.TypeInfo.AddAsyncUnderscore = false;

					if (currentTypeInfo != null)
						currentTypeInfo.IsAsync = true;
					flippedAsync = true;
				} else
				{
					DialogRefItem? itemFound = getDialogRefForMethod(fullMethodName);
					if (itemFound.HasValue)
					{
						// Edges are keyed by the matched dialog entry, not by the called method.
						// recurseBuildList starts from that same key.
						string dialogRef = itemFound.Value.Function == "" || itemFound.Value.Function == ":all" ? itemFound.Value.ClassIs : itemFound.Value.ClassIs + "." + itemFound.Value.Function;
						if (!IsSimpleMessageBox(dialogRef))
						{ // only generate mapping for important dialogs
							if (!allReferencesList.ContainsKey(dialogRef))
							{
								allReferencesList.Add(dialogRef, new List<string>());
							}
							if (!allReferencesList[dialogRef].Contains(currentMethodPath))
							{
								allReferencesList[dialogRef].Add(currentMethodPath);
							}
							exprNode.TypeInfo.IsAsync = true;
							// Whether an underscore is added comes from the matched entry.
							exprNode.TypeInfo.AddAsyncUnderscore = itemFound.Value.AddUnderscore;

							if (currentTypeInfo != null)
								currentTypeInfo.IsAsync = true;
							flippedAsync = true;
						}
					}
				}

				// A call that matched neither branch still becomes an edge when its target is in
				// this assembly, so a later dialog hit can climb through it.
				if (!flippedAsync) 
				{ // Not a dialog reference directly
					if (assemblyName == methodAssembly)
					{ // must STILL be true; generate mapping
						if (!allReferencesList.ContainsKey(fullMethodName))
						{
							allReferencesList.Add(fullMethodName, new List<string>());
						}
						if (!allReferencesList[fullMethodName].Contains(currentMethodPath))
						{
							allReferencesList[fullMethodName].Add(currentMethodPath);
						}
					}
					else if (methodAssembly != null && (methodAssembly.StartsWith("Ice.Adapters.") || methodAssembly.StartsWith("Erp.Adapters.") || methodAssembly.StartsWith("Csf*.Adapters.") || rules.IsLib(methodAssembly)))
					{
						if (methodAssembly == "Erp.Lib.Configurator")
						{
							// The interface name is rewritten to the generic class name so it can
							// match the assembly's dialog reference list.
							fullMethodName = fullMethodName.Replace("Erp.Lib.Configurator.Runtime.IConfigurationController", "Erp.Lib.Configurator.Runtime.ConfigurationController`1");
						}
						if (referencesManager.GetDialogRefsForAssembly(methodAssembly).Contains(fullMethodName))
						{
							// The target already reaches a dialog inside that assembly, so the
							// caller becomes a seed without an edge of its own.
							if (!indirectRefs.Contains(currentMethodPath))
								indirectRefs.Add(currentClass + "." + currentMethod);

							exprNode.TypeInfo.IsAsync = true;
							if (currentTypeInfo != null)
								currentTypeInfo.IsAsync = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only the first declared name is used. A qualifier such as IFoo.Run is cut to Run, and
		/// delete becomes _delete; any non-method node is named ctor.
		/// </summary>
		private string getMethodName(MemberNode node)
		{
			string name = "";
			if (node is MethodNode)
			{
				name = toSource(((MethodNode)node).Names[0]);
				if (name.Contains("."))
				{ // Matches into the DDW based logic (so won't have an interface qualifier)
					name = name.Substring(name.LastIndexOf('.') + 1);
				}
				if (name == "delete")
				{ // C# keyword clash
					name = "_delete";
				}
			}
			else
			{ // must be a ctor (yep, they're MemberNode too)
				name = "ctor";
			}
			return name;
		}

		/// <summary>
		/// Renders a node back to C# text through DDW's ToSource.
		/// </summary>
		protected string toSource(BaseNode expr)
		{
			StringBuilder builder = new StringBuilder();
			expr.ToSource(builder);
			return builder.ToString();
		}
	}
}
