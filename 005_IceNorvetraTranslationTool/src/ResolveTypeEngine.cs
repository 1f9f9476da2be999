/*
 * Works out the static type of expressions, declarations and identifiers while a parsed C# syntax
 * tree is walked, and stores each result as TypeInformation on the node. A scope table maps
 * identifiers, type names and namespace prefixes to NameItem objects. The Enter methods fill that
 * table as namespaces, usings, classes, catch clauses and setters are entered, and the resolve
 * helpers add locals, parameters, loop and query variables and lambda parameters. Resolve picks a
 * helper by node kind and caches the answer on the node. Checkpoint and Reverse bracket scopes by
 * snapshotting the table. Reflection over the given assembly supplies namespaces and members,
 * overloads are chosen through OverloadsManager, and DataSet-derived types met along the way are
 * recorded in DatasetsRefDoc.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using DDW;

namespace Ice.Norvetra.TranslationTool
{
	//ResolveTypeEngine provides method calls to support resolving the type of an object in the scope of the current line
	internal class ResolveTypeEngine
	{
		//hash to hold references for types and identifiers
		Hashtable namesHash = new Hashtable();
		//lists used to verify usings in use
		List<string> usings = new List<string>();
		//hash for assemblies
		NamespacesHash namespacesHash;
		//helper objects to tell about overloaded methods and inheritance issues
		OverloadsManager overloadsManager = new OverloadsManager();
		/// <summary>
		/// Tracks type hierarchies, converts built-in type names and maps type-name strings back to
		/// System.Type objects for overload matching and DataSet checks.
		/// </summary>
		InheritanceManager inheritanceMgr = new InheritanceManager();
		/// <summary>
		/// Collects every DataSet-derived type found while resolving, from class bases, fields,
		/// locals, method return types and "::" lookups.
		/// </summary>
		DatasetsRefDoc datasetsDoc = new DatasetsRefDoc();
		//stacks used to time the Checkpoint and Reverse methods
		Stack checkpoints = new Stack();
		/// <summary>
		/// Runs parallel to checkpoints; its top entry says whether Add has run since the latest
		/// Checkpoint. Add peeks this stack, so at least one Checkpoint must be outstanding before
		/// any Add, because Peek on an empty Stack throws InvalidOperationException.
		/// </summary>
		Stack changedStack = new Stack();
		//flag to indicate if the code is a config controller (ConfigControllerTemplate or ConfigControllerInterface)
		bool isConfigController;

		//constructors
		public ResolveTypeEngine(Assembly assm, bool isConfigController = false)
		{
			// Builds the namespace lookup from the reflected assembly. It is keyed by dotted
			// namespace name, and each value is a Hashtable from short type name to Type or to a
			// type-name string.
			namespacesHash = new NamespacesHash(assm);
			this.isConfigController = isConfigController;
		}
		
		//getters and setters
		public Hashtable NamesHash
		{
			// Returns the live table, not a copy. Outside config-controller mode Reverse swaps the
			// field to a different Hashtable object, so a reference taken here before a Reverse
			// can go stale.
			get { return this.namesHash; }
		}
		public Hashtable NamespacesHash
		{
			get { return this.namespacesHash; }
		}
		public Hashtable ExtendedMethodsHash
		{
			get { return namespacesHash.ExtendedMethodsHash; }
		}
		public OverloadsManager Overloads
		{
			get { return this.overloadsManager; }
		}
		public InheritanceManager Inheritance
		{
			get { return this.inheritanceMgr; }
		}
		public DatasetsRefDoc DatasetsDoc
		{
			get { return this.datasetsDoc; }
		}

		//Checkpoint saves the current state of the engine
		public void Checkpoint()
		{
			// Hashtable.Clone is shallow: the snapshot is a new table, but the NameItem values
			// inside it are the same objects as in the live table.
			checkpoints.Push(namesHash.Clone());
			// Starts the new frame as unchanged; the first Add after this Checkpoint flips it to
			// true.
			changedStack.Push(false);
		}

		//Reverse restores a previous state that was saved with Checkpoint
		public void Reverse()
		{
			// Both stacks are popped together, so every Reverse needs a matching earlier
			// Checkpoint; Pop on an empty Stack throws InvalidOperationException.
			Hashtable checkpointNameHash = (Hashtable)checkpoints.Pop();
			bool wasChanged = (bool)changedStack.Pop();

			// When no Add ran since the matching Checkpoint, the live table still matches the
			// snapshot, so the snapshot is simply dropped.
			if (wasChanged)
			{
                // In config-controller mode the snapshot's entries are copied back into the same
                // Hashtable object, so references handed out earlier through NamesHash stay in
                // step. Otherwise the field is pointed at the snapshot object itself.
                if (isConfigController)
                {
                    this.namesHash.Clear();
                    foreach (string key in checkpointNameHash.Keys)
                    {
                        this.namesHash.Add(key, checkpointNameHash[key]);
                    }
                }
                else
                {
                    this.namesHash = checkpointNameHash;
                }
			}
		}

		//Add method is responsible for adding definitions to the names hash
		public void Add(object key, object value, string desiredType = null)
		{
			// Only the innermost frame is marked. Example: Checkpoint A, Checkpoint B, then Add
			// marks B alone. Reverse B restores B's snapshot, and that snapshot equals A's state
			// unless an Add ran between A and B, in which case A was already marked.
			if (!(bool)changedStack.Peek())
			{
				changedStack.Pop();
				changedStack.Push(true);
			}

			//if the name already exists just remove it to update
			if (this.namesHash.Contains(key))
			{
                //keep a previous method that is declared in the desired type
				if (desiredType != null &&
                    value is MemberInfoItem && 
                    this.namesHash[key] is MemberInfoItem &&
                    ((MemberInfoItem)this.namesHash[key]).Item is MethodInfo && 
                    ((MemberInfoItem)value).Item is MethodInfo)
				{
					// Reached only when both the stored and the new value wrap MethodInfo and a
					// desired type name was given; enterType passes the entered class's FullName
					// here.
					MethodInfo oldValue = (MethodInfo)((MemberInfoItem)this.namesHash[key]).Item;
					MethodInfo newValue = (MethodInfo)((MemberInfoItem)value).Item;
					//keep the desired type info if possible
					if (oldValue.DeclaringType.FullName == desiredType &&
						newValue.DeclaringType.FullName != desiredType)
					{
						// Keeps a method declared on the desired type over a same-named method
						// from another declaring type. With FlattenHierarchy, for example, an
						// inherited overload listed later does not replace the class's own method.
						// The frame is still marked changed.
						return;
					}
				}

				// When a member takes over a name that held a TypeItem, the type is kept under key
				// + "~type". Example: a class Part and a property Part give "Part" for the member
				// and "Part~type" for the class, which resolveType reads when isTypeItem is true,
				// as for constructors.
				if (this.namesHash[key] is TypeItem && value is MemberInfoItem)
				{
					//keep the type item in case the next reference is a class constructor
					if (namesHash.Contains(key+"~type"))
						namesHash.Remove(key + "~type");
					// The earlier removal of any old "~type" entry is needed because Hashtable.Add
					// throws ArgumentException on a key that already exists.
					this.namesHash.Add(key+"~type", this.namesHash[key]);
				}
				// Remove then Add is the update path, since Hashtable.Add throws on an existing
				// key; the indexer is not used.
				this.namesHash.Remove(key);
			}

			// A new key needs no replacement rules and goes straight in.
			this.namesHash.Add(key, value);
		}

		//IsClassMember answers if a given method is part of the inherited class declaration or not
		public bool IsClassMember(string identifier)
		{
			// Uses the plain lookup path without a parent prefix, so only names reachable from the
			// current scope table or namespaces are considered.
			return resolveType(identifier,false).IsClassMember;
		}
		
		//resolveType methods are useful to find what a predicate is in string format
		//for the HTML document creation
		private TypeInformation resolveType(string pretext, string identifier,bool isTypeItem=false)
		{
			// With no prefix this is an ordinary lookup of the identifier alone.
			if (pretext == null)
			{
				return resolveType(identifier,isTypeItem);
			}

			TypeInformation result = new TypeInformation();
			string dims = "";

			//can we resolve just the prefix from the existing hashtable?
			if (namesHash.Contains(pretext))
			{
				// A trailing "[]" is stripped before the member lookup on the prefix's item and
				// added back at the end. Example: prefix "Foo", identifier "Bar[]" resolves Bar on
				// Foo, and a result X becomes "X[]".
				if (identifier.EndsWith("[]"))
				{
					dims = "[]";
					identifier = identifier.Substring(0, identifier.Length - 2);
				}
				result = ((NameItem)this.namesHash[pretext]).Resolve(identifier);
				// For list-like prefixes whose item cannot resolve the member, the lookup retries
				// on System.Linq.Enumerable so extension members such as Select or Where still get
				// a type.
				if (result.TypeName==null &&
					(pretext == "System.Collections.ArrayList" ||
					pretext.EndsWith("IEnumerable`1") ||
					pretext.EndsWith("List`1") ||
					pretext == "Erp.Shared.Lib.Configurator.InputCollection"))
				{
					//if we cannot resolve the type using the template information we can rely on C#'s information
					return resolveType("System.Linq.Enumerable", identifier, isTypeItem);
				}
			}
			else
			{
				// An unknown prefix is joined to the identifier with a dot and sent through the
				// single-name path, which splits it again at the first dot.
				result = resolveType(pretext + "." + identifier);
			}

			// Concatenation turns a null TypeName into an empty string, so an unresolved lookup
			// through this overload ends with TypeName "" rather than null.
			result.TypeName = result.TypeName + dims;

			return result;
		}
		private TypeInformation resolveType(string identifier)
		{
			return resolveType(identifier, false);
		}
		//resolve type's main method to return a string that describes the type of a given predicate
		private TypeInformation resolveType(string identifier,bool isTypeItem)
		{
			// Generic type nodes turn Func<...> into "Func`N"; prefixing "System." lets that name
			// match the System namespace entries.
			if (identifier.StartsWith("Func`"))
			{
				identifier = "System." + identifier;
			}

			TypeInformation result = new TypeInformation();

			if (identifier == null || identifier == String.Empty)
				return result;

			// Built-in names are normalised by InheritanceManager before any lookup. In type
			// contexts a TypeItem saved under "~type" by Add wins over the member that took its
			// plain name.
			identifier = inheritanceMgr.ConvertBuiltInType(identifier);

			//TypeItems are items that were previously defined with their metadata
			if (isTypeItem && namesHash.Contains(identifier + "~type"))
				return ((NameItem)namesHash[identifier + "~type"]).Resolve("");

			//try resolving directly
			if (namesHash.Contains(identifier))
			{
				// A direct hit is resolved with an empty member path. If the item carries no
				// assembly name, the recorded usings are tried in the order entered, and the first
				// namespace that resolves the name with an assembly name supplies the result.
				result = ((NameItem)this.namesHash[identifier]).Resolve("");
				if (String.IsNullOrEmpty(result.AssemblyName))
				{
					foreach (string strUsing in usings)
					{
						if (namespacesHash.Contains(strUsing))
						{
							TypeInformation typeInfo =
								new NamespaceTypesItem(this, strUsing, namespacesHash[strUsing], false, false).Resolve(identifier);
							if (!String.IsNullOrEmpty(typeInfo.AssemblyName))
							{
								result = typeInfo;
								break;
							}
						}
					}
				}
			}
			else if (identifier.Contains("::"))
			{
				// Names containing "::" are only resolved when the whole string is not a
				// namespace. They are split at the last dot into namespace and type part, for
				// example "N.T::m" into "N" and "T::m".
				if (!namespacesHash.Contains(identifier))
				{
					if (identifier.Contains("."))
					{
						string nameSpace = identifier.Substring(0, identifier.LastIndexOf("."));
						string type = identifier.Substring(identifier.LastIndexOf(".") + 1);
						if (namespacesHash.Contains(nameSpace))
						{
							NameItem typeItem =
									new NamespaceTypesItem(this, nameSpace, namespacesHash[nameSpace], false, false);
							result = typeItem.Resolve(type);
							// When the resolved type derives from DataSet but is not DataSet
							// itself, its Type object is fetched from the namespace table and
							// recorded.
							string doubleColonIdentifier = result.TypeName;
							if (doubleColonIdentifier != null && doubleColonIdentifier != "System.Data.DataSet" &&
                                inheritanceMgr.IsTypeOf(doubleColonIdentifier, "System.Data.DataSet"))
							{
								// The namespace item's Item is its Hashtable from short type name
								// to Type, so the key is the part after the last dot. Example:
								// "N.OrderData" is looked up as "OrderData".
								System.Type dsType = (System.Type)((Hashtable)typeItem.Item)[doubleColonIdentifier.Substring(doubleColonIdentifier.LastIndexOf('.') + 1)];
								if (dsType != null)
								{
									datasetsDoc.Add(dsType);
								}
							}
						}
					}
				}
			}
			else
			{
				//split the string at first dot
				IdentifierSplit pieces = new IdentifierSplit(identifier);
				//try with the first part
				if (namesHash.Contains(pieces.FirstPart))
				{
					// The first dotted part names a known item and the rest is resolved as its
					// member path. Example: "order.Lines.Count" resolves "Lines.Count" on the item
					// bound to "order".
					result = ((NameItem)this.namesHash[pieces.FirstPart]).Resolve(pieces.Identifier);
				}
					//try with namespaces
				else if (namespacesHash.Contains(pieces.FirstPart))
				{
					// Otherwise the first part may be a root namespace, and the rest is resolved
					// against that namespace's types.
					result = new NamespaceTypesItem(this, pieces.FirstPart, namespacesHash[pieces.FirstPart], false, false).Resolve(pieces.Identifier);
				}
			}
			
			// An identifier that matches none of the branches leaves an empty TypeInformation.
			return result;
		}
		//helper methods that allow to facilitate things
		private string toSource(object obj)
		{
			// Renders a syntax node or type back to source text, which serves as the key for the
			// scope table. Any other object yields an empty string.
			StringBuilder source = new StringBuilder();
			if (obj is BaseNode)
				((BaseNode)obj).ToSource(source);
			else if (obj is IType)
				((IType)obj).ToSource(source);

			return source.ToString();
		}

        public void EnterAccessorNode(AccessorNode accessorNode, object type)
		{
			// Only set accessors introduce a name; get accessors leave the table as it is.
			if (accessorNode.Kind == "set")
			{
				// The type argument is cast to ExpressionNode, so it must be the property's type
				// node. Resolve returns a cached TypeInfo only when its name is non-empty, so the
				// second call runs resolution again.
				TypeInformation typeInfo = this.Resolve((ExpressionNode)type, null);
				if (typeInfo.TypeName == null)
					typeInfo = this.Resolve((ExpressionNode)type, null);
				// Binds the implicit setter parameter "value" to the property's type, so lookups
				// of value inside the setter body resolve.
				if (typeInfo != null && typeInfo.TypeName != null)
					this.Add("value", new TypeNameItem(this, "value", typeInfo.TypeName, typeInfo.AssemblyName, false, typeInfo.IsEnum, typeInfo.GenericType1, typeInfo.GenericType2, typeInfo.GenericTResult));
			}
		}

		public void EnterCatchClause(CatchNode catchClause)
		{
			// A catch clause without a variable name adds nothing to the table.
			if(catchClause.Identifier != null)
			{
				String identifier = toSource(catchClause.Identifier);
				TypeInformation typeInfo = Resolve((ExpressionNode) catchClause.ClassType, null);
				String type = typeInfo.TypeName;
				if (type == null)
				{
					typeInfo = this.Resolve((ExpressionNode)catchClause.ClassType, null);
					type = typeInfo.TypeName;
				}

				// The variable is added even when its type stayed unresolved; its item then
				// carries a null type name.
				this.Add(identifier, new TypeNameItem(this, identifier, type, typeInfo.AssemblyName, false, typeInfo.IsEnum, typeInfo.GenericType1, typeInfo.GenericType2, typeInfo.GenericTResult));
			}
		}

		public void EnterClassDeclaration(ClassNode classDeclaration)
		{
			// Generic constraints bind each type parameter to the constraint type's existing item.
			// Example: where T : Base makes "T" resolve through the entry for Base, so members
			// used on T get Base's member types.
			if (classDeclaration.Generic != null && classDeclaration.Generic.Constraints != null)
			{
				foreach (var constraint in classDeclaration.Generic.Constraints)
				{
					var typeParamSource = toSource(constraint.TypeParameter);
					foreach (var constraintExp in constraint.ConstraintExpressions)
					{
						if (constraintExp.Expression is TypeNode)
						{
							var typeNode = toSource((TypeNode)constraintExp.Expression);
							// Only constraint expressions that are type nodes already in the table
							// are used. If several qualify, the last one wins because each Add
							// replaces the earlier entry.
							var typeItem = (NameItem)namesHash[typeNode];
							if (typeItem != null)
							{
								// This goes through Add, so the checkpoint is marked as changed and
								// a parameter name already in the table is replaced.
								this.Add(typeParamSource, typeItem);
							}
						}
					}
				}
			}
			// Class declarations enter with non-public members included, so private fields and
			// methods of the class resolve inside its body.
			this.enterType(toSource(classDeclaration.Name),false);
		}

		private void enterType(string typeName, bool publicOnlyFlg)
		{
			//Find listed type either globally or in an applicable namespace
			string assemblyName = null;
			// The declared name is tried as written, then with "`1" and "`2". Example: class
			// Repo<T> may be listed only as "Repo`1".
			NameItem typeItem = NamesHash[typeName] as NameItem;
			if (typeItem == null)
			{
				typeItem = NamesHash[typeName + "`1"] as NameItem;
			}
			if (typeItem == null)
			{
				typeItem = NamesHash[typeName + "`2"] as NameItem;
			}
			// Only a TypeItem carries a System.Type to reflect on; a TypeNameItem or a missing
			// name adds no members.
			if (typeItem != null && typeItem is TypeItem)
			{
				//Add type members to the hash table
				Type type = (Type)typeItem.Item;

				// The full type name is passed to Add as the desired type, so methods declared on
				// this class win over same-named methods from other declaring types.
				assemblyName = type.FullName;
				MemberInfo[] members;
				// A base class that itself derives from DataSet, but is not DataSet directly, is
				// recorded with its assembly's simple name. Example: class X : OrderData, where
				// OrderData : DataSet, records X.
				if (type.BaseType != null && type.BaseType.Name != "DataSet")
				{
					Type dataSetBaseType = typeof(System.Data.DataSet);
					if (dataSetBaseType != null && dataSetBaseType.IsAssignableFrom(type.BaseType))
					{
						DatasetsDoc.Add(type, type.BaseType.Assembly.GetName().Name);
					}
				}

				//Add type hierarchy to the inheritance hash
				Inheritance.Add(type);
				// Reflection does not return private members of base classes even with NonPublic;
				// FlattenHierarchy adds public and protected static members of base types.
				if (publicOnlyFlg)
				{
					members = type.GetMembers(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
				}
				else
				{
					members = type.GetMembers(BindingFlags.Static | BindingFlags.Public 
										| BindingFlags.NonPublic
										| BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				}
				foreach (var member in members)
				{
                    // Nested types go in under their simple name as TypeItems, so references to
                    // them inside the class resolve without qualification.
                    if (member.MemberType == MemberTypes.NestedType)
					{
						Add(member.Name, new TypeItem(this, member.Name, (Type)member, true, ((Type)member).IsEnum));
					}
					else 
					{
						// Fields typed as a direct DataSet subclass are recorded. A field of a
						// DataTable subclass records the DataSet subclass that declares that table
						// class, as typed datasets nest their table types.
						if (member.MemberType==MemberTypes.Field)
						{
							FieldInfo fi=(FieldInfo)member;
							if (fi.FieldType.BaseType != null && fi.FieldType.BaseType.Name == "DataSet")
							{
								DatasetsDoc.Add(fi.FieldType);
							}
							else if (fi.FieldType.BaseType != null && fi.FieldType.BaseType.Name == "DataTable" )
							{
								Type declaringType = fi.FieldType.DeclaringType;
								if(declaringType != null && declaringType.BaseType != null
								   && declaringType.BaseType.Name == "DataSet")
								{
									DatasetsDoc.Add(declaringType);
								}
							}
						}
						// A member does not replace an existing enum entry of the same name,
						// unless the member is named Type, View or .ctor. Example: with enum
						// Status in the table, a property Status is skipped, so Status.Open keeps
						// resolving to the enum.
						if (member.Name=="Type" || member.Name=="View" || member.Name==".ctor" ||
							!this.namesHash.Contains(member.Name) || 
							!((NameItem)this.namesHash[member.Name]).Resolve("").IsEnum)
						{
							// Members are added after nested types, so a member sharing a nested
							// type's name pushes that type to its "~type" key through Add.
							Add(member.Name, new MemberInfoItem(this, member.Name, member, true, false), assemblyName);
						}
					}
				}

				//Add the types as well to the hash table
				Add(type.Name, new TypeItem(this, "this", type, false, (type.IsEnum)));

				// "this" and the class's own name both bind to the class type once members are in,
				// so member lookups through either resolve.
				Add("this", new TypeItem(this, "this", type, false, (type.IsEnum)));

				//add base class declaration also to hash
				if (type.BaseType != null)
				{
					// "base" is what resolveBaseAccessExpression looks up; classes without a base
					// type, such as System.Object, add no such entry.
					Add("base", new TypeItem(this, "base", type.BaseType, false, type.BaseType.IsEnum));
				}
			}
			

		}

		public void EnterInvocationExpression(InvocationExpression invocationExpression)
		{
			// A fresh TypeInformation is built from the left side's fields, so later changes to
			// the call's info do not touch the left node's object.
			TypeInformation ti = invocationExpression.LeftSide.TypeInfo;

			invocationExpression.TypeInfo = (new TypeInformation(ti.TypeName,
				ti.AssemblyName, ti.IsClassMember, ti.IsProperty, ti.IsEnum, ti.GenericType1, ti.GenericType2, ti.GenericTResult));
			// The receiver's System.Type, looked up from its type name, is passed to the overload
			// search.
			System.Type type = Inheritance.GetTypeByString(ti.TypeName, false);
			// Argument types are only gathered when the left side was marked overloaded; otherwise
			// the copied left-side info stands.
			if (invocationExpression.LeftSide.TypeInfo.IsOverloaded)
			{
				Type[] argumentTypes = new Type[invocationExpression.ArgumentList.Count];
				for (int i = 0; i <= invocationExpression.ArgumentList.Count-1; i++)
				{
					ExpressionNode arg = invocationExpression.ArgumentList[i].Expression;
					TypeInformation argtypeInfo = arg.TypeInfo;
					// Arguments not yet typed are resolved here, which also caches the result on
					// each argument node.
					if (argtypeInfo == null || argtypeInfo.TypeName == null)
					{
						argtypeInfo = Resolve(arg, null);
					}
					// For a Func-typed argument the last type argument (GenericTResult) is used
					// instead of the Func type. Example: an argument of type Func<Row,bool>
					// contributes its bool argument.
					string argTypeName = (argtypeInfo.GenericTResult != null) ? argtypeInfo.GenericTResult.TypeName : argtypeInfo.TypeName;
					// Out and ref arguments are flagged to GetTypeByString through the argument's
					// IsOut and IsRef properties.
					argumentTypes[i] =
						Inheritance.GetTypeByString(argTypeName, 
                                                        invocationExpression.ArgumentList[i].IsOut ||
                                                        invocationExpression.ArgumentList[i].IsRef);
				}

				ArrayList extraDefaultArgs = null;
				// The overload search takes the method's full name, receiver type and argument
				// types, returns a path string, and may return a list that is stored as
				// ExtraDefaultArgs.
				string overloadedPath = overloadsManager.GetOverloadPath(Inheritance,
                                                                             invocationExpression.LeftSide.TypeInfo.FullMethodName,
                                                                             type,argumentTypes, out extraDefaultArgs);
				// The result is rebuilt from just the type name, the assembly name and the chosen
				// overload path.
				invocationExpression.TypeInfo = new TypeInformation(invocationExpression.LeftSide.TypeInfo.TypeName,
					invocationExpression.LeftSide.TypeInfo.AssemblyName, overloadedPath);
				if (extraDefaultArgs != null)
					invocationExpression.TypeInfo.ExtraDefaultArgs = extraDefaultArgs;
			}
		}

		public void EnterNamespaceDeclaration(NamespaceNode namespaceDeclaration)
		{
			// A namespace declaration without a name is entered as "DefaultNamespace"; isCurrent
			// makes the types of every enclosing prefix visible.
			if(namespaceDeclaration.Name == null)
			{
				enterNamespace("DefaultNamespace", "", true);
			}
			else
			{
				enterNamespace(toSource(namespaceDeclaration.Name), "", true);
			}
		}
		private void enterNamespace(String namespaceName, String alias, bool isCurrent)
		{
			//save the current namespaceName string for resolving types when leaving
			this.usings.Add(namespaceName);

			// Every entered name, known or not, was appended to usings, which resolveType scans in
			// that order; duplicates are kept.
			if (namespacesHash.Contains(namespaceName))
			{
				//Add the hashtable of the namespace containing classes and members to the hash 
				//and make the namespace string alias as well
				Hashtable namespaceToAdd = (Hashtable) namespacesHash[namespaceName];
				// Registers each dotted prefix and each relative suffix as a namespace item. For a
				// using directive isCurrent is false, so only the named namespace's own types
				// become visible, through addNamespaceTypes below.
				addNamespaceRefs(namespaceName, "", isCurrent);
				if(alias!="")
				{
					// A namespace alias, such as using D = System.Data, gets its own item pointing
					// at the same type table.
					Add(alias, new NamespaceTypesItem(this, alias, namespaceToAdd, false, false));
				}

				//Handle any types directly defined in the current namespace
				addNamespaceTypes(namespaceName, namespaceToAdd);
			}
			else
			{
				if(alias != "")
				{
					// A name that is not a namespace can still be an alias for a type, such as
					// using L = N.List; the alias is added only if the target resolves to a type
					// name.
					TypeInformation typeInfo = this.resolveType(namespaceName);
					if(typeInfo.TypeName != null)
						Add(alias, new TypeNameItem(this, alias, typeInfo.TypeName, typeInfo.AssemblyName, false, typeInfo.IsEnum, typeInfo.GenericType1, typeInfo.GenericType2, typeInfo.GenericTResult));
				}
			}
		}

		private void addNamespaceRefs(String namespaceStr, String prefix, bool isCurrent)
		{
			// Trace for "A.B.C" with prefix "": the keys A, A.B and A.B.C are registered if known.
			// Recursion with prefix "A" registers B and B.C, then prefix "A.B" registers C, so
			// relative suffixes map to the full namespaces.
			if(prefix!="")
				prefix = prefix + ".";
			string temp = "";
			foreach(String nameSpace in namespaceStr.Split('.'))
			{
				if(temp != "")
				{
					temp += ".";
				}
				temp += nameSpace;
				if (namespacesHash.Contains(prefix + temp))
				{
					// Passes no desired type, so an existing entry under the same key is simply
					// replaced.
					Add(temp, new NamespaceTypesItem(this, temp, namespacesHash[prefix + temp], false, false), null);
					if(isCurrent)
					{
						addNamespaceTypes(temp, (Hashtable) namespacesHash[prefix + temp]);
					}
				}
			}
			// Recursion drops the first dotted part each time and stops once the remaining
			// Identifier is empty; nested calls pass isCurrent false, so types are added only for
			// absolute prefixes.
			IdentifierSplit pieces = new IdentifierSplit(namespaceStr);
			if(pieces.Identifier.Length > 0)
			{
				addNamespaceRefs(pieces.Identifier, prefix + pieces.FirstPart, false);
			}
		}

		private void addNamespaceTypes(string namespaceName, Hashtable nsTypes)
		{
			IDictionaryEnumerator enumerator = nsTypes.GetEnumerator();
			while(enumerator.MoveNext())
			{
				// Namespace tables hold either Type objects or plain type-name strings; entries of
				// any other kind are ignored.
				if(enumerator.Value is Type)
				{
					Type objType = (Type) enumerator.Value;
					// This one nested type would otherwise be added under the same key as a root
					// namespace and replace that namespace's item, so it is skipped.
					if (enumerator.Key.ToString() == "Erp" && objType.FullName.EndsWith("WellKnownAssemblyNames+Erp"))
					{
						continue;
					}
					Add(enumerator.Key, new TypeItem(this, enumerator.Key.ToString(), objType, false, objType.IsEnum));
				}
				else if(enumerator.Value is string)
				{
					// String entries become name-only items with no System.Type behind them.
					Add(enumerator.Key, new TypeNameItem(this, enumerator.Key.ToString(), (string) enumerator.Value, false, false));
				}
			}
		}

		public void EnterUsingDirective(UsingDirectiveNode usingDirective)
		{
			// Alias directives pass the alias text; plain usings pass "", and both enter with
			// isCurrent false.
			string usingAlias = "";
			if(usingDirective.IsAlias)
				usingAlias = toSource(usingDirective.AliasName);
			enterNamespace(toSource(usingDirective.Target),usingAlias, false);
		}

		public void EnterCompilationUnit(CompilationUnitNode compilationUnitNode)
		{
			// Only the usings list is reset per file; names already in the scope table remain
			// unless a Reverse restores an earlier snapshot.
			this.usings.Clear();
		}
	
		/*************************************************************************/
		//Code suite that has to do with Resolving different types of code objects
		public TypeInformation Resolve(BaseNode node, TypeInformation parentType,bool isTypeItem=false)
		{
			// Any node that already holds a non-empty type name is returned as is, so a second
			// visit, or a type set earlier by another helper, skips resolution.
			if (node.TypeInfo.TypeName!=null && node.TypeInfo.TypeName!="")
			{
				return node.TypeInfo;
			}

			TypeInformation result = new TypeInformation();

			// The first matching check wins, so subclass tests must precede base-class tests, as
			// the OutNode note shows. Member access whose text contains "::" falls to the final
			// branch so resolveType's "::" handling applies.
			if (node is ArrayCreationExpression)
				result = this.resolveArrayCreationExpression((ArrayCreationExpression) node, parentType);
			else if (node is BaseAccessExpression)
				result = this.resolveBaseAccessExpression((BaseAccessExpression) node, parentType);
			else if (node is BinaryExpression)
				result = this.resolveBinaryExpression((BinaryExpression) node, parentType);
			else if (node is ConditionalExpression)
				result = this.resolveConditionalExpression((ConditionalExpression) node, parentType);
			else if (node is ConstantNode)
				result = this.resolveConstantNode((ConstantNode) node, parentType);
			else if (node is ConstructorNode)
				result = this.resolveConstructorNode((ConstructorNode) node, parentType);
			else if (node is ElementAccessExpression)
				result = this.resolveElementAccessExpression((ElementAccessExpression) node, parentType);
			else if (node is EventNode)
				result = this.resolveEventDeclaration((EventNode) node, parentType);
			else if (node is ForStatement)
				result = this.resolveForStatement((ForStatement) node, parentType);
			else if (node is ForEachStatement)
				result = this.resolveForeachStatement((ForEachStatement) node, parentType);
			else if (node is InvocationExpression)
				result = this.resolveInvocationExpression((InvocationExpression) node, parentType);
			else if (node is FieldNode)
				result = this.resolveFieldDeclaration((FieldNode) node, parentType);
			else if (node is LambdaExpression)
				result = this.resolveLambdaExpression((LambdaExpression) node, parentType);
			else if (node is LinqQueryExpression)
				result = this.resolveLinqQueryExpression((LinqQueryExpression) node, parentType);
			else if (node is LiteralNode)
				result = this.resolveLiteralNode((LiteralNode) node);
			else if (node is LocalDeclarationStatement)
				result = this.resolveLocalDeclaration((LocalDeclarationStatement) node, parentType);
			else if (node is MemberAccessExpression && (!this.toSource(node).Contains("::")))
				result = this.resolveMemberAccessExpression((MemberAccessExpression) node, parentType);
			else if (node is MethodNode)
				result = this.resolveMethodNode((MethodNode) node, parentType);
			else if (node is ObjectCreationExpression)
				result = this.resolveObjectCreationExpression((ObjectCreationExpression) node, parentType);
			else if (node is OutNode)	//NOTE: the OutNode class is a derived class of RefNode so it needs to be before!
				result = this.resolveOutNode((OutNode) node, parentType);
			else if (node is ParenthesizedExpression)
				result = this.resolveParenthesizedExpression((ParenthesizedExpression) node, parentType);
			else if (node is ParamDeclNode)
				result = this.resolveParameterDeclarationExpression((ParamDeclNode) node, parentType);
			else if (node is PredefinedTypeNode)
				result = this.resolvePredefinedTypeNode((PredefinedTypeNode) node, parentType);
			else if (node is PropertyNode)
				result = this.resolvePropertyDeclaration((PropertyNode) node, parentType);
			else if (node is RefNode)
				result = this.resolveRefNode((RefNode) node, parentType);
			else if (node is TypeNode)
				result = this.resolveTypeNode((TypeNode) node, parentType);
			else if (node is TypeOfExpression)
				result = this.resolveTypeOfExpression((TypeOfExpression) node, parentType);
			else if (node is UnaryCastExpression)
				result = this.resolveUnaryCastExpression((UnaryCastExpression) node, parentType);
			else if (node is UnaryExpression)
				result = this.resolveUnaryExpression((UnaryExpression) node, parentType);
			else
				result = resolveType(parentType == null ? null : parentType.TypeName, this.toSource(node), isTypeItem);
			
			// Every result, including an empty one, is cached on the node; parents such as
			// invocations later read node.TypeInfo directly.
			node.TypeInfo = result;
			return result;

		}

		private TypeInformation resolveArrayCreationExpression(ArrayCreationExpression arrayCreationExpression, TypeInformation parentType)
		{
			// The element type is resolved first; Inheritance registers the array type by name,
			// and the result is that name plus "[]". Example: new int[3] resolving int to
			// System.Int32 gives "System.Int32[]".
			TypeInformation typeInfo = Resolve(arrayCreationExpression.Type, parentType);
			TypeInformation result = new TypeInformation();

			if (typeInfo.TypeName != null)
			{
				this.Inheritance.AddArrayOfType(typeInfo.TypeName);
				result = new TypeInformation(typeInfo.TypeName + "[]", typeInfo.AssemblyName);
			}
			
			return result;

		}
		
		private TypeInformation resolveBaseAccessExpression(BaseAccessExpression baseAccessExpression, TypeInformation parentType)
		{
			// Resolves the "base" entry that enterType added, then resolves the accessed member
			// with the base type as parent, so names are looked up on the base class.
			TypeInformation baseTypeInfo = this.resolveType(@"base");
			return Resolve(baseAccessExpression.Expression, baseTypeInfo);
		}

		private TypeInformation resolveBinaryExpression(BinaryExpression binaryExpression, TypeInformation parentType)
		{
			TypeInformation result = new TypeInformation();
			TypeInformation left = Resolve(binaryExpression.Left, parentType);
			// For the dot operator the right side is resolved in type mode, so a class name
			// shadowed by a member is looked up under its "~type" key.
			TypeInformation right = Resolve(binaryExpression.Right, parentType, (binaryExpression.Op == TokenID.Dot));
			switch (binaryExpression.Op)
			{
				// All of these operators take the left operand's type. Example: p as T yields the
				// type of p, and a ?? b yields the type of a.
				case TokenID.DoublePipe:
				case TokenID.DoubleAmpersand:
				case TokenID.Equal:
				case TokenID.GreaterOrEqual:
				case TokenID.GreaterThan:
				case TokenID.LessOrEqual:
				case TokenID.LessThan:
				case TokenID.NotEqual:
				case TokenID.Not:
				case TokenID.In:
				case TokenID.Is:
				case TokenID.As:
				case TokenID.QuestionQuestion:
				case TokenID.Pipe:			//Trying to resolve p as PeriodCloseDtl whenever this is used: ip.IsNull(Db.PeriodCloseDtl::PICloseSW) || p as PeriodCloseDtl ...
				case TokenID.Ampersand:		//Trying to resolve X target as $A11.PartTranEntryRow whenever this is used: target& PartTranEntryRow partTranRow = target as PartTranEntryRow;
					result = left;
					break;
				// Only == is typed as System.Boolean here.
				case TokenID.DoubleEqual:

					result = new TypeInformation("System.Boolean", "mscorlib");
					break;

				// Member access through . or -> takes the type of the accessed member on the
				// right.
				case TokenID.MinusGreater:
				case TokenID.Dot:

					result = right;
					break;
				
				// Arithmetic with one unknown side takes the known side's type; with both unknown
				// the result is System.Object.
				case TokenID.Plus:
				case TokenID.Minus:
				case TokenID.Times:
				case TokenID.Divide:
				case TokenID.Modulo:			
					string leftTypeName = left.TypeName;
					string rightTypeName = right.TypeName;
					
					if (leftTypeName == null && rightTypeName == null)
					{
						result = new TypeInformation("System.Object", "mscorlib");
					}
					else if (leftTypeName == null && rightTypeName != null)
					{
						result = right;
					}
					else if (rightTypeName == null && leftTypeName != null)
					{
						result = left;
					}
					else 
					{
						// Lower index means wider result. Example: Int32 (7) with Double (3) gives
						// Double; String (1) with Int32 gives String. A name not in the table,
						// such as System.Decimal, counts as index 0, so Decimal with Int32 gives
						// System.Object.
						ArrayList alTypeTable = new ArrayList(new string[]{"System.Object", 
					                                                      "System.String", 
					                                                      "System.DateTime", 
					                                                      "System.Double", 
					                                                      "System.Single", 
					                                                      "System.Int64", 
					                                                      "System.UInt64",
					                                                      "System.Int32",
					                                                      "System.UInt32",
					                                                      "System.Int16",
					                                                      "System.UInt16",
					                                                      "System.Boolean"});
						int leftIndex = alTypeTable.IndexOf(leftTypeName);
						int rightIndex = alTypeTable.IndexOf(rightTypeName);
						if (leftIndex == -1)
						{
							leftIndex = 0;
						}
						if (rightIndex == -1)
						{
							rightIndex = 0;
						}
						// On equal indexes the right side's entry is chosen, which is the same
						// name.
						if (leftIndex < rightIndex)
						{
							result = new TypeInformation((String) alTypeTable[leftIndex], "mscorlib");
						}
						else 
						{
							result = new TypeInformation((String) alTypeTable[rightIndex], "mscorlib");
						}
					}
					break;
			}
			return result;
		}

		private TypeInformation resolveBooleanExpression(BaseNode baseNode, TypeInformation parentType)
		{
			// Takes no input into account: the result is always System.Boolean, as used for the !
			// operator.
			return new TypeInformation("System.Boolean", "mscorlib");
		}

		private TypeInformation resolveConditionalExpression(ConditionalExpression conditionalExpression, TypeInformation parentType)
		{
			// Only the Left operand decides the type; the other operands are not resolved here.
			return Resolve(conditionalExpression.Left, parentType);
		}

		private TypeInformation resolveConstantNode(ConstantNode constantNode, TypeInformation parentType)
		{
			// A constant declaration is typed by its first name alone, and that type is copied to
			// every declared name only when it resolved.
			TypeInformation result = Resolve(constantNode.Names[0], null);
			if (result.TypeName != null)
			{
				foreach (QualifiedIdentifierExpression identifierExpression in constantNode.Names)
				{
					identifierExpression.TypeInfo = result;
				}
				
			}
			return result;
		}

		private TypeInformation resolveConstructorNode(ConstructorNode constructorNode, TypeInformation parentType)
		{
			// The constructor's type is resolved in type mode, so the class's "~type" entry is
			// used when a member of the same name took the plain key.
			TypeInformation ti = Resolve(constructorNode.Type, null, true);

			// Only constructors that chain to another constructor match arguments; the overload
			// search gets no receiver type here.
			if (constructorNode.HasThis)
			{
				Type[] argumentTypes = new Type[constructorNode.ThisBaseArgs.Count];
				for (int i = 0; i <= constructorNode.ThisBaseArgs.Count - 1; i++)
				{
					ExpressionNode arg = constructorNode.ThisBaseArgs[i].Expression;
					TypeInformation argtypeInfo = arg.TypeInfo;
					if (argtypeInfo.TypeName == null)
					{
						argtypeInfo = this.Resolve(arg, null);
					}
					argumentTypes[i] = 
						Inheritance.GetTypeByString(argtypeInfo.TypeName, 
                                                        false);
				}

                // The chosen overload path is stored on the constructor's own TypeInformation as
                // OverloadArgs.
                string overloadedPath = overloadsManager.GetOverloadPath(Inheritance, ti.FullMethodName, null, argumentTypes, out var extraDefaultArgs);
				ti.OverloadArgs = overloadedPath;
				if (extraDefaultArgs != null)
					ti.ExtraDefaultArgs = extraDefaultArgs;
			}

			return ti;
		}

		private TypeInformation resolveLambdaExpression(LambdaExpression lambdaExpression, TypeInformation parentType)
		{
			TypeInformation result = new TypeInformation();
			// A lambda is typed only by parameter count: N parameters give "System.Func`(N+1)",
			// and no parameter list gives "System.Func". Example: x => x.Id becomes
			// "System.Func`2"; its body is not examined.
			string lambdaIdentifier = "Func" + (lambdaExpression.Params != null ? "`" + (lambdaExpression.Params.Count + 1).ToString() : "");
			result.TypeName = "System." + lambdaIdentifier;
			return result;
		}

		private TypeInformation resolveLinqQueryExpression(LinqQueryExpression linqQueryExpression, TypeInformation parentType)
		{
			// Each from clause types its range variable from the collection's first generic
			// argument, or else from the element type of an array, and adds it to the table. The
			// query as a whole is always typed IEnumerable`1 with no element type.
			foreach (FromExpression fromExp in linqQueryExpression.FromExpressions)
			{
				TypeInformation result = Resolve(fromExp.Collection, parentType);
				if (result.GenericType1 != null)
				{
					fromExp.Identifier.TypeInfo.TypeName = result.GenericType1.TypeName;
					string fromExpIdentifier = toSource(fromExp.Identifier);
					var genericType = result.GenericType1;
					Add(fromExpIdentifier, new TypeNameItem(this, fromExpIdentifier, genericType.TypeName, null, false, false, genericType.Parameters1, genericType.Parameters2));
				}
				else if (fromExp.Identifier.TypeInfo.TypeName == null && fromExp.Collection.TypeInfo.TypeName != null)
				{
					string typeName = fromExp.Collection.TypeInfo.TypeName;
					if (typeName.EndsWith("[]"))
					{
						// Replace removes every "[]", so a jagged "T[][]" collection also yields
						// "T".
						fromExp.Identifier.TypeInfo.TypeName = typeName.Replace("[]", "");
						string fromExpIdentifier = toSource(fromExp.Identifier);
						Add(fromExpIdentifier, new TypeNameItem(this, fromExpIdentifier, fromExp.Identifier.TypeInfo.TypeName, false, false));
					}
				}
				// The collection's TypeInfo is set to the resolved result, even when that result
				// is empty.
				fromExp.Collection.TypeInfo = result;
			}
			// Trying to resolve: IEnumerable<Bool> isSmallSizeDisabled = from id in customizingList where id.Key == btn.Name && id.DisableOnSmallWindow select id.DisableOnSmallWindow;
			linqQueryExpression.TypeInfo = new TypeInformation("System.Collections.Generic.IEnumerable`1", "mscorlib");
			return linqQueryExpression.TypeInfo;
		}

		private TypeInformation resolveLiteralNode(LiteralNode node)
		{
			TypeInformation result = new TypeInformation();

			// Every integral literal maps to Int32 and every real literal to Decimal, whatever its
			// suffix; null maps to System.DBNull.
			if(node is BooleanPrimitive)
				result = new TypeInformation("System.Boolean", "mscorlib");
			else if(node is CharPrimitive)
				result = new TypeInformation("System.Char", "mscorlib");
			else if(node is DecimalPrimitive)
				result = new TypeInformation("System.Decimal", "mscorlib");
			else if(node is IntegralPrimitive)
				result = new TypeInformation("System.Int32", "mscorlib");
			else if(node is NullPrimitive)
				result = new TypeInformation("System.DBNull", "mscorlib");
			else if(node is RealPrimitive)
				result = new TypeInformation("System.Decimal", "mscorlib");
			else if(node is StringPrimitive)
				result = new TypeInformation("System.String", "mscorlib");
			else if(node is VoidPrimitive)
				result = new TypeInformation("System.Void", "mscorlib");
			return result;
		}

		private TypeInformation resolveElementAccessExpression(ElementAccessExpression elementAccessExpression, TypeInformation parentType)
		{
			// An indexer's element type comes from the indexed expression's type. Arrays drop
			// "[]", "`1" types use their first generic argument, "`2" types their second, such as
			// a dictionary's value, and anything else looks up its Item member.
			TypeInformation result = elementAccessExpression.LeftSide.TypeInfo;
			if (result.TypeName == null)
			{
				result = this.Resolve(elementAccessExpression.LeftSide, parentType);
			}
			if (result.TypeName != null)
			{
				string typeName = result.TypeName;
				if (typeName.EndsWith("[]"))
				{
					result = this.resolveType(typeName.Substring(0, typeName.Length - 2));
				}
				else if (result.TypeName.EndsWith("`1") && result.GenericType1 != null)
				{
					result = this.resolveType(result.GenericType1.TypeName);
				}
				else if (result.TypeName.EndsWith("`2") && result.GenericType2 != null)
				{
					result = this.resolveType(result.GenericType2.TypeName);
				}
				else
				{
					// Example: an indexer on a type T without generic info resolves "T.Item", the
					// default name of a C# indexer property.
					result = this.resolveType(typeName + ".Item");
				}
			}

			// Index expressions are resolved only so their own nodes get cached types; their
			// results do not affect the element type.
			foreach (ExpressionNode expression in elementAccessExpression.Expressions)
			{
				Resolve(expression, parentType);
			}

			return result;
		}

		private TypeInformation resolveEventDeclaration(EventNode eventDeclaration, TypeInformation parentType)
		{
			// Events, like fields and constants, are typed by the first declared name, and the
			// type is copied to all names only if it resolved.
			TypeInformation result = Resolve(eventDeclaration.Names[0], null);
			if(result.TypeName != null)
			{
				foreach(QualifiedIdentifierExpression identifierExpression in eventDeclaration.Names)
				{
					identifierExpression.TypeInfo = result;
				}

				eventDeclaration.TypeInfo = result;
			}
			return result;
		}

		private TypeInformation resolveFieldDeclaration(FieldNode fieldDeclaration, TypeInformation parentType)
		{
			// The field's type comes from resolving its first name; other names in the same
			// declaration receive it only when resolution succeeded.
			TypeInformation result = Resolve(fieldDeclaration.Names[0], null);
			if (result.TypeName != null)
			{
				foreach(QualifiedIdentifierExpression identifierExpression in fieldDeclaration.Names)
				{
					identifierExpression.TypeInfo = result;
				}
			}
			return result;
		}

		private TypeInformation resolveForStatement(ForStatement forStatement, TypeInformation parentType)
		{
			// Only the loop test is resolved. The method returns null, and Resolve stores that
			// null as the for node's TypeInfo.
			forStatement.Test.TypeInfo = this.Resolve(forStatement.Test, null);
			return null;
		}

		private TypeInformation resolveForeachStatement(ForEachStatement foreachStatement, TypeInformation parentType)
		{
			// The collection is resolved and cached. A non-empty result replaces the collection
			// node's TypeInfo, which supplies the element type below.
			TypeInformation result = Resolve(foreachStatement.Collection, parentType);
			if (!String.IsNullOrEmpty(result.TypeName))
			{
				foreachStatement.Collection.TypeInfo = result;
			}
			if (string.IsNullOrEmpty(foreachStatement.Iterator.TypeInfo.TypeName))
			{
				// Example: foreach (var r in rows), with rows typed List`1 of Row, adds r as Row,
				// including Row's own generic arguments.
				if (foreachStatement.Collection.TypeInfo.GenericType1 != null)
				{
					var genericType = foreachStatement.Collection.TypeInfo.GenericType1;
					foreachStatement.Iterator.TypeInfo.TypeName = genericType.TypeName;
					string iteratorName = foreachStatement.Iterator.Name;
					Add(
                        foreachStatement.Iterator.Name,
                        new TypeNameItem(this, iteratorName, genericType.TypeName, null, false, false, genericType.Parameters1, genericType.Parameters2));
				}
				else if (foreachStatement.Iterator.Type != null)
				{
					// Without generic info, the iterator's written type is resolved from its
					// source text and registered under the iterator's name.
					foreachStatement.Iterator.TypeInfo = resolveType(this.toSource(foreachStatement.Iterator.Type));
					string iteratorName = foreachStatement.Iterator.Name;
					Add(foreachStatement.Iterator.Name, new TypeNameItem(this, iteratorName, foreachStatement.Iterator.TypeInfo.TypeName, false, false));
				}
				// As a last resort an array collection gives its element type, with every "[]"
				// removed by Replace.
				if (foreachStatement.Iterator.TypeInfo.TypeName == null && foreachStatement.Collection.TypeInfo.TypeName != null)
				{
					string typeName = foreachStatement.Collection.TypeInfo.TypeName;
					if (typeName.EndsWith("[]"))
					{
						foreachStatement.Iterator.TypeInfo.TypeName = typeName.Replace("[]", "");
						string iteratorName = foreachStatement.Iterator.Name;
						Add(foreachStatement.Iterator.Name, new TypeNameItem(this, iteratorName, foreachStatement.Iterator.TypeInfo.TypeName, false, false));
					}
				}
			}
			// The foreach statement itself always gets an empty TypeInformation; only its
			// collection and iterator are typed.
			return new TypeInformation();
		}

		private TypeInformation resolveInvocationExpression(InvocationExpression invocationExpression, TypeInformation parentType)
		{
			GenericParameter givenGenericParameter = null;

			// A lambda passed as the first argument has its first parameter typed before the call
			// is resolved, so lookups inside the lambda body find it. Example: orders.Where(o =>
			// ...), with orders List`1 of Order, adds o as Order.
			if (invocationExpression.ArgumentList.Count > 0 && invocationExpression.ArgumentList[0].Expression is LambdaExpression)
			{
				LambdaExpression lambdaExpression = (LambdaExpression)(invocationExpression.ArgumentList[0].Expression);
				if (lambdaExpression.Params != null && lambdaExpression.Params.Count > 0)
				{
					string paramIdentifier = lambdaExpression.Params[0].Name;
					// Trying to resolve: allAnnotations.Select(annotation => { return ((IList)customAnnotationData).Contains(
					if (invocationExpression.LeftSide is MemberAccessExpression)
					{
						// The receiver is resolved with no parent; its first generic argument, or
						// its array element type, gives the lambda parameter's type.
						TypeInformation leftSide = Resolve(((MemberAccessExpression)invocationExpression.LeftSide).Left, null);
						if (leftSide.GenericType1 != null)
						{
							lambdaExpression.Params[0].TypeInfo.TypeName = leftSide.GenericType1.TypeName;
							givenGenericParameter = leftSide.GenericType1;
							Add(paramIdentifier, new TypeNameItem(this, paramIdentifier, givenGenericParameter.TypeName, null, false, false, givenGenericParameter.Parameters1, givenGenericParameter.Parameters2));
						}
						else if (leftSide.TypeName != null && leftSide.TypeName.EndsWith("[]"))
						{
							lambdaExpression.Params[0].TypeInfo.TypeName = leftSide.TypeName.Replace("[]", "");	
							Add(paramIdentifier, new TypeNameItem(this, paramIdentifier, lambdaExpression.Params[0].TypeInfo.TypeName, false, false));
							givenGenericParameter = new GenericParameter(lambdaExpression.Params[0].TypeInfo.TypeName);
						}
					}
				}
			}
			// Trying to be smart and see if we could substitute significant parameters when arguments are used in consideration of generic types
			TypeInformation result = Resolve(invocationExpression.LeftSide, parentType);
			// When the call's left side gives no type, a Func, or one listed service base type,
			// the first generic argument's name is used as the call's type instead.
			if (string.IsNullOrEmpty(result.TypeName) || result.TypeName.StartsWith("System.Func") || result.TypeName == "Brironix.ServiceModel.Channels.ImplBase")
			{
				if (result.GenericType1 != null && !string.IsNullOrEmpty(result.GenericType1.TypeName))
				{
					result.TypeName = result.GenericType1.TypeName;
				}
			}
			// A generic placeholder named T in the result is replaced by the lambda parameter's
			// element type found above.
			if (givenGenericParameter != null && result.GenericType1 != null && result.GenericType1.TypeName == "System.Dynamic.Utils.T")
			{
				result.GenericType1 = givenGenericParameter;
			}
			return result;
		}

		private TypeInformation resolveLocalDeclaration(LocalDeclarationStatement localDeclarationStatement, TypeInformation parentType)
		{
			// The declared type is resolved first. If it failed, or gave only the
			// System.Collections.Generic namespace, and the first declarator is initialised with
			// new, the type comes from that object-creation expression.
			TypeInformation typeInfo = Resolve(localDeclarationStatement.Type, null);
			if (typeInfo.TypeName == null || typeInfo.TypeName == "" || typeInfo.TypeName == "System.Collections.Generic")
			{
				if (toSource(localDeclarationStatement.Type).StartsWith("System.Collections.Generic"))
				{
					if (localDeclarationStatement.Declarators[0].Initializer is ObjectCreationExpression)
					{
						ObjectCreationExpression initializer1 = (ObjectCreationExpression)localDeclarationStatement.Declarators[0].Initializer;
						typeInfo = Resolve(initializer1.Type, null);
					}
				}
			}
			string name = typeInfo.TypeName;
			for (int i = 0; i < localDeclarationStatement.Declarators.Count; i++)
			{
				// With var or dynamic each initialised declarator takes its initializer's type; a
				// declarator without an initializer reuses the previous declarator's type name.
				if (toSource(localDeclarationStatement.Type) == "var" || toSource(localDeclarationStatement.Type) == "dynamic")
				{
					if (localDeclarationStatement.Declarators[i].Initializer != null)
					{
						typeInfo = Resolve(localDeclarationStatement.Declarators[i].Initializer, null);
						name = typeInfo.TypeName;
					}
				}
				string identifier = toSource(localDeclarationStatement.Declarators[i].Identifier);
				// Every declarator is added, even with a null type name, so the name shadows any
				// outer entry in the current scope.
				this.Add(identifier, new TypeNameItem(this, identifier, name, typeInfo.AssemblyName, false, false, typeInfo.GenericType1, typeInfo.GenericType2, typeInfo.GenericTResult));
			}

			// DataSet-derived local types are recorded, except DataSet itself and types whose name
			// starts with the excluded core prefix.
			if (name != null && !name.StartsWith("Ice.Core") && name!="System.Data.DataSet" && this.Inheritance.IsTypeOf(name, @"System.Data.DataSet"))
			{
				System.Type type = this.Inheritance.GetTypeByString(name, false); 
				if (type != null)
				{
					this.DatasetsDoc.Add(type);
				}
			}
			return typeInfo;
		}

		private TypeInformation resolveMemberAccessExpression(MemberAccessExpression memberAccessExpression, TypeInformation parentType)
		{
			// A cached type on the right side is used as is. Otherwise the left side is resolved,
			// or taken from its cache, and the right side is then resolved as a member of the left
			// type.
			TypeInformation result = memberAccessExpression.Right.TypeInfo;
			if (String.IsNullOrEmpty(result.TypeName))
			{
				TypeInformation left = memberAccessExpression.Left.TypeInfo;
				if (left.TypeName == null)
				{
					left = Resolve(memberAccessExpression.Left, parentType);
				}
				// The Current member of one listed generic enumerator is mapped to a fixed nested
				// class name, since the member lookup does not supply it.
				if (left.DeclaringType == "Erp.Lib.Configurator.Runtime.BidirectionalEnumerator`1" && left.TypeName == "Current")
                {
                    left.TypeName = "Erp.UI.App.ConfigurationRuntimeEntry.ConfigurationSeq"; // This is a type item for a nested class, it is derived and available wherever a derived member exists
				}
 				if (left.TypeName != null)
				{
					result = Resolve(memberAccessExpression.Right, left);
					// A dictionary's Values collection takes the dictionary's value type as its
					// element type. Example: d.Values with d typed Dictionary`2 of string and Row
					// gets element Row.
					if (result.TypeName == "System.Collections.Generic.ValueCollection" && left.GenericType2 != null)
					{
						result.GenericType1.TypeName = left.GenericType2.TypeName;
						result.GenericType2 = null;
					}
					if (result.GenericType2 != null && result.GenericType2.TypeName == "System.Collections.Generic.TValue" && left.GenericType2 != null)
					{
						result.GenericType2.TypeName = left.GenericType2.TypeName;
					}
					// Generic placeholders from extension methods, TSource and T, are replaced by
					// the left side's first generic argument. Example: rows.Where with rows List`1
					// of Row gets element Row.
					if (left.GenericType1 != null && result.GenericType1 != null)
					{
						if (result.GenericType1.TypeName == "System.Linq.TSource" || result.GenericType1.TypeName == "System.Dynamic.Utils.T")
						{
							result.GenericType1 = left.GenericType1;
						}
					}
					// Trying to resolve to Product record: currentPropertiesDictionary[ConfigurationItem.Product].ResetToSummary = false;
					if (left.TypeName == "System.Collections.Generic.KeyValuePair`2" && this.toSource(memberAccessExpression.Right) == "Value" && left.GenericType2 != null)
					{
						// The Value of a KeyValuePair, the Value of a Lazy, FirstOrDefault on an
						// IEnumerable and Control on one listed bound-control type take the left
						// side's generic argument. The member is matched by its source text.
						result.TypeName = left.GenericType2.TypeName;
						result.GenericType1 = left.GenericType2.Parameters1;
						result.GenericType2 = left.GenericType2.Parameters2;
					}
					if (left.TypeName == "System.Lazy`1" && this.toSource(memberAccessExpression.Right) == "Value" && left.GenericType1 != null)
					{
						result.TypeName = left.GenericType1.TypeName;
						result.GenericType1 = left.GenericType1.Parameters1;
						result.GenericType2 = left.GenericType1.Parameters2;
					}
					if (left.TypeName == "System.Collections.Generic.IEnumerable`1" && this.toSource(memberAccessExpression.Right) == "FirstOrDefault" && left.GenericType1 != null)
					{
						result.TypeName = left.GenericType1.TypeName;
						result.GenericType1 = left.GenericType1.Parameters1;
						result.GenericType2 = left.GenericType1.Parameters2;
					}
					if (left.TypeName == "Erp.Shared.Lib.Configurator.InputControlBound`1" && this.toSource(memberAccessExpression.Right) == "Control" && left.GenericType1 != null)
					{
						result.TypeName = left.GenericType1.TypeName;
						result.GenericType1 = left.GenericType1.Parameters1;
						result.GenericType2 = left.GenericType1.Parameters2;
					}
				}
				// Runs even when the left type is unknown, and catches a result whose type name is
				// the bare text "Control".
				if (left.TypeName == "Erp.Shared.Lib.Configurator.InputControlBound`1" && result.TypeName == "Control" && left.GenericType1 != null)
				{
					result.TypeName = left.GenericType1.TypeName;
                }
                {
                    // On a Windows Forms Control, DataSource, DisplayMember, ValueMember and Value
                    // are forced to count as properties.
                    if (!result.IsProperty && left.TypeName == "System.Windows.Forms.Control")
                    {
                        string rightSideStr = this.toSource(memberAccessExpression.Right);
                        if (rightSideStr == "DataSource" || rightSideStr == "DisplayMember" || rightSideStr == "ValueMember" || rightSideStr == "Value")
                        {
                            result.IsProperty = true;
                        }
                    }
                    // Case when item is like this: cc[0]
                    if (!String.IsNullOrEmpty(left.TypeName) && left.TypeName.EndsWith("[]")
                        && !String.IsNullOrEmpty(result.TypeName)
                        || ((left.TypeName == "System.Collections.Generic.List`1" ||
                             left.TypeName == "System.Collections.Generic.Dictionary`2") &&
                            (result.FullMethodName != null &&
                             (result.FullMethodName.StartsWith("System.Dynamic.Utils.CollectionExtensions.") || 
                              result.FullMethodName.StartsWith("Brironix.Utilities.DictionaryExtensions.")
                             )
                            )
                        ))
                    {
                        // Members reached through an array, listed collection extension methods on
                        // List and Dictionary, and listed string extension methods are treated as
                        // instance calls by clearing IsStatic.
                        result.IsStatic = false;
                    }
                    if (result.FullMethodName != null && result.FullMethodName.StartsWith("Brironix.Utilities.StringExtensions."))
                    {
                        result.IsStatic = false;
                    }
                    // For a true static method the left side is a type name, so it stops counting
                    // as a property or class member. left is the left node's cached object, so the
                    // change shows on that node too.
                    if (result.IsStatic && result.IsMethod)
                    {
                        left.IsProperty = false;
                        left.IsClassMember = false;
                    }
                }
            }
            return result;
		}

		private TypeInformation resolveMethodNode(MethodNode methodNode, TypeInformation parentType)
		{
			// A method declaration's type is its return type; it is marked overloaded when
			// resolving the method's first name says so.
			TypeInformation result = Resolve(methodNode.Type,parentType);
			string temp = result.TypeName;
			if(!result.IsOverloaded && methodNode.Names.Count > 0)
			{
				TypeInformation ti = Resolve(methodNode.Names[0], parentType);
				if(ti != null && ti.IsOverloaded)
				{
					result.IsOverloaded = true;
				}
			}

			// DataSet-derived return types are recorded with the same exclusions as local
			// declarations.
			if (temp != null && !temp.StartsWith("Ice.Core") && temp != "System.Data.DataSet" && this.Inheritance.IsTypeOf(temp, @"System.Data.DataSet"))
			{
				System.Type type = this.Inheritance.GetTypeByString(temp, false); 
				if (type != null)
				{
					this.DatasetsDoc.Add(type);
				}
			}
			return result;
		}

		private TypeInformation resolveObjectCreationExpression(ObjectCreationExpression objectCreationExpression, TypeInformation parentType)
		{
			// Arguments are only matched when the constructed type is marked overloaded; the
			// chosen path is stored as OverloadArgs on the result.
			TypeInformation result = Resolve(objectCreationExpression.Type, parentType);
			if(result.IsOverloaded)
			{
				Type[] argumentTypes = new Type[objectCreationExpression.ArgumentList.Count];
				for(int i = 0; i <= objectCreationExpression.ArgumentList.Count-1; i++)
				{
						ExpressionNode arg = objectCreationExpression.ArgumentList[i].Expression;
						TypeInformation argtypeInfo = arg.TypeInfo;
						if(argtypeInfo == null || argtypeInfo.TypeName == null)
						{
							argtypeInfo = this.Resolve(arg, null);
						}
						// Ref and out arguments are detected here by node class, whereas
						// invocations use the argument's IsRef and IsOut flags.
						argumentTypes[i] = 
							Inheritance.GetTypeByString(argtypeInfo.TypeName, 
                                                            arg is RefNode || arg is OutNode);
				}

				ArrayList extraDefaultArgs = null;
				string overloadedPath = overloadsManager.GetOverloadPath(Inheritance, result.FullMethodName, null, argumentTypes, out extraDefaultArgs);
				result.OverloadArgs = overloadedPath;
				if(extraDefaultArgs != null)
					result.ExtraDefaultArgs = extraDefaultArgs;

                // Object-initializer assignments resolve their target with the created type as
                // parent, so property names resolve as members of that type. This happens only
                // inside the overloaded branch.
                if (objectCreationExpression.Initializer != null)
                {
                    for (int i = 0; i <= objectCreationExpression.Initializer.Expressions.Count - 1; i++)
                    {
                        if (objectCreationExpression.Initializer.Expressions[i] is AssignmentExpression assignment)
                        {
                            assignment.Variable.TypeInfo = Resolve(assignment.Variable, result);
                        }
                    }
                }
			}
			return result;
		}

		private TypeInformation resolveOutNode(OutNode outNode, TypeInformation parentType)
		{
			// An out argument has the type of the variable it refers to.
			return this.Resolve(outNode.VariableReference, parentType);
		}

		private TypeInformation resolveParameterDeclarationExpression(ParamDeclNode parameterDeclarationExpression, TypeInformation parentType)
		{
			// The parameter is added to the table under its name even when its type stayed
			// unresolved.
			TypeInformation result = Resolve(parameterDeclarationExpression.Type, null);
			string name = result.TypeName;
			string identifier = parameterDeclarationExpression.Name;
			this.Add(identifier, new TypeNameItem(this, identifier, name, result.AssemblyName, false, false, result.GenericType1, result.GenericType2, result.GenericTResult));
			return result;
		}
		private TypeInformation resolveParenthesizedExpression(ParenthesizedExpression parenthesizedExpression, TypeInformation parentType)
		{
			return Resolve(parenthesizedExpression.Expression, parentType);
		}

		private TypeInformation resolvePredefinedTypeNode(PredefinedTypeNode predefinedTypeNode, TypeInformation parentType)
		{
			TypeInformation result = new TypeInformation();
			string dims = "";
			string identifier = toSource(predefinedTypeNode);
			// Array ranks are split off by the last "[" and added back after lookup. Example:
			// "int[,]" resolves "int" and appends "[,]".
			if (identifier.EndsWith("]"))
			{
				dims = identifier.Substring(identifier.LastIndexOf("["));
				identifier = identifier.Substring(0, identifier.LastIndexOf("["));
			}
			result = this.resolveType(identifier);
			result.TypeName = result.TypeName + dims;
			return result;
		}

		private TypeInformation resolvePropertyDeclaration(PropertyNode propertyDeclaration, TypeInformation parentType)
		{
	
			TypeInformation result = new TypeInformation();
			// When several names are declared, the type of the last one is used.
			foreach(QualifiedIdentifierExpression identifierExpression in propertyDeclaration.Names)
			{
				result = Resolve(identifierExpression, parentType);
			}
			// Getter and setter each get a clone, so later changes to an accessor's info do not
			// alter the property's.
			if (propertyDeclaration.Getter != null)
				propertyDeclaration.Getter.TypeInfo = result.Clone();
			if (propertyDeclaration.Setter != null)
				propertyDeclaration.Setter.TypeInfo = result.Clone();
			return result;
		}

		private TypeInformation resolveRefNode(RefNode refNode, TypeInformation parentType)
		{
			return this.Resolve(refNode.VariableReference, parentType);
		}

		private TypeInformation resolveTypeOfExpression(TypeOfExpression typeOfExpression, TypeInformation parentType)
		{
			// A typeof expression is always System.Type, whatever its operand.
			return new TypeInformation("System.Type", "mscorlib");
		}
		
		private TypeInformation resolveTypeNode(TypeNode typeNode, TypeInformation parentType)
		{
			TypeInformation result = new TypeInformation();
			string dims = "";
			string identifier = toSource(typeNode);
			GenericParameter genericPart1 = null; 
			GenericParameter genericPart2 = null;
			GenericParameter funcParamOrReturn = null;
			string copyOfIdentifier = null;

			// The suffix checks are exclusive: a name ending in "[]" or "?" skips generic parsing,
			// and the suffix is added back after lookup.
			if (identifier.EndsWith("[]"))
			{
				dims = "[]";
				identifier = identifier.Substring(0, identifier.Length - 2);
			}
			else if (identifier.EndsWith("?"))
			{
				dims = "?";
				identifier = identifier.Substring(0, identifier.Length - 1);
			}
			else if (typeNode.Identifier.IsGeneric == true)
			{
				// A generic identifier becomes name plus "`" plus its argument count, and up to
				// two arguments are kept. Example: Dictionary<string,Row> becomes "Dictionary`2"
				// with parts string and Row.
				if (typeNode.Identifier.Generic.TypeParameters.Count > 0)
				{
					genericPart1 = new GenericParameter(getGenericTypeName(typeNode.Identifier.Generic.TypeParameters[0].Type));
				}
				if (typeNode.Identifier.Generic.TypeParameters.Count > 1)
				{
					genericPart2 = new GenericParameter(getGenericTypeName(typeNode.Identifier.Generic.TypeParameters[1].Type));
				}
				identifier = identifier.Substring(0, identifier.IndexOf("<"));
				identifier = identifier + "`" + typeNode.Identifier.Generic.TypeParameters.Count.ToString();

				// For Func<...> the last type argument is kept as GenericTResult. Example:
				// Func<Row,bool> yields "Func`2" with bool, after ConvertBuiltInType, as its
				// result type.
				if (typeNode.GenericIdentifier.Contains("Func<") && typeNode.Identifier.Generic.TypeParameters.Count > 0)
				{
					funcParamOrReturn = new GenericParameter(inheritanceMgr.ConvertBuiltInType(getGenericTypeName(typeNode.Identifier.Generic.TypeParameters[typeNode.Identifier.Generic.TypeParameters.Count - 1].Type)));
				}
			}
			else if (typeNode.IsGeneric)
			{
				// The same conversion applies when the generic arguments hang on the type node
				// instead of its identifier.
				if (typeNode.Generic.TypeParameters.Count > 0)
				{
					genericPart1 = new GenericParameter(getGenericTypeName(typeNode.Generic.TypeParameters[0].Type));
				}
				if (typeNode.Generic.TypeParameters.Count > 1)
				{
					genericPart2 = new GenericParameter(getGenericTypeName(typeNode.Generic.TypeParameters[1].Type));
				}
				identifier = identifier.Substring(0, identifier.IndexOf("<"));
				identifier = identifier + "`" + typeNode.Generic.TypeParameters.Count.ToString();

				if (typeNode.GenericIdentifier.Contains("Func<") && typeNode.Generic.TypeParameters.Count > 0)
				{
					funcParamOrReturn = new GenericParameter(inheritanceMgr.ConvertBuiltInType(getGenericTypeName(typeNode.Generic.TypeParameters[typeNode.Generic.TypeParameters.Count - 1].Type)));
				}

			}
			else if (identifier.Contains("<"))
			{
				// Generic syntax found only in the text is parsed between the first "<" and the
				// first ">", split at the first comma. Example: "Map<K,V>" gives "Map`2" with
				// parts K and V.
				string count = "1";
				copyOfIdentifier = identifier.Substring(identifier.IndexOf('<') + 1, identifier.IndexOf('>') - identifier.IndexOf('<') - 1);
				if (copyOfIdentifier.IndexOf(',') > -1)
				{
					genericPart1 = new GenericParameter(copyOfIdentifier.Substring(0, copyOfIdentifier.IndexOf(',')));
					genericPart2 = new GenericParameter(copyOfIdentifier.Substring(copyOfIdentifier.IndexOf(',') + 1));
					count = "2";
				}
				else
				{
					genericPart1 = new GenericParameter(copyOfIdentifier);
				}
				identifier = identifier.Substring(0, identifier.IndexOf("<"));
				identifier = identifier + "`" + count;
			}
			// The name is looked up in type mode first, then as a nested name under the parent
			// type when one is given.
			result = this.resolveType(identifier,true);
			if (result.TypeName == null && parentType!=null && parentType.TypeName!=null)
			{
				result = this.resolveType(parentType.TypeName, identifier,true);
			}
			// Suffixes are added back; a null TypeName becomes "" or just the suffix.
			result.TypeName = result.TypeName + dims;
			result.GenericType1 = genericPart1 != null ? genericPart1 : result.GenericType1;
			result.GenericType2 = genericPart2 != null ? genericPart2 : result.GenericType2;
			// GenericTResult is always overwritten, so it is null unless this type node is a Func.
			result.GenericTResult = funcParamOrReturn != null ? funcParamOrReturn : null;
			return result;
		}

		private string getGenericTypeName(TypeNode theType)
		{
			// Gives the name of one type argument; a generic argument becomes name plus "`" plus
			// its count. Example: List<int> becomes "List`1", and its inner arguments are dropped.
			string identifier = toSource(theType.Identifier);
			if (theType.Identifier.IsGeneric == true)
			{
				identifier = toSource(theType.Identifier).Substring(0, identifier.IndexOf("<"));
				identifier = identifier + "`" + theType.Identifier.Generic.TypeParameters.Count.ToString();
			}
			return identifier;
		}

		private TypeInformation resolveUnaryCastExpression(UnaryCastExpression unaryCastExpression, TypeInformation parentType)
		{
			// The operand is resolved only to cache its own type; the cast's result is the target
			// type.
			this.Resolve(unaryCastExpression.Child, parentType);
			return this.Resolve(unaryCastExpression.Type, parentType);
		}

		private TypeInformation resolveUnaryExpression(UnaryExpression unaryExpression, TypeInformation parentType)
		{
			TypeInformation result = new TypeInformation();
			// ! gives Boolean and unary + or - keep the operand's type; any other unary operator
			// leaves an empty result.
			switch(unaryExpression.Op)
			{
				case TokenID.Not:
                    result = resolveBooleanExpression(unaryExpression, parentType);
					break;
				
				case TokenID.Plus:
				case TokenID.Minus:
					result = this.Resolve(unaryExpression.Child, parentType);
					break;
			}
			return result;
		}
		

	}
}
