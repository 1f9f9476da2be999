#define NET4
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DDW;
using DDW.Collections;

namespace Ice.Norvetra.TranslationTool
{
	partial class ToJavascriptVisitor:AbstractVisitor
	{
		/// <summary>
		/// Emits one parsed class as a JavaScript constructor, its prototype, static members,
		/// methods and optional script-loading helper, then recurses into nested classes. Context
		/// state such as CurrentClassGenName and CurrentParentClassName is set here and cleared or
		/// restored before returning, so nested visits depend on the order of these steps.
		/// </summary>
		public override object VisitClassDeclaration(ClassNode classDeclaration, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			string name=toSource(classDeclaration.Name);
			string className=name;
			if(!string.IsNullOrEmpty(context.CurrentNamespaceName))
				className=context.CurrentNamespaceName+"."+name;
			// A parent class name takes precedence over the namespace, so a nested class gets
			// "Parent.Name" rather than "Namespace.Name".
			if(context.CurrentParentClassName!=null)
				className=context.CurrentParentClassName+"."+name;

			string webType=rules.Inheritance.GetBaseType(className);
			string webObject=rules.GetWebObjectForClass(webType);
			
			context.CurrentWebObject=webObject;
			context.UseFindControlSyntax=rules.UseFindControlSyntax(className);

			bool isForm=rules.IsForm(className);
			bool isLibForm=isForm && rules.IsLibForm(className);

			// Non-library forms get a leading underscore ("Order" becomes "_Order"); custom-layer
			// code gets the layer suffix ("Order" with layer "Cust" becomes "Order_Cust"). All
			// generated references below use this name, not the source name.
			string className2=name;
			if(isForm && !isLibForm)
				className2="_"+name;
			else if(context.IsCustomCode && !string.IsNullOrEmpty(context.CustomLayerExt))
				className2=name+"_"+context.CustomLayerExt;

			context.CurrentClassGenName=className2;
			context.CurrentClassFullName=className;
			// Rules and the reference manager must know the current class before any member is
			// visited, because field, property and method visitors consult them.
			rules.EnterClass(context.AssemblyName,className);
			refMgr.VisitClass(className);

			//DebugHelper object
			if(isForm && !isLibForm && context.CurrentBuildMode==BuildMode.Debug)
			{
				dataStr.Append("Global.DebugHelper = new DebugHelper();");
				newLine(dataStr);
			}
			else if(className=="Script" && context.CurrentBuildMode==BuildMode.Debug)
			{
				dataStr.Append("if(Global.DebugHelper==null) Global.DebugHelper = new DebugHelper();");
				newLine(dataStr);
			}

			//Class Name
			dataStr.Append("//------------------------------");newLine(dataStr);
			dataStr.Append("//  "+className2);newLine(dataStr);
			dataStr.Append("//------------------------------");newLine(dataStr);
			
			if(rules.Inheritance.IsTypeOf(className,"Ice.Lib.Framework.LaunchFormOptions",false))
				dataStr.Append("window.");
			else
				dataStr.Append("var ");
			dataStr.Append(className2);

			//For Form we extend class
			if(isForm && className2.EndsWith("Form"))
			{
				dataStr.Append("=");
				dataStr.Append(className2);
				// The "=" and the repeated name are appended first, then the last four characters
				// of the buffer, the trailing "Form" of the repeated name, are cut off. For
				// "_OrderForm" this writes "var _OrderForm=_Order" before any namespace assignment
				// that follows.
				dataStr.Remove(dataStr.Length-4,4);
			}

			//Case of namespace inside of class
			if(!string.IsNullOrEmpty(context.CurrentParentClassGenName))
			{
				dataStr.Append("=");
				dataStr.Append(context.CurrentParentClassGenName);
				dataStr.Append(".");
				dataStr.Append(className2);
			}
			//Case of class inside of class
			else if(!string.IsNullOrEmpty(context.CurrentParentClassName))
			{
				dataStr.Append("=");
				dataStr.Append(context.CurrentParentClassName);
				dataStr.Append(".");
				dataStr.Append(className2);
			}
			else if(!string.IsNullOrEmpty(context.CurrentNamespaceName))
			{
				dataStr.Append("=");
				dataStr.Append(context.CurrentNamespaceName);
				dataStr.Append(".");
				dataStr.Append(className2);
			}

			//Class constructor
			dataStr.Append(" = function(");
			string ctorArgs="";
			if(isLibForm || rules.IsUIControl(context.CurrentNamespaceName,toSource(classDeclaration.Name),webType) || webObject=="LormevexComboBox")
				dataStr.Append("settings");
			else if(classDeclaration.Constructors.Count==1)
			{
				string argsSep="";
				foreach(ParamDeclNode arg in classDeclaration.Constructors[0].Params)
				{
					ctorArgs+=argsSep+arg.Name;
					dataStr.Append(argsSep);
					dataStr.Append(arg.Name);
					argsSep=",";
				}
			}
			else if(webObject=="LormevexReportTransaction" || webObject=="UDSingleViewTransaction" || webObject=="UDMultiViewTransaction") //must have sender in constructor
				dataStr.Append("Sender");

			//time for inmplicit interface definitions in JS
			if(className=="Erp.Shared.Lib.Configurator.InputControlValueBound")
				dataStr.Append(",_TControl,_TValue");
			dataStr.Append(")");newLine(dataStr);

			dataStr.Append("{");
			indent++;
			newLine(dataStr);
			if(context.CurrentBuildMode==BuildMode.Debug)
			{
				context.CurrentMethodName=className2;
				writeDebugEnter(dataStr);
			}

			if(webType.EndsWith(".LormevexBasePanel") || webType.EndsWith(".LormevexTrackerPanel")
				|| webType.EndsWith(".LormevexGridPanel") || webType.EndsWith(".LormevexPcControl")
				|| webType.EndsWith(".ConfigurationController")
				|| className2=="PcPageCollection" || isConfiguratorLib() || className2=="_FileDialog")
			{
				// The prototype of panel-like classes is created with {SkipProcessing:true}
				// further down; this early return keeps that prototype instance from running the
				// constructor body.
				dataStr.Append("if(arguments[0]&&arguments[0].SkipProcessing==true) return;");
				newLine(dataStr);
			}

			//Implicit interface definitions!
			if(className=="Erp.Shared.Lib.Configurator.InputControlValueBound")
			{
				dataStr.Append("this._generic=this._TControl=_TControl;"); newLine(dataStr);
				dataStr.Append("this._TValue=_TValue;"); newLine(dataStr);
				dataStr.Append("this._fulltype='Erp.Shared.Lib.Configurator.InputControlValueBound`2[' + _TControl + ',System.String]';"); newLine(dataStr);
			}

			// Set when the transaction branch below has already written its own initialisation,
			// which suppresses the ctor call emitted later.
			bool initFields=false;

			if(webObject=="LormevexTransaction" || webObject=="LormevexSingleViewTransaction" || webObject=="LormevexMultiViewTransaction" || webObject=="LormevexProcedureTrans"
				 || webObject=="FormBuilderTransaction" || webObject=="LormevexReportTransaction"
				 || webObject=="UDSingleViewTransaction" || webObject=="UDMultiViewTransaction")
			{
				newLine(dataStr);
				dataStr.Append("this.Name=\""+name+"\";");newLine(dataStr);
				dataStr.Append("this.Args=[];");newLine(dataStr);
				// The loop stops at the first falsy argument, so trailing arguments after a null,
				// zero or empty string are not copied into Args.
				dataStr.Append("for(var i=0,a; a=arguments[i]; i++) {this.Args.push(a);}");
				initFields=true;
			}

			//Get Base class names
			List<string> baseNames=new List<string>();
			foreach(IType b in classDeclaration.BaseClasses)
			{
				string name2=((TypeNode)b).Identifier.QualifiedIdentifier;
				if(name2.Contains("<"))
					name2=name2.Substring(0,name2.IndexOf("<")); //take only the name for local usage
				baseNames.Add(name2);
			}

			context.CurrentClassBaseClassNames=baseNames.ToArray();

			//Add init constructor after form constructor
			writeImpl(dataStr);
			newLine(dataStr);

			//Write child classes
			context.IsStaticFieldsMode=false;
			// Child classes are exposed on each instance here, while their own definitions are
			// only written at the end of this method.
			foreach(ClassNode childClass in classDeclaration.Classes)
			{
				dataStr.Append("this.");
				childClass.Name.AcceptVisitor(this,dataStr);
				dataStr.Append("=");
				dataStr.Append(className2);
				dataStr.Append(".");
				childClass.Name.AcceptVisitor(this,dataStr);
				dataStr.Append(";");
				newLine(dataStr);
			}

			if(webObject=="SearchOptions")
			{
				dataStr.Append("SearchOptions.call(this,");
				dataStr.Append(ctorArgs);
				dataStr.Append(");");
				newLine(dataStr);
			}

			//we will write non-static fields only in constructor. For static fields - in after the constructor
			classDeclaration.Fields.AcceptVisitor(this,dataStr);
			classDeclaration.Delegates.AcceptVisitor(this,dataStr); //fields and delegates are treated in the same manner now
			classDeclaration.Events.AcceptVisitor(this,dataStr);

			// Generic arity markers are removed before building "X.call(...)" strings;
			// LormevexReportAdapter`3 is still matched explicitly below where it survives.
			webObject=webObject.Replace("`1","").Replace("`2","");

			if(isForm)
			{
				dataStr.Append(webObject);
				dataStr.Append(".call(this,settings);");

				if(!isLibForm)
					dataStr.Append(XslTranslationsManager.GetToolsBarStruct(rules.ControlsMetadata,name));
			}
			else if(webObject=="LormevexObject")
			{
				dataStr.Append("LormevexObject.call(this,\"");
				dataStr.Append(className2);
				dataStr.Append("\");");
			}
			else if(webObject=="LormevexBaseAdapter")
			{
				dataStr.Append("LormevexBaseAdapter.call(this");
				// With no declared constructor arguments the first runtime argument is forwarded
				// instead.
				if(ctorArgs!="")
					dataStr.Append(",");
				else
					dataStr.Append(",arguments[0]");

				dataStr.Append(ctorArgs);
				dataStr.Append(");");
			}
			else if(webObject=="LormevexReportAdapter" || webObject=="LormevexReportAdapter`3")
			{
				dataStr.Append("LormevexReportAdapter.call(this");
				if(ctorArgs!="")
					dataStr.Append(",");
				else
					dataStr.Append(",arguments[0]");

				dataStr.Append(ctorArgs);
				dataStr.Append(");");
			}
			else if(webObject=="LormevexBaseLaunch")
				dataStr.Append("LormevexBaseLaunch.call(this,arguments[0]);");

			else if(webObject=="LormevexTransaction")
				dataStr.Append("LormevexTransaction.call(this, {doProcessing:true});");
			else if(webObject=="LormevexSingleViewTransaction")
				dataStr.Append("LormevexSingleViewTransaction.call(this, {doProcessing:true});");
			else if(webObject=="UDSingleViewTransaction")
				dataStr.Append("UDSingleViewTransaction.call(this, Sender, {doProcessing:true});");
			else if(webObject=="LormevexMultiViewTransaction")
				dataStr.Append("LormevexMultiViewTransaction.call(this, {doProcessing:true});");
			else if(webObject=="UDMultiViewTransaction")
				dataStr.Append("UDMultiViewTransaction.call(this, Sender, {doProcessing:true});");
			else if(webObject=="LormevexProcedureTrans")
				dataStr.Append("LormevexProcedureTrans.call(this, {doProcessing:true});");
			else if(webObject=="UDSingleViewTransaction")
				dataStr.Append("UDSingleViewTransaction.call(this, Sender, {doProcessing:true});");
			else if(webObject=="UDMultiViewTransaction")
				dataStr.Append("UDMultiViewTransaction.call(this, Sender, {doProcessing:true});");
			else if(webObject=="LormevexReportTransaction")
				dataStr.Append("LormevexReportTransaction.call(this, Sender, {doProcessing:true});");
			else if(webObject=="AppController")
				dataStr.Append("AppController.call(this, {doProcessing:true},arguments);");
			else if(rules.IsUIControl(context.CurrentNamespaceName,name,webType))
			{
				dataStr.Append(webObject+".call(this,settings);");
				dataStr.Append(XslTranslationsManager.GetToolsBarStruct(rules.ControlsMetadata,className2));
			}
			else if(webObject=="SearchOptions")
				;
			else if(webObject=="LormevexComboBox")
				dataStr.Append(webObject+".call(this,settings);");
			else if(webObject=="CallLogHelper" || webObject=="MemoHelper" || webObject=="ChangeLogHelper")
				dataStr.Append(webObject+".call(this,form);");
			else if(webObject!=name)
			{
				dataStr.Append(webObject+".call(this");
				// Base-constructor arguments are forwarded only when there is exactly one
				// constructor that calls base with arguments; otherwise the parent is called with
				// this alone.
				if(ctorArgs!="" && classDeclaration.Constructors.Count==1 && classDeclaration.Constructors[0].HasBase && classDeclaration.Constructors[0].ThisBaseArgs!=null)
				{
					foreach(ArgumentNode arg in classDeclaration.Constructors[0].ThisBaseArgs)
					{
						dataStr.Append(",");
						dataStr.Append(toSource(arg));
					}
				}

				dataStr.Append(");");
			}
				

			//Set global context for the entire class
			dataStr.Append("this._assembly=\""+context.AssemblyName+"\";");
			dataStr.Append("this._ns=\""+context.CurrentNamespaceName+"\";");

			if(webObject=="FormBuilderTransaction")
			{
				newLine(dataStr);
				dataStr.Append("this.Name=\""+name+"\";");
			}

			// Classes that already initialised themselves (transactions, forms, user controls,
			// custom code) skip the generic ctor call.
			if(!initFields && !isForm && !rules.IsUserControl(className) && !context.IsCustomCode)
			{
				//for libs that extcend CongigurationController lib (sigle inheritance only)
				//if not base constructor please
				if(!isConfiguratorLib() || baseNames.Count==0 || baseNames[0]!="ConfigurationController")
				{
					
					newLine(dataStr);
					// With one constructor the arguments are known by name; with several, all
					// runtime arguments are passed through to ctor.
					if(classDeclaration.Constructors.Count==1)
					{
						dataStr.Append(className2);
						dataStr.Append(".prototype.ctor.call(this");
						if(ctorArgs!="")
							dataStr.Append(",");
						dataStr.Append(ctorArgs);
						dataStr.Append(");");
					}
					else
						dataStr.Append("this.ctor.apply(this,arguments);");
				}
			}


			//Case of user control we need constructor at the start
			if (!(isForm || rules.IsUIControl(context.CurrentNamespaceName, name, null)) && webObject == "LormevexPanel")
			{
				newLine(dataStr);
				dataStr.Append("this.DynamicCtrl = true;");
				newLine(dataStr);
				dataStr.Append("this.ctor.apply(this,arguments);");
			}

			context.InitializeComponentAssignments=new NodeCollection<ExpressionNode>();
			// Only a method named InitializeComponent is scanned; its collected assignments are
			// replayed later in OnScriptLoaded, after the script has loaded.
			foreach(MethodNode methodDecl in classDeclaration.Methods)
			{
				if(toSource(methodDecl.Names[0])=="InitializeComponent")
				{
					InitializeComponentVisitor visitor=new InitializeComponentVisitor(rules.Inheritance);
					methodDecl.AcceptVisitor(visitor,context);

					if(context.InitializeComponentAssignments.Count>0)
					{
						newLine(dataStr);
						// The subscription is needed only when assignments were found, because
						// OnScriptLoaded is only generated in that case.
						dataStr.Append("Global.ScriptLoaded.subscribe(this.OnScriptLoaded,this,true);");
					}
				}
			}
			if(context.CurrentBuildMode==BuildMode.Debug)
			{
				newLine(dataStr);
				dataStr.Append("DebugHelper.Leave(_debug);");newLine(dataStr);
			}

			// Closes the constructor function; indent must return to the level it had before the
			// opening brace.
			indent--;newLine(dataStr);dataStr.Append("}");newLine(dataStr);

			//Class
			if(isForm)
			{
				dataStr.Append(className2);
				dataStr.Append(".prototype=new ");
				dataStr.Append(webObject);
				dataStr.Append("({SkipProcessing:true});");
			}
			else if(webObject=="Object" || webObject==name)
			{
				dataStr.Append(className2);
				dataStr.Append(".prototype=new LormevexObject();");
			}
			else
			{
				dataStr.Append(className2);
				dataStr.Append(".prototype=new ");
				
				//'LormevexReportAdapter`3' => 'LormevexReportAdapter'
				if(webObject=="LormevexReportAdapter`3")
					webObject="LormevexReportAdapter";
				
				dataStr.Append(webObject);
				if(webObject=="LormevexPanel" || webObject=="LormevexTrackerPanel" || webObject=="LormevexGridPanel" || webObject=="LormevexPcControl"  || webObject=="ConfigurationController"  || webObject=="PcPageCollection"  || isConfiguratorLib())
					dataStr.Append("({SkipProcessing:true});");
				else
					dataStr.Append("();");
			}
			newLine(dataStr);dataStr.Append(className2);dataStr.Append(".prototype._ClassName=\"");
			dataStr.Append(className2);dataStr.Append("\";");newLine(dataStr);

			// From here members are written as static assignments on the generated class name
			// instead of on this.
			context.IsStaticFieldsMode=true;
			//Writing static members here: //
			classDeclaration.Fields.AcceptVisitor(this,dataStr);
			//Write Constants
			classDeclaration.Constants.AcceptVisitor(this,dataStr);
			//Write Delegates
			classDeclaration.Delegates.AcceptVisitor(this,dataStr);

			//We just write property names, to prevent starndard invokes on JS objects
			//Properties (that goes to prototype, so they are static)
			classDeclaration.Properties.AcceptVisitor(this,dataStr);

			//Write Enums
			if(classDeclaration.Enums!=null)
				classDeclaration.Enums.AcceptVisitor(this,dataStr);

			//Find all struct names in dot.net class
			foreach(StructNode theStruct in classDeclaration.Structs)
				context.MemberStructs.Add(toSource(theStruct.Name));

			//Group methods now (explanation below)
			Hashtable newMethods=groupMethods(classDeclaration.Methods);
			// Stored in context so method visitors can resolve overloads for the whole class
			// before any method is written.
			context.CurrentClassMethods=newMethods;

			//Write methods that does not need overloading
			Hashtable publicMethods=groupConstructors(System.Linq.Enumerable.Where(classDeclaration.Constructors,constructor => !constructor.IsStaticConstructor));
			writeMethods(publicMethods,dataStr); //property functions

			//Static constructor
			ConstructorNode staticConstructor=System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(classDeclaration.Constructors,constructor => constructor.IsStaticConstructor));
			if(staticConstructor!=null)
			{
				context.CurrentMethodName="staticConstructor";
				staticConstructor.AcceptVisitor(this,dataStr);
			}

			
			//Write out generated function to onload once the Script is ready so we do not defer.
			if(context.InitializeComponentAssignments.Count>0)
			{
				// The previous flag is restored afterwards so nested visits do not inherit
				// initialize-component mode.
				bool oldInit=context.IsInitializeComponent;
				context.IsInitializeComponent=true;
				dataStr.Append(className2);
				dataStr.Append(".prototype.OnScriptLoaded=function()");
				newLine(dataStr);
				dataStr.Append("{");
				indent++;
				newLine(dataStr);
				foreach(ExpressionNode expr in context.InitializeComponentAssignments)
				{
					AssignmentExpression assn=expr as AssignmentExpression;
					if(assn!=null)
					{
						string fldName=toSource(assn.Variable);
						// Fields with a recorded control ID are bound to a control reference
						// instead of their original right-hand side.
						if(context.InitComponentIDs.ContainsKey(fldName))
						{
							//replace the symbol with the reference
							assn.Variable.AcceptVisitor(this,dataStr);
							dataStr.Append("=");
							writeControlRef(new StringPrimitive(context.InitComponentIDs[toSource(assn.Variable)],assn.RelatedToken),dataStr);
						}
						else
						{
							expr.AcceptVisitor(this,dataStr);
						}
						dataStr.Append(";");newLine(dataStr);
					}

					InvocationExpression inv=expr as InvocationExpression;
					if(inv!=null)
					{
						inv.AcceptVisitor(this,dataStr);
						dataStr.Append(";");newLine(dataStr);
					}
				}
				indent--;newLine(dataStr);
				dataStr.Append("}");newLine(dataStr);
				context.IsInitializeComponent=oldInit;
			}

			//Space out the methods
			//Now write methodsOverloading, since parameters table has all overloads for all modifyed static class methods
			foreach(Hashtable htChildMethods in newMethods.Values)
				writeMethods(htChildMethods,dataStr);

			// Invoked after all static members and methods are written, so the static constructor
			// can use them.
			if(staticConstructor!=null)
			{
				dataStr.Append(className2);
				dataStr.Append(".staticConstructor();");
				newLine(dataStr);
			}

			//In case we are defining a transaction (ut can be another form class) we have to add new function that creates adapters
			//dynamically, to prevent duplications in script section. The script section will call this function from trans file
			if(context.LoadTransScripts)
			{
				dataStr.Append(className2);
				dataStr.Append(".prototype.LoadTransScript=function()");
				newLine(dataStr);dataStr.Append("{");

				indent++;
				newLine(dataStr);

				//Include lib script load for InfoPromptForm
				if(context.AssemblyName=="Ice.UI.InfoPromptForm")
				{
					dataStr.Append("var fbScript = Global.GetScript('script/Ice.Lib.FormBuilderLib/Ice.Lib.FormBuilderLib.js');");newLine(dataStr);
					dataStr.Append("if (fbScript != '') eval(fbScript);");newLine(dataStr);
				}

				//Include adapter script load
				dataStr.Append("var adScript = Global.GetScript('script/"+context.AssemblyName+"/Adapters."+context.AssemblyName+".js');");newLine(dataStr);
				dataStr.Append("if (adScript != '') eval(adScript);");newLine(dataStr);
				
			
				if(context.AssemblyName=="Erp.UI.ConfigurationRuntimeEntry")
				{
					dataStr.Append("var extScript = Global.GetScript('script/ConfigurationFormExt.js');");newLine(dataStr);
					dataStr.Append("if (extScript != '') eval(extScript);");newLine(dataStr);
					//some ModuleControl files like ModulePages_DeliverPage.js defines Erp.Lib.Configurator.ProjectSearch.prototype.OnContentsCreated variable in methods visitor collections
					//this is why it is required also to include lib javascripts
					dataStr.Append("var libScript2 = Global.GetScript('script/Erp.Shared.Lib.Configurator/Erp.Shared.Lib.Configurator.js');");newLine(dataStr);
					dataStr.Append("if (libScript2 != '') eval(libScript2);");newLine(dataStr);
					dataStr.Append("var libScript1 = Global.GetScript('script/Erp.Lib.Configurator/Erp.Lib.Configurator.js');");newLine(dataStr);
					dataStr.Append("if (libScript1 != '') eval(libScript1);");newLine(dataStr);
				}

				//Include service script load
				dataStr.Append("var transScript = Global.GetScript('script/"+context.AssemblyName+"/"+context.AssemblyName+".js');");newLine(dataStr);
				dataStr.Append("if (transScript != '') eval(transScript);");
				
				indent--;
				newLine(dataStr);
				dataStr.Append("}");newLine(dataStr);
			}

			// Cleared before nested classes are visited so they do not pick up this class's
			// generated names.
			context.CurrentClassGenName=null;
			context.CurrentClassFullName=null;
			//Write inner classes here
			foreach(ClassNode childClass in classDeclaration.Classes)
			{
				//for namespaces this property has no sense, since they don't have function definitions
				//and alvays called explicitly from somewhere else. But for forms & controlsnamespace check just for fun
				if(isForm)
				{
					if(context.CurrentParentClassName!=null)
						context.CurrentParentClassGenName=context.CurrentParentClassName+"."+className2;
					else if(!string.IsNullOrEmpty(context.CurrentNamespaceName))
						context.CurrentParentClassGenName=context.CurrentNamespaceName+"."+className2;
				}

				context.CurrentParentClassName=className;
				childClass.AcceptVisitor(this,dataStr);
				// Reset after each child, so a class nested two levels deep does not keep the
				// outer parent's name once the inner visit returns.
				context.CurrentParentClassName=null;
				context.CurrentParentClassGenName=null;
			}

			return null;
		}

		/// <summary>
		/// Outputs the Compilation Unit, which is the start of the syntax tree.
		/// </summary>
		/// <param name="compilationUnit">The Compilation Unit node to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitCompilationUnit(CompilationUnitNode compilationUnit, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			// Aliases are collected per compilation unit and must not leak between files.
			replaceAliasList.Clear();

			//Create closure before functions creation with given assembly name
			if(!context.IsAssemblyInitialized)
			{
				dataStr.Append("Global.Assemblies[\"");
				dataStr.Append(context.AssemblyName);
				dataStr.Append("\"] = new Assembly(\"");
				dataStr.Append(context.AssemblyName);
				dataStr.Append("\");");
				context.IsAssemblyInitialized=true;
				newLine(dataStr);newLine(dataStr);
			}

			compilationUnit.Attributes.AcceptVisitor(this,data);
			compilationUnit.DefaultNamespace.AcceptVisitor(this,(StringBuilder)data);
			if(compilationUnit.Namespaces.Count>0)
			{
				foreach(NamespaceNode ns in compilationUnit.Namespaces)
				{
					ns.AcceptVisitor(this,(StringBuilder)data);
				}
				newLine(dataStr);
			}

			return null;
		}

		/// <summary>
		/// Outputs the conditional expression in C#. The Left and Right are the "true" and "false" cases. The test is the "condition".
		/// </summary>
		/// <param name="conditionalExpression">The expression to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitConditionalExpression(ConditionalExpression conditionalExpression, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			// The whole conditional is parenthesised so it keeps its grouping inside larger
			// generated expressions.
			dataStr.Append("(");
			conditionalExpression.Test.AcceptVisitor(this,(StringBuilder)data);
			dataStr.Append(" ? ");
			conditionalExpression.Left.AcceptVisitor(this,(StringBuilder)data);
			dataStr.Append(" : ");
			conditionalExpression.Right.AcceptVisitor(this,(StringBuilder)data);
			dataStr.Append(")");

			return null;
		}

		/// <summary>
		/// Outputs the constant expression in C#.
		/// </summary>
		/// <param name="constantExpression">The Constant Expression to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitConstantExpressions(ConstantExpression constantExpression, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			if(constantExpression.Value!=null)
			{
				constantExpression.Value.AcceptVisitor(this,(StringBuilder)data);
			}

			return null;
		}

		/// <summary>
		/// Outputs the constant declaration in C#. Writes each declaration, but not the entire declaration block.
		/// </summary>
		/// <param name="constantNode">The constant node to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitConstantNode(ConstantNode constantNode, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			//based on type rather than name, switch for false treatment of enums as constants
			string declaringType=constantNode.Names[0].TypeInfo.TypeName;

			foreach(QualifiedIdentifierExpression qi in constantNode.Names)
			{
				//skip fields
				if(rules.ShouldExcludeField(toSource(qi),declaringType))
					continue;

				// Constants are written as static members of the generated class name, never on
				// instances.
				dataStr.Append(context.CurrentClassGenName);
				dataStr.Append(".");
				qi.AcceptVisitor(this,(StringBuilder)dataStr);
				dataStr.Append("=");
				constantNode.Value.AcceptVisitor(this,(StringBuilder)dataStr);
				dataStr.Append(";");
				newLine(dataStr);
			}

			return null;
		}

		/// <summary>
		/// Outputs the Constructor Declaration in C#
		/// </summary>
		/// <param name="constructorDeclaration">The Constructor declaration to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitConstructorDeclaration(ConstructorNode constructorDeclaration, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;

			//for .NET form class attach trans object for future usage
			if(rules.Inheritance.IsTypeOf(context.CurrentClassFullName,"Ice.Lib.Framework.LormevexBaseForm",false) && constructorDeclaration.Params.Count>0)
			{
				//there is a very small possibility of data loss here (in MS form, if form is not inherited rather implements LormevexTransaction interface)
				if(rules.Inheritance.IsTypeOf(constructorDeclaration.Params[0].TypeInfo.TypeName,"Ice.Lib.Framework.LormevexTransaction",false)
					|| constructorDeclaration.Params[0].TypeInfo.TypeName=="Ice.Lib.Framework.ILormevexTransaction")
				{
					StringBuilder initbuilder=new StringBuilder();
					initbuilder.Append("this.trans="+constructorDeclaration.Params[0].Name+";");
					newLine(initbuilder);
					context.AddContextInstructions("first","BlockStatement",initbuilder,true);
				}
			}
			//ugly hard coading to fix InfoPromptForm constructor
			if(context.CurrentClassFullName=="Ice.UI.InfoPrompt.InfoPromptForm")
			{
				StringBuilder initbuilder=new StringBuilder();
				// Queued as the last statement, so the base form ctor runs after this.trans has
				// been assigned.
				initbuilder.Append("BaseForm.prototype.ctor.call(this,this.trans);");
				newLine(initbuilder);
				context.AddContextInstructions("last","BlockStatement",initbuilder,true);
			}

			//inherit args based on the visitor comments: Constructor with arguments
			if(constructorDeclaration.HasThis && !isConfiguratorLib())
			{
				StringBuilder initbuilder=new StringBuilder();

				// A this(...) chain becomes a ctor call with the explicit arguments, then any
				// extra default values, then an LormevexOverloadedArgs marker naming the target
				// overload. For arguments (a) with extra defaults "x" and true this writes
				// this.ctor(a,"x",true,new LormevexOverloadedArgs("...")).
				initbuilder.Append("this.ctor(");
				foreach(ArgumentNode arg in constructorDeclaration.ThisBaseArgs)
				{
					arg.AcceptVisitor(this,(StringBuilder)initbuilder);
					initbuilder.Append(",");
				}

				if(constructorDeclaration.TypeInfo.ExtraDefaultArgs!=null)
				{
					foreach(object argVal in constructorDeclaration.TypeInfo.ExtraDefaultArgs)
					{
						if(argVal is string)
							initbuilder.Append("\""+argVal.ToString()+"\"");
						else if(argVal is bool)
							initbuilder.Append(argVal.ToString().ToLower());
						else if(argVal==null)
							initbuilder.Append("null");
						else
							initbuilder.Append(argVal.ToString());

						initbuilder.Append(",");
					}
				}

				initbuilder.Append("new LormevexOverloadedArgs(\"");
				initbuilder.Append(constructorDeclaration.TypeInfo.OverloadArgs);
				initbuilder.Append("\"));");
				newLine(initbuilder);

				context.AddContextInstructions("first","BlockStatement",initbuilder,true);
			}

			if(isConfiguratorLib() || context.CurrentClassFullName.StartsWith("Ice.Lib.ServerDialogs") || context.CurrentClassFullName.StartsWith("Ice.Lib.Reporting.DynamicCriteria"))
			{
				// The base ctor is called by name only when there is exactly one base class,
				// because the name comes from CurrentClassBaseClassNames[0].
				if(constructorDeclaration.HasBase && context.CurrentClassBaseClassNames.Length==1)
				{
					StringBuilder initbuilder=new StringBuilder();

					initbuilder.Append(context.CurrentClassBaseClassNames[0]+".prototype.ctor.call(this");
					if(constructorDeclaration.ThisBaseArgs!=null)
					{
						foreach(ArgumentNode arg in constructorDeclaration.ThisBaseArgs)
						{
							initbuilder.Append(",");
							arg.AcceptVisitor(this,(StringBuilder)initbuilder);
						}
					}
					initbuilder.Append(");");
					newLine(initbuilder);

					context.AddContextInstructions("first","BlockStatement",initbuilder,true);
				}
			}

			//debug input/output
			if(context.CurrentBuildMode==BuildMode.Debug)
			{
				//ContextInstructions
				{
					StringBuilder enterBuilder=new StringBuilder();
					writeDebugEnter(enterBuilder);
					context.AddContextInstructions("first","BlockStatement",enterBuilder,true);
					
					StringBuilder exitBuilder=new StringBuilder();
					exitBuilder.Append("DebugHelper.Leave(_debug);");
					context.AddContextInstructions("last","BlockStatement",exitBuilder,true);
				}
			}

			// The body is rendered into a separate buffer first so an empty ctor can be dropped
			// and context instructions can be spliced in front of it.
			StringBuilder dataStr2=new StringBuilder();
			refMgr.VisitMethod(context.CurrentClassFullName,context.CurrentMethodName);
			constructorDeclaration.StatementBlock.AcceptVisitor(this,dataStr2);

			//ignore empy stuffs
			//special case, coz somtimes scope with contextLines does not wich means that the scope is actually empty!
			//empty ctor
			if(context.CurrentMethodName=="ctor" && dataStr2.ToString().Replace("{","").Replace("}","").Trim()=="")
				return null;

			//context.CurrentClassGenName - can be extended (if it is Form)
			dataStr.Append(context.CurrentClassGenName);
			if(constructorDeclaration.IsStaticConstructor)
				dataStr.Append(".");
			else
				dataStr.Append(".prototype.");
			dataStr.Append(context.CurrentMethodName);
			dataStr.Append("=");
			if(isAsync(constructorDeclaration))
				dataStr.Append("/*async*/ ");		
			dataStr.Append("function(");

			//Write all overload arguments
			string argComa;
			argComa="";

			foreach(ParamDeclNode arg in constructorDeclaration.Params)
			{
				dataStr.Append(argComa);
				dataStr.Append(arg.Name);
				argComa=",";
			}

			dataStr.Append(")");
			newLine(dataStr);

			{
				StringBuilder contextInstructionsBuilder=new StringBuilder();
				indent++;
				writeImpl(contextInstructionsBuilder);
				indent--;

				string contextInstructions=contextInstructionsBuilder.ToString();
				//In case of empty constructor, skip it
				if(contextInstructions.Trim()!=string.Empty)
				{
					dataStr.Append("{");
					dataStr.Append(contextInstructions);
					//remove the leading symbl from statement block
					dataStr2.Remove(0,1);
				}
			}
			dataStr.Append(dataStr2);

			newLine(dataStr);
			return null;

		}

		/// <summary>
		/// Outputs the continue statement in C#.
		/// </summary>
		/// <param name="continueStatement">The continue statement to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitContinueStatement(ContinueStatement continueStatement, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;
			dataStr.Append("continue;");

			return null;
		}

		/// <summary>
		/// Outputs the Delegate declaration in C#.
		/// </summary>
		/// <param name="delegateDeclaration">The Delegate declaration to visit.</param>
		/// <param name="data">State object send from the calling method. If used, check to make sure it hasn't made it null due to an exception.</param>
		/// <returns>The result of the visit if this method is implemanted, or null.</returns>
		public override object VisitDelegateDeclaration(DelegateNode delegateDeclaration, object data)
		{
			StringBuilder dataStr=(StringBuilder)data;
			string name=toSource(delegateDeclaration.Name);

			//ignore events
			if(isEvent(name))
				return null;
			// Static mode marks the class member as a delegate type; the namespace-level case
			// below also exposes it as a local var.
			if(context.IsStaticFieldsMode)
			{
				dataStr.Append(context.CurrentClassGenName);
				dataStr.Append(".");
				delegateDeclaration.Name.AcceptVisitor(this,dataStr);
				dataStr.Append("=");
				dataStr.Append("Delegate;");
				newLine(dataStr);
			}
			//delegates defined outside of classes (for a namespace) - treat as variables so it would be possible to refrence them
			//through namespace variable outside current context
			else if(context.CurrentClassFullName==null && context.CurrentNamespaceName!=null)
			{
				newLine(dataStr);
				dataStr.Append("var ");
				delegateDeclaration.Name.AcceptVisitor(this,dataStr);
				dataStr.Append("=");
				dataStr.Append(context.CurrentNamespaceName);
				dataStr.Append(".");
				delegateDeclaration.Name.AcceptVisitor(this,dataStr);
				dataStr.Append(" = Delegate;");
				newLine(dataStr);
			}
			else
			{
				dataStr.Append("this.");
				delegateDeclaration.Name.AcceptVisitor(this,dataStr);
				dataStr.Append(" = Delegate;");
				newLine(dataStr);
			}

			return null;
		}
	}
}
