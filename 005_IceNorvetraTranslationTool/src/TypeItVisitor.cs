/*
 * Walks a DDW C# syntax tree and passes each node to a ResolveTypeEngine, which does the actual
 * type resolution. Nodes that open a scope (compilation unit, named namespace, class, method,
 * constructor, accessor, block, catch clause, delegate, LINQ query) are wrapped in
 * engine.Checkpoint() before their children and engine.Reverse() after, so the engine's scope
 * calls nest the same way the tree does. Each override also fixes the order of work: most nodes
 * are resolved before their children are visited, while member access, element access,
 * parenthesized expressions, type references, fields and events are resolved after. The visitor
 * only has an engine when it is built with the assembly-taking constructor.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Ice.Norvetra.TranslationTool {
using System;
using DDW;

// This class visits the nodes in the syntax tree and resolves their types
public class TypeItVisitor : AbstractVisitor
{
	/// <summary>
	/// Set only by the assembly-taking constructor; every visit override calls into it.
	/// </summary>
	ResolveTypeEngine engine;
	/// <summary>
	/// Set from the class name each time a class is entered and not restored on leaving. It is read
	/// only by VisitObjectCreateExpression to check for BaseForm.
	/// </summary>
	private string currentClass; 

	public TypeItVisitor() : base()
	{}

	/// <summary>
	/// The assembly and the config-controller flag go straight to the engine, which the Inheritance
	/// and DatasetsDoc properties then expose.
	/// </summary>
	public TypeItVisitor(System.Reflection.Assembly assm, bool isConfigController = false)  { 
		engine = new ResolveTypeEngine(assm, isConfigController);
	}

	public InheritanceManager Inheritance { 
		get { return engine.Inheritance; }
	}

	public DatasetsRefDoc DatasetsDoc { 
		get { return engine.DatasetsDoc; }
	}

	#region TypeIt overridden visitor methods
	/// <summary>
	/// Literal primitives have no children to walk, so each primitive override only resolves the
	/// node and returns null.
	/// </summary>
	public override object VisitBooleanPrimitive(BooleanPrimitive booleanPrimitive, object data) {
		engine.Resolve(booleanPrimitive, null);
		return null;
	}

	public override object VisitCharPrimitive(CharPrimitive charPrimitive, object data) {
		engine.Resolve(charPrimitive, null);
		return null;
	}

	/// <summary>
	/// A constant is resolved first, and only then are its children visited.
	/// </summary>
	public override object VisitConstantNode(ConstantNode constantNode, object data) {
		engine.Resolve(constantNode, null);
		base.VisitConstantNode(constantNode, data);
		return null;
	}
	
	/// <summary>
	/// The body is visited before the constructor itself is resolved, and both steps happen inside
	/// the constructor's checkpoint.
	/// </summary>
	public override object VisitConstructorDeclaration(ConstructorNode constructorDeclaration, object data)
	{
		engine.Checkpoint();
		
		base.VisitConstructorDeclaration(constructorDeclaration, data);

		engine.Resolve(constructorDeclaration, null);

		engine.Reverse();
		
		return null;
	}

	public override object VisitDecimalPrimitive(DecimalPrimitive decimalPrimitive, object data) {
		engine.Resolve(decimalPrimitive, null);
		return null;
	}

	public override object VisitIntegralPrimitive(IntegralPrimitive integralPrimitive, object data) {
		engine.Resolve(integralPrimitive, null);
		return null;
	}

	public override object VisitNullPrimitive(NullPrimitive nullPrimitive, object data) {
		engine.Resolve(nullPrimitive, null);
		return null;
	}

	public override object VisitRealPrimitive(RealPrimitive realPrimitive, object data) {
		engine.Resolve(realPrimitive, null);
		return null;
	}

	public override object VisitStringPrimitive(StringPrimitive stringPrimitive, object data) {
		engine.Resolve(stringPrimitive, null);
		return null;
	}
	
	public override object VisitVoidPrimitive(VoidPrimitive voidPrimitive, object data) {
		engine.Resolve(voidPrimitive, null);
		return null;
	}
	
	/// <summary>
	/// The engine is told about the accessor before its body is visited, so the body is walked
	/// after EnterAccessorNode inside the accessor's scope.
	/// </summary>
	public override object VisitAccessorNode(AccessorNode accessorNode, object data) {
		engine.Checkpoint();
		
		engine.EnterAccessorNode(accessorNode, data);

		base.VisitAccessorNode(accessorNode, data);
		
		engine.Reverse();
		
		return null;
	}

	/// <summary>
	/// Array creation, base access and binary expressions are resolved before their operands are
	/// visited.
	/// </summary>
	public override object VisitArrayCreateExpression(ArrayCreationExpression arrayCreateExpression, object data)
	{
		engine.Resolve(arrayCreateExpression, null);
		return base.VisitArrayCreateExpression(arrayCreateExpression, data);
	}

	public override object VisitBaseReferenceExpression(BaseAccessExpression baseAccessExpression, object data)
	{
		engine.Resolve(baseAccessExpression, null);
		return base.VisitBaseReferenceExpression(baseAccessExpression, data);
	}

	public override object VisitBinaryOperatorExpression(BinaryExpression binaryOperatorExpression, object data)
	{
		engine.Resolve(binaryOperatorExpression, null);
		return base.VisitBinaryOperatorExpression(binaryOperatorExpression, data);
	}

	/// <summary>
	/// A block adds no resolution of its own; it only opens and closes a scope around its
	/// statements.
	/// </summary>
	public override object VisitBlockStatement(BlockStatement blockStatement, object data)
	{
		engine.Checkpoint();
		
		base.VisitBlockStatement(blockStatement, data);
			
		engine.Reverse();
		
		return null;
	}
	
	public override object VisitCatchClause(CatchNode catchClause, object data) {
		engine.Checkpoint();

		engine.EnterCatchClause(catchClause);
		
		base.VisitCatchClause(catchClause, data);

		engine.Reverse();
		
		return null;
	}
	
	/// <summary>
	/// Casting to ConstructedTypeNode gives access to Name. currentClass is updated before the
	/// engine enters the class, so object creations anywhere in the body see the new value.
	/// </summary>
	public override object VisitClassDeclaration(ClassNode classDeclaration, object data) {
		engine.Checkpoint();
		currentClass = toSource(((ConstructedTypeNode)classDeclaration).Name);
		
		engine.EnterClassDeclaration(classDeclaration);

		base.VisitClassDeclaration(classDeclaration, data);

		engine.Reverse();
		
		return null;
	}

	public override object VisitConditionalExpression(ConditionalExpression conditionalExpression, object data)
	{
		engine.Resolve(conditionalExpression, null);
		return base.VisitConditionalExpression(conditionalExpression, data);
	}

	/// <summary>
	/// The outermost scope: every other checkpoint in a file nests inside this one.
	/// </summary>
	public override object VisitCompilationUnit(CompilationUnitNode compilationUnit, object data)
	{
		engine.Checkpoint();
		
		engine.EnterCompilationUnit(compilationUnit);
		
		base.VisitCompilationUnit(compilationUnit, data);

		engine.Reverse();
		
		return null;
	}
	
	/// <summary>
	/// A delegate gets a scope but is never passed to Resolve.
	/// </summary>
	public override object VisitDelegateDeclaration(DelegateNode delegateDeclaration, object data) {
		engine.Checkpoint();
		
		base.VisitDelegateDeclaration(delegateDeclaration, data);
		
		engine.Reverse();
		
		return null;
	}

	/// <summary>
	/// Unlike the nodes above, an element access is resolved only after its children have been
	/// visited.
	/// </summary>
	public override object VisitElementAccessExpression(ElementAccessExpression elementAccessExpression, object data)
	{
		base.VisitElementAccessExpression(elementAccessExpression, data);

		engine.Resolve(elementAccessExpression, null);

		return null;
	}

	/// <summary>
	/// Enums are walked by the base visitor only; the engine is not called.
	/// </summary>
	public override object VisitEnumDeclaration(EnumNode enumDeclaration, object data)
	{
		return base.VisitEnumDeclaration(enumDeclaration, data);
	}
	
	public override object VisitEventDeclaration(EventNode eventDeclaration, object data)
	{
		base.VisitEventDeclaration(eventDeclaration, data);
		// Fields and events are resolved after their children, the same order as element access.
		engine.Resolve(eventDeclaration, null);
		return null;
	}

	public override object VisitFieldDeclaration(FieldNode fieldDeclaration, object data)
	{
		base.VisitFieldDeclaration(fieldDeclaration, data);
		engine.Resolve(fieldDeclaration, null);
		return null;
	}

	public override object VisitForStatement(ForStatement forStatement, object data)
	{
		engine.Resolve(forStatement, null);
		base.VisitForStatement(forStatement, data);
		return null;
	}

	/// <summary>
	/// The foreach statement is resolved twice, once before its children are visited and once
	/// after.
	/// </summary>
	public override object VisitForeachStatement(ForEachStatement foreachStatement, object data)
	{
		engine.Resolve(foreachStatement, null);
		base.VisitForeachStatement(foreachStatement, data);
            engine.Resolve(foreachStatement, null);
		return null;
	}

	/// <summary>
	/// An identifier is passed to the engine only when it is not part of a qualified name. It
	/// counts as part of one if the top of stackMap is a MemberAccessExpression, if
	/// InMemberAccessExpr was set on it, or if any entry on stackMap is a
	/// QualifiedIdentifierExpression. For example, in a.b, VisitMemberAccessExpression flags b, so
	/// b is not resolved on its own.
	/// </summary>
	public override object VisitIdentifierExpression(IdentifierExpression identifierExpression, object data)
	{
		bool inQualId = false;

		if (stackMap.Peek() is MemberAccessExpression || identifierExpression.TypeInfo.InMemberAccessExpr) { 
			inQualId = true;
		}
		else { 
			foreach (object obj in stackMap)
			{
				if (obj is QualifiedIdentifierExpression)
				{
					inQualId = true;
					break;
				}
			}
		}
		if (!inQualId)
		{
			engine.Resolve(identifierExpression, null);
		}
		
		return base.VisitIdentifierExpression(identifierExpression, data);
	}

	/// <summary>
	/// The arguments and target are visited first, and the invocation is entered afterwards.
	/// </summary>
	public override object VisitInvocationExpression(InvocationExpression invocationExpression, object data)
	{
		base.VisitInvocationExpression(invocationExpression, data);
			
		engine.EnterInvocationExpression(invocationExpression);
		
		return null;
	}

	/// <summary>
	/// The lambda is resolved, and then only an ExpressionStatement or BlockStatement body is
	/// walked. A block body gets its own checkpoint through VisitBlockStatement. A body of any
	/// other type is not visited.
	/// </summary>
	public override object VisitLambdaExpression(LambdaExpression lambdaExpression, object data) { 
		engine.Resolve(lambdaExpression, null);

		if(lambdaExpression.RightSide is ExpressionStatement) { 
			VisitExpressionStatement((ExpressionStatement)lambdaExpression.RightSide, data);
		}
		else if(lambdaExpression.RightSide is BlockStatement) { 
			VisitBlockStatement((BlockStatement)lambdaExpression.RightSide, data);
		}

		return null;
	}

	/// <summary>
	/// Inside the query's scope, only Initializer and the optional Where clause are visited.
	/// Initializer is dereferenced without a null check.
	/// </summary>
	public override object VisitLinqQueryExpression(LinqQueryExpression linqQueryExpression, object data)
	{
		engine.Checkpoint();
		engine.Resolve(linqQueryExpression, null);


		linqQueryExpression.Initializer.AcceptVisitor(this, data);
		
		if (linqQueryExpression.Where != null) { 
			linqQueryExpression.Where.AcceptVisitor(this, data);
		}


		engine.Reverse();
        
		return null;
	}

	/// <summary>
	/// Wrapping the bare declaration in a statement sends both forms through the same resolve path.
	/// </summary>
	public override object VisitLocalDeclaration(LocalDeclaration localDeclaration, object data)
	{
		return this.VisitLocalDeclarationStatement(new LocalDeclarationStatement(localDeclaration), data);
	}

	public override object VisitLocalDeclarationStatement(LocalDeclarationStatement localVariableDeclaration, object data)
	{
		engine.Resolve(localVariableDeclaration, null);
		return base.VisitLocalDeclarationStatement(localVariableDeclaration, data);
	}

	/// <summary>
	/// The method is resolved inside its own checkpoint, before its body is visited.
	/// </summary>
	public override object VisitMethodDeclaration(MethodNode methodDeclaration, object data)
	{
		engine.Checkpoint();
		
		engine.Resolve(methodDeclaration, null);
		
		base.VisitMethodDeclaration(methodDeclaration, data);

		engine.Reverse();
		
		return null;
	}
	
	/// <summary>
	/// Flagging the right operand before the base visit means VisitIdentifierExpression skips it.
	/// The whole member access is then resolved once its children are done.
	/// </summary>
	public override object VisitMemberAccessExpression(MemberAccessExpression memberAccessExpression, object data)
	{
		((BaseNode)memberAccessExpression.Right).TypeInfo.InMemberAccessExpr = true;
		
		base.VisitMemberAccessExpression(memberAccessExpression, data);
		
		engine.Resolve(memberAccessExpression, null);
		
		return null;
	}

	/// <summary>
	/// A namespace without a name is entered with no checkpoint, so what the engine records for it
	/// stays in the enclosing scope. A named namespace gets its own scope.
	/// </summary>
	public override object VisitNamespaceDeclaration(NamespaceNode namespaceDeclaration, object data) {	
			
		if (namespaceDeclaration.Name == null) { 
			engine.EnterNamespaceDeclaration(namespaceDeclaration);
			base.VisitNamespaceDeclaration(namespaceDeclaration, data);	
		} else { 
			engine.Checkpoint();
			
			engine.EnterNamespaceDeclaration(namespaceDeclaration);
			
			base.VisitNamespaceDeclaration(namespaceDeclaration, data);

			engine.Reverse();
		}

		return null;
	}

	public override object VisitObjectCreateExpression(ObjectCreationExpression objectCreateExpression, object data)
	{
		// The created type is resolved first so that it can be used as the context for initializer
		// members.
		TypeInformation returnType = engine.Resolve(objectCreateExpression, null);

		if(objectCreateExpression.Initializer != null) {
			// This walks every initializer element; with Count 0 the loop does nothing.
			for (int i=0; i<=objectCreateExpression.Initializer.Expressions.Count-1; i++) { 
				AssignmentExpression ae = objectCreateExpression.Initializer.Expressions[i] as AssignmentExpression;
				if(ae != null) { 
					((AssignmentExpression)objectCreateExpression.Initializer.Expressions[i]).RightSide.AcceptVisitor(this, data);
					// Only inside a class named BaseForm is the assigned member resolved against
					// the created type. For example, in new X { Text = y }, Text is resolved with
					// returnType for X and stored on the variable's TypeInfo.
					if(currentClass == "BaseForm") {
						ae.Variable.TypeInfo = engine.Resolve(ae.Variable, returnType);
					}
				}
			}
		}

		return base.VisitObjectCreateExpression(objectCreateExpression, data);
	}

	/// <summary>
	/// Parameters, type-of and unary expressions are resolved before their children, like the other
	/// pre-order nodes.
	/// </summary>
	public override object VisitParameterDeclarationExpression(ParamDeclNode parameterDeclarationExpression, object data)
	{
		engine.Resolve(parameterDeclarationExpression, null);
		return base.VisitParameterDeclarationExpression(parameterDeclarationExpression, data);
	}

	/// <summary>
	/// Parenthesized expressions and type references are resolved after their inner nodes.
	/// </summary>
	public override object VisitParenthesizedExpression(ParenthesizedExpression parenthesizedExpression, object data)
	{
		base.VisitParenthesizedExpression(parenthesizedExpression, data);
		
		engine.Resolve(parenthesizedExpression, null);
		
		return null;
	}

	public override object VisitPropertyDeclaration(PropertyNode propertyDeclaration, object data)
	{
		// The property is resolved first. Its children then receive propertyDeclaration.Type as
		// data instead of the incoming data.
		engine.Resolve(propertyDeclaration, null);
		return base.VisitPropertyDeclaration(propertyDeclaration, propertyDeclaration.Type);
	}

	public override object VisitTypeOfExpression(TypeOfExpression typeOfExpression, object data)
	{
		engine.Resolve(typeOfExpression, null);
		return base.VisitTypeOfExpression(typeOfExpression, data);
	}

	public override object VisitTypeReference(TypeNode typeReference, object data)
	{
		base.VisitTypeReference(typeReference, data);
			
		engine.Resolve(typeReference, null);
		
		return null;
	}
	
	public override object VisitUnaryExpression(UnaryExpression unaryExpression, object data)
	{
		engine.Resolve(unaryExpression, null);
		return base.VisitUnaryExpression(unaryExpression, data);
	}
	
	/// <summary>
	/// A using directive opens no checkpoint, so it is registered in whichever scope encloses it.
	/// </summary>
	public override object VisitUsingDirective(UsingDirectiveNode @using, object data)
	{
		engine.EnterUsingDirective(@using);
		return base.VisitUsingDirective(@using, data);
	}
	#endregion
}
}
