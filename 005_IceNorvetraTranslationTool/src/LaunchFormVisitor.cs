/*
 * Walks a parsed C# compilation unit and collects the full names of types that are created with
 * new or named in using directives, keeping only those that inherit from the framework form or
 * transaction base types. It then writes a JavaScript launch stub for each into the caller's
 * StringBuilder. All visiting runs first through the base class, and stubs are written only after
 * it, followed by the script passed to the constructor. A using alias named localForm also records
 * the primary form name and its namespace.
 */
namespace Ice.Norvetra.TranslationTool
{
	using System;
	using System.Text;
	using System.Collections;
	using DDW;

	internal class LaunchFormVisitor : AbstractVisitor
	{
		// Object states
		private InheritanceManager inheritance;
		private ArrayList libraries;
		/// <summary>
		/// Holds fully qualified type names, each added once by checkType; insertion order sets the
		/// order of the emitted stubs.
		/// </summary>
		private System.Collections.ArrayList referencedTypes = new System.Collections.ArrayList();
		private String assemblyName;
		private StringBuilder script;
		private RulesManager rulesMgr;
		private string primaryForm;
		private string primaryFormNS;

		// Ctor
		public LaunchFormVisitor(String assemblyName, InheritanceManager inheritance, ArrayList libraries, StringBuilder script, RulesManager rulesManager)
		{
			this.assemblyName = assemblyName;
			this.inheritance = inheritance;
			this.libraries = libraries;
			this.script = script;
			rulesMgr = rulesManager;
		}

		public string PrimaryForm
		{
			get { return primaryForm; }
			set { primaryForm = value; }
		}

		public string PrimaryFormNS
		{
			get { return primaryFormNS; }
			set { primaryFormNS = value; }
		}

		private void checkType(string typeName)
		{
			// Skips null or empty names. A name is added only if inheritance reports that it
			// derives from either base type.
			if(typeName == null || typeName == "")
				return;

			if (!referencedTypes.Contains(typeName))
			{
				if (inheritance.IsTypeOf(typeName, "Ice.Lib.Framework.LormevexForm", false) ||
					inheritance.IsTypeOf(typeName, "Ice.Lib.Framework.LormevexTransaction", false))
				{
					referencedTypes.Add(typeName);
				}
			}
		}
		public override object VisitCompilationUnit(CompilationUnitNode compilationUnit, object data)
		{
			// The data argument must be a StringBuilder, or this cast throws; all output is
			// appended to it and the method returns null.
			StringBuilder sb = (StringBuilder)data;
			
			// Do the visiting
			base.VisitCompilationUnit(compilationUnit, data);
			
			// Process the referenced types into launch code.
			foreach(String type in referencedTypes)
			{
				// Get the normal name
				string normalName = type.Substring(type.LastIndexOf('.')+1);
				
				if(inheritance.IsTypeOf(type, "Ice.Lib.Framework.LormevexForm", false))
				{
					// Add the namespace code
					sb.Append(Environment.NewLine);
					// For "A.B.MyForm", normalName is "MyForm" and the namespace registered here
					// is "A.B".
					sb.Append("Global.AddNamespace(\"" + type.Substring(0, type.Length-normalName.Length-1) + "\");");
					sb.Append(Environment.NewLine);

					// An LormevexHostForm stub is declared with var, while every other form goes on
					// window.
					if(normalName.ToLower() == "epihostform")
						sb.Append("var ");
					else
						sb.Append("window.");

					sb.Append(normalName);
					sb.Append("=");
					sb.Append(type);
					sb.Append("=function(){");

					sb.Append("LaunchEngineForm.call(this); ");

					// The generated constructor copies its arguments into this.Args, stopping at
					// the first falsy argument.
					sb.Append("for(var i=0,a; a=arguments[i]; i++) {this.Args.push(a);} this.ASPX=\"");
					sb.Append(assemblyName);
					sb.Append(".");
					sb.Append(normalName);
					sb.Append("\"; this.Assembly=\"");
					sb.Append(assemblyName);
					sb.Append("\"; this.Name=\"");
					sb.Append(normalName);
					sb.Append("\";");

					// Close out the constructor and update the prototype with the new methods.
					sb.Append("}; ");
					sb.Append(normalName);
					sb.Append(".Assm='");
					sb.Append(assemblyName);
					sb.Append("';");
					sb.Append(normalName);
					sb.Append(".prototype=new LaunchEngineForm();");
				}
				else if(inheritance.IsTypeOf(type, "Ice.Lib.Framework.LormevexTransaction", false))
				{
					// Add the namespace code
					sb.Append(Environment.NewLine);
					sb.Append("Global.AddNamespace(\"" + type.Substring(0, type.Length-normalName.Length-1) + "\");");
					sb.Append(Environment.NewLine);

					// Transactions are always declared with var, and their constructor starts Args
					// as a fresh empty array and sets IsTransaction.
					sb.Append("var ");
					sb.Append(normalName);
					sb.Append("=");
					sb.Append(type);
					sb.Append("=function(){LaunchEngineTrans.call(this);this.Name=\"");
					sb.Append(normalName);
					sb.Append("\"; this.Args=[]; for(var i=0,a; a=arguments[i]; i++) {this.Args.push(a);}; this.IsTransaction=true;");

					// Close out the constructor and update the prototype with the new methods.
					sb.Append("}; " + normalName + ".prototype=new LaunchEngineTrans();");
				}
			}

			// The constructor's script text follows every stub; when script is null, only the
			// newline is appended.
			sb.Append(Environment.NewLine + script?.ToString());

			return null;
		}

		public override object VisitObjectCreateExpression(ObjectCreationExpression objectCreateExpression, object data)
		{
			// Assumes the created type is a TypeNode; the cast throws for any other node kind.
			checkType(((TypeNode)objectCreateExpression.Type).TypeInfo.TypeName);
			return base.VisitObjectCreateExpression (objectCreateExpression, data);
		}

		public override object VisitUsingDirective(UsingDirectiveNode @using, object data)
		{
			// Renders the using target back to source text, so checkType gets its full dotted
			// name.
			StringBuilder sb = new StringBuilder();
			((BaseNode)@using.Target).ToSource(sb);
			checkType(sb.ToString());

			if (@using.AliasName != null && "localForm" == @using.AliasName.Identifier)
			{
				string strForm = ((TypeNode)@using.Target).Identifier.QualifiedIdentifier;
				// For an alias target "A.B.MainForm", PrimaryForm becomes "MainForm" and
				// PrimaryFormNS becomes "A.B".
				primaryForm = strForm.Substring(strForm.LastIndexOf('.') + 1);
				primaryFormNS = strForm.Substring(0, strForm.Length - primaryForm.Length - 1);
			}

			return base.VisitUsingDirective (@using, data);
		}
	}
}
