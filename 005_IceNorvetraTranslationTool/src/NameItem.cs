/*
 * Resolves dotted identifiers from translated source into TypeInformation records by walking
 * namespace tables, .NET reflection metadata and registered extension methods. Each NameItem
 * subclass wraps one kind of entry in the engine's shared names table: a member, a namespace
 * table, a Type, or a class-name string. Resolve peels the first dotted segment, finds the
 * matching type or member, and passes the rest of the identifier on until nothing is left. Along
 * the way every type met is added to the engine's inheritance data, and every normalized full name
 * is registered in the names table as a new TypeItem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// Base entry of the names table, holding the shared engine and the per-entry flags that are
    /// copied into every TypeInformation it builds. The parameterless constructor leaves the engine
    /// and names table null, so the helpers here need the five-argument constructor.
    /// </summary>
    internal class NameItem
    {
        protected ResolveTypeEngine resolveTypeEngine;
        /// <summary>
        /// The engine's own names table, not a copy, so entries added through getTypeFullName are
        /// visible to every other item.
        /// </summary>
        protected Hashtable namesHash;

        protected bool isClassMember;
        protected bool isEnum;
        protected string key;
        protected object item;
        /// <summary>
        /// Only the extended TypeNameItem constructor sets these; every other item leaves them
        /// null.
        /// </summary>
        protected GenericParameter generic1;
        protected GenericParameter generic2;
        protected GenericParameter genericTResult;

        public NameItem()
        {
        }

        public NameItem(ResolveTypeEngine engine, string key, object item,
            bool isClassMember, bool isEnum)
        {
            this.item = item;
            this.key = key;
            resolveTypeEngine = engine;
            namesHash = engine.NamesHash;
            this.isClassMember = isClassMember;
            this.isEnum = isEnum;
        }

        public object Item { get { return item; } }

        /// <summary>
        /// Delegates to whichever item is stored under keyStr, so one item can hand the rest of an
        /// identifier to another. An unknown or null key gives an empty TypeInformation that
        /// carries only isClassMember.
        /// </summary>
        protected TypeInformation resolve(string keyStr, string identifier)
        {
            TypeInformation rValue = new TypeInformation(isClassMember);
            if (keyStr != null && namesHash.Contains(keyStr))
            {
                rValue = ((NameItem)namesHash[keyStr]).Resolve(identifier);
            }
            return rValue;
        }

        /// <summary>
        /// Base fallback returning an empty TypeInformation; each subclass overrides it with its
        /// own lookup.
        /// </summary>
        public virtual TypeInformation Resolve(string identifier)
        {
            return new TypeInformation();
        }

        /// <summary>
        /// Walks nested namespace tables built by NamespacesHash: a segment maps either to a Type
        /// or to the full name of a child namespace. For example, from the "System" table,
        /// "Text.StringBuilder" finds "Text" as the string "System.Text", recurses into that table
        /// with "StringBuilder", and reaches the Type.
        /// </summary>
        public TypeInformation GetTypeUsingNamespaceHash(Hashtable namespaceHash, string identifier, string hashKey)
        {
            if (identifier.Length > 0)
            {
                // One trailing array suffix is dropped, so "Foo[]" resolves the same as "Foo".
                if (identifier.EndsWith("[]"))
                {
                    identifier = identifier.Substring(0, identifier.Length - 2);
                }
                // Only the first segment is matched at this level; the remainder is passed down.
                IdentifierSplit splitIdentifier = new IdentifierSplit(identifier);
                if (namespaceHash.Contains(splitIdentifier.FirstPart))
                {
                    object keyItem = namespaceHash[splitIdentifier.FirstPart];
                    // The segment named a type, so any remaining segments are members of it.
                    if (keyItem is System.Type)
                    {
                        return GetTypeUsingType((System.Type)keyItem, splitIdentifier.Identifier);
                    }
                    else if (keyItem is string)
                    {
                        // The segment named a child namespace; recurse into its table, and that
                        // namespace becomes the fallback name.
                        return GetTypeUsingNamespaceHash((Hashtable)resolveTypeEngine.NamespacesHash[keyItem], splitIdentifier.Identifier, (string)keyItem);
                    }
                }
            }
            // No match: the result carries the current namespace key as its type name with an
            // empty assembly name.
            return new TypeInformation(hashKey, "", isClassMember, false, isEnum, null, null, null);
        }

        /// <summary>
        /// Resolves the identifier as a member chain on type. An empty identifier describes the
        /// type itself as a constructor target, otherwise the first segment is looked up as a
        /// member and resolution continues from that member's type.
        /// </summary>
        protected TypeInformation GetTypeUsingType(System.Type type, string identifier)
        {
            // Recorded before any lookup, so later inheritance checks, such as those on extension
            // methods, know about this type.
            resolveTypeEngine.Inheritance.Add(type);
            TypeInformation typeInformation = new TypeInformation(isClassMember);
            if (identifier.Length == 0)
            {
                typeInformation.TypeName = getTypeFullName(type);
                typeInformation.AssemblyName = type.Assembly.GetName().Name;
                typeInformation.IsType = true;
                typeInformation.IsOverloaded = resolveTypeEngine.Overloads.IsCtorOverloaded(type);
                // Constructor names are the type name plus "..ctor", e.g.
                // "System.Text.StringBuilder..ctor".
                typeInformation.FullMethodName = typeInformation.TypeName + "..ctor";
            }
            else
            {
                IdentifierSplit splitIdentifier = new IdentifierSplit(identifier);
                // Segment "Length" of "Length.ToString" is looked up here; "ToString" goes on to
                // GetTypeUsingMember.
                MemberInfo memberInfo = getMemberInfo(type, splitIdentifier.FirstPart);
                if (memberInfo != null)
                {
                    typeInformation = GetTypeUsingMember(memberInfo, splitIdentifier.Identifier);
                }
                else if (type.IsInterface)
                {
                    // Reflection on an interface does not return members of the interfaces it
                    // inherits, so each inherited interface is searched in turn and the first
                    // match wins.
                    System.Type[] interfaces = type.GetInterfaces();
                    foreach (System.Type interfaceType in interfaces)
                    {
                        memberInfo = getMemberInfo(interfaceType, splitIdentifier.FirstPart);
                        if (memberInfo != null)
                        {
                            typeInformation = GetTypeUsingMember(memberInfo, splitIdentifier.Identifier);
                            break;
                        }
                    }
                }

                #region Special Case for System.Object and System.Type
                // Only applies when the whole identifier is exactly "GetType" and no member
                // resolved to a type name; the result is filled in as returning System.Type.
                if (identifier == "GetType" && typeInformation != null && typeInformation.TypeName == null)
                {
                    typeInformation.TypeName = "System.Type";
                    typeInformation.AssemblyName = "mscorlib";
                    typeInformation.IsType = false;
                    typeInformation.IsOverloaded = false;
                    typeInformation.FullMethodName = "System.Type.GetType";
                }
                #endregion
            }
            // Callers always get a non-null object, even when nothing resolved.
            if (typeInformation == null)
            {
                typeInformation = new TypeInformation(isClassMember);
            }
            return typeInformation;
        }

        /// <summary>
        /// Finds a member by name on type, including non-public and static members. If the type has
        /// none, it tries extension methods registered for the name and then the base type chain,
        /// giving null once a type with no base type is reached.
        /// </summary>
        private MemberInfo getMemberInfo(System.Type type, string memberName)
        {
            MemberInfo rValue = null;
            // Generic methods can be declared with arity suffixes; if the exact name finds
            // nothing, "`1" and "`2" are removed and the lookup is retried.
            var mis = type.GetMember(memberName, BindingFlags.Instance | BindingFlags.Public
                | BindingFlags.Static | BindingFlags.NonPublic);
            //account for generics using {`1, `2, etc}
            if (mis.Length == 0 && memberName.Contains("`"))
            {
                string removedGenericScore = memberName.Replace("`1", "").Replace("`2", "");
                mis = type.GetMember(removedGenericScore, BindingFlags.Instance | BindingFlags.Public
                    | BindingFlags.Static | BindingFlags.NonPublic);
            }
            if (mis.Length != 0)
            {
                // With several matches the first one is kept, unless a later member's reflected
                // type derives directly from System.Enum, in which case that later match replaces
                // it.
                foreach (MemberInfo mi in mis)
                {
                    //fix for autoProps looking up as type Enum
                    if (rValue == null
                        || (mi.ReflectedType != null && mi.ReflectedType.BaseType != null
                        && mi.ReflectedType.BaseType.FullName == "System.Enum"))
                    {
                        rValue = mi;
                    }
                }
            }
            else
            {
                // The table maps method name to a table keyed by the full name of the extended
                // type; the first key that fullName is a type of, per the inheritance data,
                // supplies the MethodInfo.
                Hashtable extendedMethodsHash = resolveTypeEngine.ExtendedMethodsHash;
                if (extendedMethodsHash.Contains(memberName))
                {
                    string fullName = getTypeFullName(type);
                    Hashtable methodTable = (Hashtable)extendedMethodsHash[memberName];
                    foreach (string extendingType in methodTable.Keys)
                    {
                        if (resolveTypeEngine.Inheritance.IsTypeOf(fullName, extendingType, true))
                        {
                            return (MemberInfo)methodTable[extendingType];
                        }
                    }
                }
                // If not found, check the base type
                if (type.BaseType != null)
                {
                    // Recurses upward, so members and extension methods declared for a base class
                    // are found from a derived type.
                    return getMemberInfo(type.BaseType, memberName);
                }
                else
                {
                    return null;
                }
            }

            return rValue;
        }

        /// <summary>
        /// Turns a member into TypeInformation by collecting its value type and flags for each
        /// member kind. If more identifier segments remain, resolution goes on from that value type
        /// through GetTypeUsingType.
        /// </summary>
        protected TypeInformation GetTypeUsingMember(MemberInfo mi, string identifier)
        {
            System.Type miType = null;
            bool isProperty = false;
            bool isMethod = false;
            bool isStatic = false;
            bool isOverloaded = false;
            bool IsIenumType = false;
            string member = null;
            string typeFullName = null;
            string assemblyName = null;

            MethodInfo methodInfo;
            PropertyInfo propertyInfo;
            MethodInfo[] methodsInfo;

            switch (mi.MemberType)
            {
                case System.Reflection.MemberTypes.Constructor:
                    miType = ((FieldInfo)mi).DeclaringType;
                    break;
                case System.Reflection.MemberTypes.Event:
                    miType = ((EventInfo)mi).EventHandlerType;
                    break;
                case System.Reflection.MemberTypes.Field:
                    FieldInfo fieldInfo = (FieldInfo)mi;
                    isStatic = fieldInfo.IsStatic;
                    miType = fieldInfo.FieldType;
                    break;
                case System.Reflection.MemberTypes.Method:
                    isMethod = true;
                    methodInfo = (MethodInfo)mi;
                    isOverloaded = resolveTypeEngine.Overloads.IsOverloaded(methodInfo);
                    isStatic = methodInfo.IsStatic;
                    // The qualified name becomes FullMethodName; generic Dictionary, KeyValuePair
                    // and List names are remapped below to Hashtable and ArrayList so that later
                    // method-call handling works with the non-generic collections.
                    member = getTypeFullName(methodInfo.DeclaringType) + "." + methodInfo.Name;
                    if (member == "System.Linq.Enumerable.ElementAtOrDefault" 
                        || member == "Brironix.Linq.OrderByExtension.OrderBy")
                    {
                        isStatic = false;
                    }
                    //If this is a dictionary translate it to a hashTable because that is what the Method calls will working with
                    if (member.StartsWith("System.Collections.Generic.Dictionary")
                        || member.StartsWith("System.Collections.Generic.KeyValuePair"))
                    {
                        // E.g. Dictionary`2.Add becomes "System.Collections.Hashtable.Add".
                        member = "System.Collections.Hashtable." + methodInfo.Name;
                    }
                    else if (member.StartsWith("System.Collections.Generic.List"))
                    {
                        member = "System.Collections.ArrayList." + methodInfo.Name;
                    }
                    else if (member.StartsWith("Ice.IceTable")) //Fixes the Ctor Overloads Issue 
                    {
                        member = "Ice.IceTable." + methodInfo.Name;
                    }

                    miType = methodInfo.ReturnType;
                    assemblyName = methodInfo.DeclaringType.Assembly.GetName().Name;

                    //Order By or Where is returning a T when it should be the base type
                    if (miType.IsGenericParameter)
                    {
                        // A return type that is a method type parameter is replaced by its base
                        // type, so a T result continues resolving as that base type rather than as
                        // a placeholder.
                        miType = miType.BaseType;
                    }
                    break;
                case System.Reflection.MemberTypes.Property:
                    propertyInfo = (PropertyInfo)mi;
                    miType = propertyInfo.PropertyType;
                    // Static-ness of a property is read from its first accessor; a property with
                    // no accessors stays non-static.
                    methodsInfo = propertyInfo.GetAccessors();
                    if (methodsInfo.Length != 0)
                    {
                        isStatic = methodsInfo[0].IsStatic;
                    }
                    isProperty = true;
                    typeFullName = getTypeFullName(propertyInfo.DeclaringType);
                    assemblyName = propertyInfo.DeclaringType.Assembly.GetName().Name;
                    break;
                // A nested type used as a member keeps its enum flag so the result can be marked
                // as an enum.
                case MemberTypes.NestedType:
                    miType = (System.Type)mi;
                    IsIenumType = miType.IsEnum;
                    break;
            }

            // Chain continues, e.g. for "Name.Length" the property type of Name is resolved with
            // "Length".
            if (identifier.Length > 0)
            {
                return GetTypeUsingType(miType, identifier);
            }
            else if (miType.IsGenericParameter)
            {
                // A generic parameter (from a field or property) is named by its base type when it
                // has one, otherwise by the member's own name, with no generic arguments.
                if (miType.BaseType != null)
                    return new TypeInformation(getTypeFullName(miType.BaseType), miType.Assembly.GetName().Name, isClassMember,
                       isProperty, isStatic, isMethod, isOverloaded, IsIenumType, member, assemblyName, typeFullName,
                       null, null, null);
                else
                    return new TypeInformation(mi.Name, miType.Assembly.GetName().Name, isClassMember,
                       isProperty, isStatic, isMethod, isOverloaded, IsIenumType, member, assemblyName, typeFullName,
                       null, null, null);
            }
            else
            {
                // Ordinary result: the type name and up to two generic arguments come from
                // recurseGetGenerics.
                GenericParameter genericParameters = recurseGetGenerics(miType);
                resolveTypeEngine.Inheritance.Add(miType);
                return new TypeInformation(genericParameters.TypeName, miType.Assembly.GetName().Name, isClassMember,
                    isProperty, isStatic, isMethod, isOverloaded, IsIenumType, member, assemblyName, typeFullName,
                    genericParameters.Parameters1, genericParameters.Parameters2, null);
            }
        }

        /// <summary>
        /// Builds a tree of the type and its first two generic arguments. path holds the "~Name~"
        /// markers already visited on this branch, so a type that refers back to itself returns
        /// null instead of recursing forever.
        /// </summary>
        protected GenericParameter recurseGetGenerics(System.Type type, string path = "")
        {
            GenericParameter generic1 = null;
            GenericParameter generic2 = null;

            string baseTypeName = getTypeFullName(type);
            //Stop Infinate Loops                        
            if (path.Contains("~" + baseTypeName + "~"))
            {
                // Already seen on this branch; the caller stores null for that argument.
                return null;
            }
            path = path + "~" + baseTypeName + "~";

            // Only the first two generic arguments are kept; a third or later one is ignored.
            if (type.GenericTypeArguments.Length > 0)
            {
                generic1 = recurseGetGenerics(type.GenericTypeArguments[0], path);
                if (type.GenericTypeArguments.Length > 1)
                {
                    generic2 = recurseGetGenerics(type.GenericTypeArguments[1], path);
                }
            }
            else
            {
                // For types in this namespace that have no generic arguments of their own, the
                // arguments of their generic base type are used instead.
                if (type.Namespace == "Erp.Shared.Lib.Configurator" && type.BaseType != null
                    && type.BaseType.GenericTypeArguments.Length != 0)
                {
                    // This type gets a fixed tree: KeyValuePair`2 of String and Lazy`1 of the
                    // bound-input interface.
                    if (type.Name == "InputCollection")
                    {
                        GenericParameter item1 = new GenericParameter("Erp.Shared.Lib.Configurator.IInputBound", null, null);
                        GenericParameter item2 = new GenericParameter("System.Lazy`1", item1, null);
                        GenericParameter item3 = new GenericParameter("System.String", null, null);
                        GenericParameter item4 = new GenericParameter("System.Collections.Generic.KeyValuePair`2", item3, item2);
                        return new GenericParameter(baseTypeName, item4, null);
                    }
                    else
                    {
                        generic1 = recurseGetGenerics(type.BaseType.GenericTypeArguments[0], path);
                        if (type.BaseType.GenericTypeArguments.Length > 1)
                        {
                            generic2 = recurseGetGenerics(type.BaseType.GenericTypeArguments[1], path);
                        }
                    }
                }
            }

            // The top-level node uses the normalized full name, so open or nested types match
            // names-table keys.
            return new GenericParameter(getTypeFullName(type), generic1, generic2);
        }

        /// <summary>
        /// Normalizes a type's name to the dotted form used as names-table keys, and registers an
        /// unseen name as a new TypeItem as a side effect.
        /// </summary>
        protected string getTypeFullName(System.Type type)
        {
            //used to not pull anything other than public types, so for GenericTypes that would be Nested Types which is private
            string fullName = type.FullName;
            //try for edge cases where fullName is null on GenericParameters
            if (fullName == null)
            {
                fullName = type.Namespace + "." + type.Name;
            }

            // Nested types use "+" in FullName; e.g. "Ns.Outer+Inner" becomes "Ns.Outer.Inner".
            if (fullName.EndsWith("+" + type.Name))
            {
                fullName = fullName.Substring(0, fullName.Length - type.Name.Length - 1) + "." + type.Name;
            }
            // Closed generics lose their bracketed argument list, e.g.
            // "System.Collections.Generic.List`1[[System.Int32, ...]]" becomes
            // "System.Collections.Generic.List`1", while array names ending in "[]" are kept.
            if (fullName.Contains("[") && !fullName.EndsWith("[]") && fullName.Contains("`"))
            {
                fullName = fullName.Substring(0, fullName.IndexOf("["));
            }
            // Registering here means later lookups by this name resolve through a TypeItem without
            // another reflection walk.
            if (!namesHash.Contains(fullName))
            {
                resolveTypeEngine.Add(fullName, new TypeItem(resolveTypeEngine, fullName, type, false, false), null);
            }
            return fullName;
        }

    }

    /// <summary>
    /// Entry for a single reflected member; resolving starts from that member, with the identifier
    /// as the remaining chain.
    /// </summary>
    internal class MemberInfoItem : NameItem
    {
        public MemberInfoItem(ResolveTypeEngine engine, string key, object item,
            bool isClassMember, bool isEnum)
            : base(engine, key, item, isClassMember, isEnum)
        {
        }

        public override TypeInformation Resolve(string identifier)
        {
            MemberInfo memberInfo = (MemberInfo)this.item;

            return GetTypeUsingMember(memberInfo, identifier);
        }
    }

    /// <summary>
    /// Entry whose item is a namespace table from NamespacesHash; the entry's key is used as the
    /// fallback type name.
    /// </summary>
    internal class NamespaceTypesItem : NameItem
    {
        public NamespaceTypesItem(ResolveTypeEngine engine, string key, object item,
            bool isClassMember, bool isEnum)
            : base(engine, key, item, isClassMember, isEnum)
        {
        }

        public override TypeInformation Resolve(string identifier)
        {
            Hashtable namespaceHash = (Hashtable)Item;
            return GetTypeUsingNamespaceHash(namespaceHash, identifier, key);
        }
    }

    /// <summary>
    /// Entry wrapping a reflected Type. An empty identifier describes the type as a constructor
    /// call, otherwise the identifier is resolved as members of the type.
    /// </summary>
    internal class TypeItem : NameItem
    {
        public TypeItem(ResolveTypeEngine engine, string key, object item,
            bool isClassMember, bool isEnum)
            : base(engine, key, item, isClassMember, isEnum)
        {
        }

        public override TypeInformation Resolve(string identifier)
        {
            System.Type type = (System.Type)Item;
            // Non-empty identifiers are member chains on this type.
            if (identifier.Length > 0)
            {
                return GetTypeUsingType(type, identifier);
            }
            else
            {
                // The type is added to the inheritance data after its generic tree is built.
                GenericParameter genericParameters = recurseGetGenerics(type);
                resolveTypeEngine.Inheritance.Add(type);
                TypeInformation typeInformation =
                    new TypeInformation(genericParameters.TypeName, type.Assembly.GetName().Name,
                    isClassMember, false, isEnum, genericParameters.Parameters1, genericParameters.Parameters2, null);
                if (resolveTypeEngine.Overloads.IsCtorOverloaded(type))
                {
                    typeInformation.IsOverloaded = true;
                }
                // Marked as a type whose use is a constructor call, e.g. "Ns.Widget..ctor".
                typeInformation.FullMethodName = typeInformation.TypeName + "..ctor";
                typeInformation.IsType = true;
                return typeInformation;
            }
        }
    }

    /// <summary>
    /// Entry whose item is a class-name string rather than a Type; lookups go back through the
    /// names table using the dotted name.
    /// </summary>
    internal class TypeNameItem : NameItem
    {
        /// <summary>
        /// Stays empty unless the extended constructor supplies an assembly name.
        /// </summary>
        private string assemblyName = "";

        public TypeNameItem(ResolveTypeEngine engine, string key, object item,
            bool isClassMember, bool isEnum)
            : base(engine, key, item, isClassMember, isEnum)
        {
        }

        public TypeNameItem(ResolveTypeEngine engine, string key, object item, string assmName,
            bool isClassMember, bool isEnum, GenericParameter generic1 = null,
            GenericParameter generic2 = null, GenericParameter genericTResult = null)
            : base(engine, key, item, isClassMember, isEnum)
        {
            assemblyName = assmName;
            this.generic1 = generic1;
            this.generic2 = generic2;
            this.genericTResult = genericTResult;
        }

        /// <summary>
        /// Resolves by rebuilding the dotted name and dispatching on its first segment. When that
        /// gives no type name, it retries once with generic Dictionary or KeyValuePair replaced by
        /// Hashtable, and generic List replaced by ArrayList.
        /// </summary>
        public override TypeInformation Resolve(string identifier)
        {
            if (Item == null)
            {
                return new TypeInformation();
            }
            string className = (string)Item;
            TypeInformation typeInfo;
            string memberIdentifier = identifier;
            if (identifier.Length > 0)
            {
                // For className "System.Text.StringBuilder" and identifier "Length", the lookup
                // key becomes "System" and the rest "Text.StringBuilder.Length".
                identifier = className + "." + identifier;
                IdentifierSplit splitIdentifier = new IdentifierSplit(identifier);
                typeInfo = resolve(splitIdentifier.FirstPart, splitIdentifier.Identifier);
            }
            else
            {
                // The bare name produces a type result from the stored assembly name and generic
                // arguments; the Type is looked up only to check for constructor overloads.
                typeInfo = new TypeInformation(className, assemblyName, isClassMember, false, isEnum, generic1, generic2, genericTResult);
                System.Type keyItem = resolveTypeEngine.Inheritance.GetTypeByString(typeInfo.TypeName, false);

                if (resolveTypeEngine.Overloads.IsCtorOverloaded(keyItem))
                {
                    typeInfo.IsOverloaded = true;
                }
                typeInfo.FullMethodName = typeInfo.TypeName + "..ctor";
            }

            //If there is no typeInfo try again removing generic and changing some other types
            if (typeInfo == null || typeInfo.TypeName == null)
            {
                //Change Dictionary to Hashtable
                if (className.StartsWith("System.Collections.Generic.Dictionary")
                    || className.StartsWith("System.Collections.Generic.KeyValuePair"))
                {
                    // Retry uses the original member identifier against the non-generic collection
                    // name.
                    className = "System.Collections.Hashtable";
                    IdentifierSplit retrySplit = new IdentifierSplit(className + "." + memberIdentifier);
                    typeInfo = resolve(retrySplit.FirstPart, retrySplit.Identifier);
                }
                //Change List to ArrayList
                else if (className.StartsWith("System.Collections.Generic.List"))
                {
                    className = "System.Collections.ArrayList";
                    IdentifierSplit retrySplit = new IdentifierSplit(className + "." + memberIdentifier);
                    typeInfo = resolve(retrySplit.FirstPart, retrySplit.Identifier);
                }
            }
            return typeInfo;
        }

    }

    /// <summary>
    /// Splits a dotted identifier at its first dot: "A.B.C" gives FirstPart "A" and Identifier
    /// "B.C", "A" gives Identifier "", and an empty string leaves both empty.
    /// </summary>
    public struct IdentifierSplit
    {
        public string FirstPart;
        public string Identifier;

        public IdentifierSplit(string identifier)
        {
            FirstPart = "";
            Identifier = "";
            // Every segment after the first is joined back with dots, so Identifier keeps the
            // original remainder.
            string[] splitIdent = identifier.Split(new char[] { '.' });
            for (int i = 0; i <= splitIdent.Length - 1; i++)
            {
                if (i == 0)
                {
                    FirstPart = splitIdent[i];
                }
                else
                {
                    if (i > 1)
                    {
                        Identifier = Identifier + ".";
                    }
                    Identifier = Identifier + splitIdent[i];
                }
            }
        }
    }
}
