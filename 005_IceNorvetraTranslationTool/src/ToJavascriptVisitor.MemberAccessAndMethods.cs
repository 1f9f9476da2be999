/*
 * Translates C# syntax nodes for member access, method declarations and namespace declarations
 * into JavaScript text, appending everything to the StringBuilder passed as the visitor's data
 * argument. Member access asks the rules object how to render each left-dot-right pair: as a
 * control reference, a translated member, a getter call or a typed-table row helper. It also
 * records what was touched in refMgr and in the context. Method declarations emit a static or
 * prototype function assignment, then register prologue and epilogue instructions in the context
 * before visiting the body, and remove the return-scoped ones afterwards. Namespace declarations
 * emit a registration call once per namespace name.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;

using Tools;
using DDW;

namespace Ice.Norvetra.TranslationTool {
	internal partial class ToJavascriptVisitor : AbstractVisitor {	
		#region Translation

		public override object VisitMemberAccessExpression (MemberAccessExpression memberAccessExpression, object data) {
			bool _setIndent=false;   
			StringBuilder sb=(StringBuilder)data;  

			// In custom code, this records which global custom-class variables are referenced, in
			// a list that is created on first use and never holds duplicates. When the left source
			// starts with "Script", the right source is also treated as a candidate name. For
			// example, in Script.myVar with myVar listed as global, "myVar" is added.
			if(context.IsCustomCode) {
				StringBuilder leftSideSB = new StringBuilder();
				memberAccessExpression.Left.ToSource(leftSideSB);
				string leftSideStr = leftSideSB.ToString();
				string secondLevelVar = "";
				if(leftSideStr.StartsWith("Script")) {
					if(memberAccessExpression.Right != null) {
						leftSideSB.Length=0;
						memberAccessExpression.Right.ToSource(leftSideSB);
						secondLevelVar = leftSideSB.ToString();
					}
				
				}
				
				// A global left side adds itself plus any second-level name. Otherwise only a
				// global second-level name is added.
				if(context.GlobalCustomClassVariables.Contains(leftSideStr)) {
					if(context.UsedCustomClassVariables == null) {
						context.UsedCustomClassVariables = new ArrayList();
					}
					if(!context.UsedCustomClassVariables.Contains(leftSideStr)) {
						context.UsedCustomClassVariables.Add(leftSideStr);
					}
					if(!string.IsNullOrEmpty(secondLevelVar) && !context.UsedCustomClassVariables.Contains(secondLevelVar)) {
						context.UsedCustomClassVariables.Add(secondLevelVar);
					}
				}
				else if(!string.IsNullOrEmpty(secondLevelVar) && context.GlobalCustomClassVariables.Contains(secondLevelVar)) {
					if(context.UsedCustomClassVariables == null) {
						context.UsedCustomClassVariables = new ArrayList();
					}
					if(!context.UsedCustomClassVariables.Contains(secondLevelVar)) {
						context.UsedCustomClassVariables.Add(secondLevelVar);
					}
				}
			}
			
			
			// When the right side is a control type and the left side is unknown or not the
			// transaction base type, writeControlRef may render the whole expression. If it
			// returns true, all of the general translation below is skipped.
			bool writtenControlRef=false;
			// This may be null. It is compared again further down, where the value "LINQ" selects
			// the get_Item rendering.
			string rightSideType = memberAccessExpression.Right.TypeInfo.TypeName;
			if(rightSideType!=null && rules.IsControl(rightSideType)) {
				string leftSideType = memberAccessExpression.Left.TypeInfo.TypeName;
				if(string.IsNullOrEmpty(leftSideType) || !rules.Inheritance.IsTypeOf(leftSideType,"Ice.Lib.Framework.LormevexTransaction")) {
					writtenControlRef = writeControlRef(memberAccessExpression,sb);
				}
			}
			if(!writtenControlRef) {			
				string rightString = this.toSource(memberAccessExpression.Right);
				refMgr.VisitMember(memberAccessExpression.Left.TypeInfo.TypeName,memberAccessExpression.Right.TypeInfo.TypeName,rightString);
				if(memberAccessExpression.Right.TypeInfo.IsProperty) {
					// For properties, the rules may give a full replacement for the getter
					// "get_Name". That replacement becomes the whole output and the method returns
					// at once, before any await wrapper has been opened.
					string unsupportedFunctionStr = rules.TranslateUnsupportedFunction(memberAccessExpression.Left.TypeInfo.TypeName,"get_" + rightString);
					if(unsupportedFunctionStr != null) {sb.Append(unsupportedFunctionStr);return null;}
				}
				bool hasToRemoveParent = false;
				string hasToRemoveParentReason="";
				// TranslateMember also reports, through the ref arguments, whether the parent must
				// be dropped and why. The reasons tested below are "IgnoreParent", "ToGlobal",
				// "ToGlobalType" and "SkipArgs".
				String translatedMember = rules.TranslateMember(memberAccessExpression.Left.TypeInfo.TypeName,rightString,
					memberAccessExpression.Right.TypeInfo.TypeName,context.IsLeftSideOfAssignment,ref hasToRemoveParent,ref hasToRemoveParentReason);

				// Dropping the parent works as follows. A base access becomes "this.". Otherwise
				// the expression returned by findParent is written in place of the left side. If
				// there is none and the reason is not "IgnoreParent", Left.Right is written
				// untranslated and translatedMember is set to "", so nothing more is appended
				// later.
				if(translatedMember != null && hasToRemoveParent) {
					if(memberAccessExpression.Left is BaseAccessExpression) {
						sb.Append("this.");
					}
					else {
						ExpressionNode foundParramedter = findParent(memberAccessExpression.Left);
						if(foundParramedter!=null) {
							foundParramedter.AcceptVisitor(this,sb);
						}
						else if(hasToRemoveParentReason!="IgnoreParent") {
							memberAccessExpression.Left.AcceptVisitor(this,sb);
							sb.Append(".");
							memberAccessExpression.Right.AcceptVisitor(this,sb);
							translatedMember = "";
						}
					}
				}
				else if (hasToRemoveParentReason == "ToGlobal") {
					StringBuilder leftSB = new StringBuilder();
					memberAccessExpression.Left.AcceptVisitor(this,leftSB);
					translatedMember = translatedMember.Replace("{0}",leftSB.ToString());

					context.SkipArgs = true;
				}
				else if (hasToRemoveParentReason == "ToGlobalType") {
					string _type = memberAccessExpression.Left.TypeInfo.TypeName;
					_type = _type.Replace(".Contracts","").Replace(".Proxy","").Replace(".","_");
					// Get the type for the ImplBase<t> impl name...
					if(memberAccessExpression.Left.TypeInfo.TypeName == "Brironix.ServiceModel.Channels.ImplBase`1" && this.toSource(memberAccessExpression.Right) == "UriPath" && memberAccessExpression.Left.TypeInfo.GenericType1 != null) {
						string genType1Name = memberAccessExpression.Left.TypeInfo.GenericType1.TypeName;
						if(!string.IsNullOrEmpty(genType1Name)) {
							var type = typeItVisitor.Inheritance.GetTypeByString(genType1Name);
							if(type != null && GetUriPath(type) != null) {
								_type = GetUriPath(type).Replace("/","_") + "Impl";
							}
						}
					}
					translatedMember = translatedMember.Replace("{0}",_type);
					context.SkipArgs = true;
				}
				else {
					if(isAsync(memberAccessExpression)) {
						sb.Append("(/*await*/ ");
						_setIndent = true;
					}	
					string transNamespace = null;
					// A left side that is a type may map to a translated namespace. A static
					// method call on the current class writes the generated class name, or that
					// class's translated namespace if there is one. Any other left side is visited
					// normally and parenthesised when it is itself an async invocation.
					if (memberAccessExpression.Left.TypeInfo.IsType) {
						transNamespace = rules.TranslateTypeNamespace(memberAccessExpression.Left.TypeInfo.TypeName);
					}
					if (transNamespace != null) {
						sb.Append(transNamespace);
					}
					else if (memberAccessExpression.Left.TypeInfo.TypeName == this.context.CurrentClassFullName && memberAccessExpression.Right.TypeInfo.IsMethod && memberAccessExpression.Right.TypeInfo.IsStatic) {
						string classString = context.CurrentClassGenName;
						string translatedClassString = rules.TranslateTypeNamespace(context.CurrentClassFullName);
						if(translatedClassString!=null) {
							classString = translatedClassString;
						}
						sb.Append(classString);
					}
					else {
						bool _surroundParanthesis=(memberAccessExpression.Left is InvocationExpression && isAsync(memberAccessExpression.Left));
						if(_surroundParanthesis){sb.Append("(");}
						memberAccessExpression.Left.AcceptVisitor(this,sb);
						if(_surroundParanthesis){sb.Append(")");}
						// This sets SkipArgs true only for the "SkipArgs" reason, and resets it to
						// false in every other case reaching here.
						context.SkipArgs = hasToRemoveParentReason=="SkipArgs";
					}
				}

				// Getter syntax applies only to properties on a non-empty left type for which the
				// rules ask for it. It then renders as ".get_Name()".
				bool isPropertySyntax=false;
				if(memberAccessExpression.Right.TypeInfo.IsProperty) {
					string varClass = memberAccessExpression.Left.TypeInfo.TypeName;
					if(varClass != "") {
						isPropertySyntax = rules.IsPropertySyntax(varClass,rightString,"get");
					}
				}

				string leftStr = this.toSource(memberAccessExpression.Left);
				string rightStr = this.toSource(memberAccessExpression.Right);

				// In this one runtime class, Value read from col.Value or lblCol.Value is forced
				// to getter syntax.
				if (context.CurrentNamespaceName == "Erp.Lib.Configurator.Runtime" && context.CurrentClassGenName == "InputFieldPropertiesLib") {
					if (leftStr == "col.Value" || leftStr == "lblCol.Value") {
						if (rightStr == "Value") isPropertySyntax = true;
					}
				}

				// No dot is written for "ToGlobal" or "ToGlobalType", because the template already
				// contains the left side, or for a System.Array left side. When the parent was
				// dropped, a dot is written only if a parent expression was written.
				if(translatedMember != null) {
					if(translatedMember != "") {
						if(hasToRemoveParent) {
							if(findParent(memberAccessExpression.Left) != null) {
								sb.Append(".");
							}
						} else if((hasToRemoveParentReason != "ToGlobal") && (hasToRemoveParentReason != "ToGlobalType")
						          && (memberAccessExpression.Left.TypeInfo.TypeName != "System.Array")) {
							sb.Append(".");
						}
						sb.Append(translatedMember);
					}
				}
				else if(isPropertySyntax) {
					// In rules-analysis mode, the getter is checked against the rules together
					// with its source position. The declaring type falls back to the left type
					// when it is unknown.
					if(memberAccessExpression.Left.TypeInfo.TypeName != null) {
						string declaringType = memberAccessExpression.Right.TypeInfo.DeclaringType;
						string assemblyName = memberAccessExpression.Right.TypeInfo.MethodAssembly;
						if(declaringType == null) {
							declaringType = memberAccessExpression.Left.TypeInfo.TypeName;
						}
						if(context.CurrentBuildMode == BuildMode.AnalyzeRulesFile) {
							rules.VerifyFunction(assemblyName,declaringType,
								"get_" + rightString,
								context.AssemblyName,context.CurrentClassFullName,context.CurrentMethodName,memberAccessExpression.Right.TypeInfo.IsStatic,
								context.CurrentFilePath,memberAccessExpression.Right.RelatedToken.Line,memberAccessExpression.Right.RelatedToken.Col);
						}
					}
					sb.Append(".");
					
					// DataColumn identifiers, except LormevexColumn, become a column lookup with
					// the trailing "Column" trimmed (6 characters). For example, CustIDColumn
					// renders as get_Column("CustID").
					if(memberAccessExpression.Right is IdentifierExpression && 
						memberAccessExpression.Right.TypeInfo.TypeName=="System.Data.DataColumn" && 
						((IdentifierExpression)memberAccessExpression.Right).Identifier!="LormevexColumn") {
						sb.Append("get_Column(\"");
						string identifier = ((IdentifierExpression)memberAccessExpression.Right).Identifier;
						if(identifier.EndsWith("Column")) {
							identifier = identifier.Substring(0,identifier.Length-6);
						}
						sb.Append(identifier);
						sb.Append("\")");
					}
					else {
						sb.Append("get_");
						memberAccessExpression.Right.AcceptVisitor(this,sb);
						sb.Append("()");
					}
					// The getter is recorded as "LeftType.get_Name" against the left side's
					// assembly.
					refMgr.VisitInvocation(memberAccessExpression.Left.TypeInfo.TypeName + ".get_" + this.toSource(memberAccessExpression.Right),memberAccessExpression.Left.TypeInfo.AssemblyName);
				}
				else {
					// This is the plain member path. Method calls, but not properties, are
					// verified against the rules in analysis mode.
					if(memberAccessExpression.Right.TypeInfo.IsMethod && !memberAccessExpression.Right.TypeInfo.IsProperty) {
						if(context.CurrentBuildMode == BuildMode.AnalyzeRulesFile) {
							rules.VerifyFunction(memberAccessExpression.Right.TypeInfo.MethodAssembly,memberAccessExpression.Right.TypeInfo.FullMethodName,
								context.AssemblyName,context.CurrentClassFullName,context.CurrentMethodName,memberAccessExpression.TypeInfo.IsStatic,
								context.CurrentFilePath,memberAccessExpression.Right.RelatedToken.Line,memberAccessExpression.Right.RelatedToken.Col);
						}
					}
					sb.Append(".");
					
					// Inside InitializeLaunch or LaunchForm of a class named Launch, touching the
					// transaction type sets LoadTransScripts. Touching launch form options also
					// sets it, except in assemblies containing "Erp.UIRpt.".
					if(((ConstructedTypeNode)context.CurrentClass).Name.Identifier=="Launch") {
						if(context.CurrentMethodName == "InitializeLaunch" || context.CurrentMethodName == "LaunchForm") {
							if(rules.Inheritance.IsTypeOf(memberAccessExpression.Left.TypeInfo.TypeName,"Ice.Lib.Framework.LormevexTransaction") ||
								(rules.Inheritance.IsTypeOf(memberAccessExpression.Left.TypeInfo.TypeName,"Ice.Lib.Framework.LaunchFormOptions")
								&& !context.AssemblyName.Contains("Erp.UIRpt."))) {
								//Look for references to js files that need to be loaded.
								context.LoadTransScripts = true;
							}
						}
					}
					
					bool done=false;
					// Typed-table row helpers collapse to generic names. The table name is the
					// left type's last segment without "DataTable", lowercased, so for
					// "X.CustomerDataTable" a call to AddCustomerRow matches "addcustomerrow" and
					// renders as AddRow.
					if(memberAccessExpression.Right.TypeInfo.IsMethod && !memberAccessExpression.Right.TypeInfo.IsProperty 
						&& (rules.Inheritance.GetBaseType(memberAccessExpression.Left.TypeInfo.TypeName) == "System.Data.DataTable" || rules.Inheritance.GetBaseType(memberAccessExpression.Left.TypeInfo.TypeName) == "System.Data.TypedTableBase`1")) {
						if(memberAccessExpression.Right is IdentifierExpression) {
							IdentifierExpression idt = memberAccessExpression.Right as IdentifierExpression;
							string tableName = memberAccessExpression.Left.TypeInfo.TypeName;
							tableName = tableName.Substring(tableName.LastIndexOf(".")+1);
							tableName = tableName.Replace("DataTable","").ToLower();
							if(idt!=null) {
								if(idt.Identifier.ToLower()=="add" + tableName + "row") {
									sb.Append("AddRow");
									done=true;
								}
								else if(idt.Identifier.ToLower()=="new" + tableName + "row") {
									sb.Append("NewRow");
									done=true;
								}
								else if(idt.Identifier.ToLower()=="remove" + tableName + "row") {
									sb.Append("Remove");
									done=true;
								}
							}
						}
					}
					
					// The right side is visited with LeftSideOfMemberAccessType set to the left
					// type, and the previous value is restored afterwards. A right type of "LINQ"
					// with a non-reserved name renders as get_Item("name"). A leading "this." is
					// stripped because the left side and dot are already written, so "this.Foo"
					// becomes "Foo".
					if(!done) {
						StringBuilder tempRight = new StringBuilder();
						string prevLeftSideType = context.LeftSideOfMemberAccessType;
						context.LeftSideOfMemberAccessType = memberAccessExpression.Left.TypeInfo.TypeName;
						memberAccessExpression.Right.AcceptVisitor(this,tempRight);
						context.LeftSideOfMemberAccessType = prevLeftSideType;
						if(rightSideType == "LINQ" && !rules.IsReservedName(tempRight.ToString())) {
							translatedMember = rules.TranslateMember(memberAccessExpression.Left.TypeInfo.TypeName,rightString,
								memberAccessExpression.Right.TypeInfo.TypeName,context.IsLeftSideOfAssignment,ref hasToRemoveParent,ref hasToRemoveParentReason);
							StringBuilder leftSB = new StringBuilder();
							leftSB.Append("get_Item(\"{0}\")");
							tempRight = leftSB.Replace("{0}",tempRight.ToString());
						}
						sb.Append(tempRight.ToString().StartsWith("this.") ? tempRight.ToString().Substring(5) : tempRight.ToString());
					}
				}
				string leftTypeName = memberAccessExpression.Left.TypeInfo.TypeName;
				string leftAssemblyName = memberAccessExpression.Left.TypeInfo.AssemblyName;
				// Reaching a member of a different form type records a dialog reference, classed
				// as property, method or field by the right side's TypeInfo. For properties and
				// fields, a DataSet-typed member passes its type name as forReturnDataset.
				if(leftTypeName != null && rules.IsForm(leftTypeName) && leftTypeName != context.CurrentClassFullName) {
					string forReturnDataset = null;
					if(rules.Inheritance.IsTypeOf(memberAccessExpression.Right.TypeInfo.TypeName,"System.Data.DataSet")) {
						forReturnDataset = memberAccessExpression.Right.TypeInfo.TypeName;
					}
					string rightSideString = this.toSource(memberAccessExpression.Right);
					if(memberAccessExpression.Right.TypeInfo.IsProperty) {
						context.AddDialogReference(leftTypeName,leftAssemblyName,"property",rightSideString,false,forReturnDataset);
					}
					else if(memberAccessExpression.Right.TypeInfo.IsMethod) {
						context.AddDialogReference(leftTypeName,leftAssemblyName,"method",rightSideString,false);
					}
					else {
						context.AddDialogReference(leftTypeName,leftAssemblyName,"field",rightSideString,false,forReturnDataset);
					}
				}
			}

			// This closes the await wrapper. The early getter-replacement return happens before
			// _setIndent can be true.
			if(_setIndent) {
				sb.Append(")");
			}
			return null;
		}

        /// <summary>
        /// Delegates to ImplBase.GetUriPath for the given runtime type.
        /// </summary>
        private string GetUriPath(Type theType) {
			return Brironix.ServiceModel.Channels.ImplBase.GetUriPath(theType);
        }
		/// <summary>
		/// Emits "Class.name=function(" for static methods or "Class.prototype.name=function("
		/// otherwise, then the parameters and the body. All context instructions are registered
		/// before the body is visited. The "ReturnStatement" ones, and the iterator's trailing
		/// return, are removed after the body.
		/// </summary>
		public override object VisitMethodDeclaration (MethodNode methodDeclaration, object data) {
			StringBuilder sb=(StringBuilder)data;
			bool _isStatic=isStatic(methodDeclaration);
			bool isAdapterClass = context.CurrentClassFullName.StartsWith("Ice.Adapters.") || context.CurrentClassFullName.StartsWith("Erp.Adapters.") || context.CurrentClassFullName.StartsWith("Csf*.Adapters.");
			refMgr.VisitMethod(context.CurrentClassFullName,context.CurrentMethodName);
			string methodName = context.CurrentMethodName;
			// A dotted name comes from an explicit interface implementation. The first interface
			// whose full or simple name prefixes it is stripped, so "System.IDisposable.Dispose"
			// becomes "Dispose". If the class cannot be resolved, the name is kept as it is.
			if(methodName.IndexOf(".") >= 0) {
				//Explicit interface implementations carry the interface name as a prefix; strip it
				Type ct = rules.Inheritance.GetTypeByString(this.context.CurrentClassFullName);
				if(ct != null) {
					var interfaces = ct.GetInterfaces();
					foreach(var iface in interfaces) {
						if(methodName.StartsWith(iface.FullName)) {
							methodName = methodName.Replace(iface.FullName + ".","");
							break;
						}
						else if(methodName.StartsWith(iface.Name)) {
							methodName = methodName.Replace(iface.Name+".","");
							break;
						}
					}
				}
			}
          
			if(_isStatic) {
				sb.Append(context.CurrentClassGenName);
				sb.Append(".");
				sb.Append(methodName);
				sb.Append("=");
				if(isAsync(methodDeclaration)) {
					sb.Append("/*async*/ ");
				}
				sb.Append("function(");
			}
			else {
				sb.Append(context.CurrentClassGenName);
				sb.Append(".prototype.");
				if(
					context.CurrentWebObject == "LormevexTransaction" 
						|| context.CurrentWebObject == "LormevexSingleViewTransaction" || context.CurrentWebObject == "LormevexMultiViewTransaction" 
						|| context.CurrentWebObject == "LormevexProcedureTrans" || context.CurrentWebObject == "LormevexReportTransaction"
						|| context.CurrentWebObject == "UDSingleViewTransaction" || context.CurrentWebObject == "UDMultiViewTransaction"
					) {
					// JavaScript has no overloads, so the two OnButtonClick forms on transaction
					// classes get distinct names by parameter type; OnClickNew on LormevexBaseForm is
					// split the same way.
					if(methodName.StartsWith("OnButtonClick")) {
						if(((TypeNode)methodDeclaration.Params[0].Type).GenericIdentifier=="LormevexButtonClickArgs") {
							methodName = "OnButtonClick_2";
						}
						else {
							methodName = "OnButtonClick_1";
						}
					}
				}
				sb.Append(methodName);
				if(context.CurrentWebObject == "LormevexBaseForm" && methodName=="OnClickNew") {
					if(methodDeclaration.Params.Count==1 && ((TypeNode)methodDeclaration.Params[0].Type).GenericIdentifier.ToLower()=="string") {
						sb.Append("_1");
					}
					else {
						sb.Append("_2");
					}
				}
				// This one method of this one class always gets an "_1" suffix.
				if(context.CurrentClassFullName=="Erp.UI.App.TimeAndExpenseEntry.TimeExpenseForm" && context.CurrentMethodName== "RefreshCalendarInfo") {
					sb.Append("_1");
				}
				sb.Append("=");
				if(isAsync(methodDeclaration)) {
					sb.Append("/*async*/ ");
				}
				sb.Append("function(");
			}                                      

			// An overloadedArgStart of -1 means there is no params array. Otherwise it holds that
			// parameter's zero-based position, so a params parameter in third place makes the
			// gathering loop start at arguments[2].
			int overloadedArgStart=-1;
			int paramIndex=0;
			string overloadedArgArrayVar = null;

			//Out and ref parameters are stored before each return, e.g. for "Method(out decimal x, int y, ref int z)":
			//Global.ArgManager["Out1"]=x;Global.ArgManager["Out2"]=z;

			int outParamsCount = 1;
			// This stays null when there are no out or ref parameters, and the null is what skips
			// registering their storage code below.
			StringBuilder outputParamSB=null;

			string separator="";
			// Parameters are written comma-separated. The names import, export, var, delete and
			// _type are renamed, and a verbatim "@name" becomes "_name".
			foreach(ParamDeclNode paramDecl in methodDeclaration.Params) {
				sb.Append(separator);
				string paramName = paramDecl.Name;
				if(paramDecl.Name=="import") {
					paramName = "_import";
				}
				else if(paramDecl.Name=="export") {
					paramName = "__export";
				}
				else if(paramDecl.Name=="var") {
					paramName = "__var";
				}
				else if(paramDecl.Name=="delete") {
					paramName = "__delete";
				}
				else if(paramDecl.Name=="_type") {
					paramName = "__type";
				}
				else if(paramDecl.Name.StartsWith("@")) {
					paramName = paramDecl.Name.Replace('@','_');
				}
				sb.Append(paramName);
				separator=",";
				if((paramDecl.Modifiers & Modifier.Out) == Modifier.Out || (paramDecl.Modifiers & Modifier.Ref) == Modifier.Ref) {
					if(outputParamSB == null) {
						outputParamSB = new StringBuilder();
					}
					outputParamSB.Append("Global.ArgManager[\"Out");
					outputParamSB.Append(outParamsCount.ToString());
					outputParamSB.Append("\"]=");
					outputParamSB.Append(paramName);
					outputParamSB.Append(";");
					outParamsCount++;
				}
				// Records the params parameter's position and name for the gathering code emitted
				// after the signature.
				if((paramDecl.Modifiers & Modifier.Params) == Modifier.Params) {
					overloadedArgStart = paramIndex;
					overloadedArgArrayVar = paramName;
				}

				// A default value becomes a guard at block start. For example, "int x=5" yields
				// "if(x==undefined) x=5;".
				if(paramDecl.DefaultValue != null) {
					StringBuilder paramSB = new StringBuilder();
					paramSB.Append("if(" + paramName + "==undefined) " + paramName + "=" + toSource(paramDecl.DefaultValue) + ";");
					context.AddContextInstructions("first","BlockStatement",paramSB,true);
				}
				paramIndex++;
			}
			
			// This one method of this one class receives an extra trailing parameter T.
			if(context.CurrentClassFullName == "Erp.Lib.Configurator.Runtime.DataSetInputValueProvider" && methodName == "GetInputColumnChanging") {
				sb.Append(separator);
				sb.Append("T");
			}
			
			// Adapter GetList and GetRows gain returnFormat and xslParameters. returnFormat
			// defaults to 'json' when it is null, not a string, or empty.
			if (isAdapterClass) {
				if(context.CurrentMethodName == "GetList" || context.CurrentMethodName == "GetRows") {
					sb.Append(",returnFormat,xslParameters");
					StringBuilder paramSB = new StringBuilder();
					paramSB.Append("if(returnFormat==null || !Global.IsString(returnFormat) || returnFormat=='') returnFormat='json';");
					context.AddContextInstructions("first","BlockStatement",paramSB,true);
				}
			}
			sb.Append(")");
			newLine(sb);
			// A params array may arrive as separate arguments; they are gathered from its index
			// until an undefined value or an LormevexOverloadedArgs marker.
			if(overloadedArgStart > -1) {
				// indent is raised three times and lowered three times while building this block,
				// so the shared indent level is unchanged afterwards.
				StringBuilder paramSB = new StringBuilder();
				paramSB.Append("if(!Global.IsArray(" + overloadedArgArrayVar + "))");
				indent++;
				newLine(paramSB);
				paramSB.Append("{");
				indent++;
				newLine(paramSB);
				paramSB.Append("var _params=[];");
				newLine(paramSB);
				paramSB.Append("var _idx=" + overloadedArgStart.ToString() + ";");
				newLine(paramSB);
				paramSB.Append("while(arguments[_idx]!=undefined)");
				newLine(paramSB);
				paramSB.Append("{");
				indent++;
				newLine(paramSB);
				paramSB.Append("if(arguments[_idx] instanceof LormevexOverloadedArgs) break;");
				newLine(paramSB);
				paramSB.Append("_params.push(arguments[_idx++]);");
				indent--;
				newLine(paramSB);
				paramSB.Append("}");
				newLine(paramSB);
				paramSB.Append(overloadedArgArrayVar + "=_params;");
				indent--;
				newLine(paramSB);
				paramSB.Append("}");
				indent--;
				newLine(paramSB);
				context.AddContextInstructions("first","BlockStatement",paramSB,true);
			}
			else if(methodDeclaration.IsIterator) {
				context.AddContextInstructions("first","BlockStatement",new StringBuilder("var returnArr = [];"),true);
				context.yieldBreakStatement = context.AddContextInstructions("last","BlockStatement",new StringBuilder("return returnArr;"),true);
			}

			StringBuilder sbReturnInstruction = new StringBuilder();
			ContextInstructions returnStatement=null;
	
			// In rules-analysis mode, a debug enter is placed at block start. The same leave
			// instruction is registered before each return, and also at block end for void and
			// iterator methods.
			if(context.CurrentBuildMode == BuildMode.AnalyzeRulesFile) {
				StringBuilder debugSB = new StringBuilder();
				writeDebugEnter(debugSB);
				context.AddContextInstructions("first","BlockStatement",debugSB,true);
				//Creates the Leave statement before the return, if and when it's called.
				sbReturnInstruction = new StringBuilder();
				sbReturnInstruction.Append("DebugHelper.Leave(_debug);");
				if(toSource(methodDeclaration.Type)=="void" || methodDeclaration.IsIterator) {
					context.AddContextInstructions("last","BlockStatement",sbReturnInstruction,true);
				}
				returnStatement = context.AddContextInstructions("first","ReturnStatement",sbReturnInstruction,false);
			}

			ContextInstructions outputParamsReturnStatement=null;
			//outputParamSB has instructions (if needed) set up above
			if(outputParamSB != null) {
				//If the method returns type void the instructions are added at the end of the method
				if(toSource(methodDeclaration.Type)=="void") {
					context.AddContextInstructions("last","BlockStatement",outputParamSB,true);
				}
				// Out and ref values are stored before every return as well. For void methods they
				// are also stored at block end.
				outputParamsReturnStatement = context.AddContextInstructions("first","ReturnStatement",outputParamSB,false);
			}

			// DynamicQueryAdapter methods starting with ExecuteByID first call GetBaqDataViewQuery
			// with their first argument.
			if(context.CurrentClassFullName == "Ice.Adapters.DynamicQueryAdapter" && context.CurrentMethodName.StartsWith("ExecuteByID")) {
				StringBuilder storedProceduresSB = new StringBuilder();
				storedProceduresSB.Append("this.GetBaqDataViewQuery(arguments[0]);");
				newLine(storedProceduresSB);
				context.AddContextInstructions("first","BlockStatement",storedProceduresSB,true);
			}

			//Extern methods are not supported by the web framework; an empty body is written instead
			if(isExtern(methodDeclaration)) {
				sb.Append("{");
				indent++;
				newLine(sb);
				sb.Append("// This method call is invalid because the web framework does not support methods declared using the extern modifier.");
				// The static Transaction.getSession stub returns -1 instead of an empty body.
				if (_isStatic && context.CurrentClassGenName == "Transaction" && methodName == "getSession") {
					newLine(sb);
					sb.Append("return -1;");
				}
				indent--;
				newLine(sb);
				sb.Append("}");
				newLine(sb);
			}
			else {
				methodDeclaration.StatementBlock.AcceptVisitor(this,sb);
			}
			// Removes the return-scoped instructions, so they are not left registered after this
			// method.
			if(returnStatement != null) {
				context.RemoveContextInstructions(returnStatement);
			}
			if(outputParamsReturnStatement != null) {
				context.RemoveContextInstructions(outputParamsReturnStatement);
			}
			if(context.yieldBreakStatement != null) {
				context.RemoveContextInstructions((ContextInstructions)context.yieldBreakStatement);
			}
			// Clears the local control variables collected while visiting this method.
			context.ClearLocalControlVariables();
			return null;
		}

		/// <summary>
		/// Global.AddNamespace is written only the first time a name is seen in the context, and
		/// delegates are emitted only with that first registration. Using directives, enums and
		/// nested namespaces are visited every time, and nested namespaces recurse through this
		/// same visitor.
		/// </summary>
		public override object VisitNamespaceDeclaration (NamespaceNode namespaceDeclaration,object data) {
			StringBuilder sb=(StringBuilder)data;
			if(namespaceDeclaration.Name != null && !context.HasNamespaceRef(namespaceDeclaration.Name)) {
				sb.Append("Global.AddNamespace(\"");
				namespaceDeclaration.Name.AcceptVisitor(this,sb);
				sb.Append("\");");
				context.AddNamespaceRef(namespaceDeclaration.Name);
				if(namespaceDeclaration.Delegates!=null && namespaceDeclaration.Delegates.Count>0) {
					namespaceDeclaration.Delegates.AcceptVisitor(this,sb);
				}
			}
			

			// All using directives are written before a single newline.
			if(namespaceDeclaration.UsingDirectives.Count>0) {
				foreach(UsingDirectiveNode usingDirective in namespaceDeclaration.UsingDirectives) {
					usingDirective.AcceptVisitor(this,sb);
				}

				newLine(sb);
			}
			if(namespaceDeclaration.Enums!=null) {
				newLine(sb);
				namespaceDeclaration.Enums.AcceptVisitor(this,sb);
			}
			if(namespaceDeclaration.Namespaces!=null) {
				namespaceDeclaration.Namespaces.AcceptVisitor(this,sb);
			}
			return null;
		}		
		#endregion 
	}
}
