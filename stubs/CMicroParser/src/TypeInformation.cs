// Stand-in for the per-node type information that the "DDW" parser's nodes carry for the
// translation tool (BaseNode.TypeInfo). It lives with the nodes because every node holds one; its
// namespace is the tool's, where the tool's files name it without a using line.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Ice.Norvetra.TranslationTool
{
    /// <summary>
    /// What the type resolution found for one node: the type name (".NET full name", generics
    /// written as "List`1"), its assembly, what kind of member it is, and for a method the full
    /// method name and overload path the script calls.
    /// </summary>
    public class TypeInformation
    {
        /// <summary>The assemblies the project being translated references.</summary>
        public static List<AssemblyName> AssemblyReferences = new List<AssemblyName>();

        /// <summary>Extern alias of each referenced assembly that has one, by assembly name.</summary>
        public static Hashtable AssemblyAliases = new Hashtable();

        public TypeInformation()
        {
            AddAsyncUnderscore = true;
        }

        public TypeInformation(bool isClassMember) : this()
        {
            IsClassMember = isClassMember;
        }

        public TypeInformation(string typeName, string assemblyName) : this()
        {
            TypeName = typeName;
            AssemblyName = assemblyName;
        }

        /// <summary>The type with the overload path chosen for a call.</summary>
        public TypeInformation(string typeName, string assemblyName, string overloadArgs) : this(typeName, assemblyName)
        {
            OverloadArgs = overloadArgs;
        }

        public TypeInformation(string typeName, string assemblyName, bool isClassMember, bool isProperty, bool isEnum,
            GenericParameter genericType1, GenericParameter genericType2, GenericParameter genericTResult)
            : this(typeName, assemblyName)
        {
            IsClassMember = isClassMember;
            IsProperty = isProperty;
            IsEnum = isEnum;
            GenericType1 = genericType1;
            GenericType2 = genericType2;
            GenericTResult = genericTResult;
        }

        /// <summary>A member's type: fullMethodName and methodAssembly are those of a method,
        /// declaringType is the type that declares a property.</summary>
        public TypeInformation(string typeName, string assemblyName, bool isClassMember, bool isProperty, bool isStatic,
            bool isMethod, bool isOverloaded, bool isEnum, string fullMethodName, string methodAssembly, string declaringType,
            GenericParameter genericType1, GenericParameter genericType2, GenericParameter genericTResult)
            : this(typeName, assemblyName, isClassMember, isProperty, isEnum, genericType1, genericType2, genericTResult)
        {
            IsStatic = isStatic;
            IsMethod = isMethod;
            IsOverloaded = isOverloaded;
            FullMethodName = fullMethodName;
            MethodAssembly = methodAssembly;
            DeclaringType = declaringType;
        }

        public string TypeName { get; set; }
        public string AssemblyName { get; set; }
        public bool IsClassMember { get; set; }
        public bool IsProperty { get; set; }
        public bool IsStatic { get; set; }
        public bool IsMethod { get; set; }
        public bool IsOverloaded { get; set; }
        public bool IsEnum { get; set; }
        /// <summary>The node names a type (a constructor call target), not a value.</summary>
        public bool IsType { get; set; }
        public string FullMethodName { get; set; }
        public string MethodAssembly { get; set; }
        public string DeclaringType { get; set; }
        public GenericParameter GenericType1 { get; set; }
        public GenericParameter GenericType2 { get; set; }
        /// <summary>The result type of a Func.</summary>
        public GenericParameter GenericTResult { get; set; }
        /// <summary>The overload path of the called method or constructor.</summary>
        public string OverloadArgs { get; set; }
        /// <summary>Default values the chosen overload adds after the given arguments.</summary>
        public ArrayList ExtraDefaultArgs { get; set; }
        /// <summary>The control id when the node's value is a form control.</summary>
        public string ControlID { get; set; }
        /// <summary>The call waits for a dialog, so its script is asynchronous.</summary>
        public bool IsAsync { get; set; }
        /// <summary>An asynchronous call is written with the underscore name of the method.</summary>
        public bool AddAsyncUnderscore { get; set; }
        /// <summary>The node is the member named on the right of a member access.</summary>
        public bool InMemberAccessExpr { get; set; }

        /// <summary>The node is an element of a key/value collection (set by the tool's LINQ
        /// translation).</summary>
        public bool IsKeyValuePair { get; set; }

        public TypeInformation Clone()
        {
            TypeInformation copy = (TypeInformation)MemberwiseClone();
            if (ExtraDefaultArgs != null)
            {
                copy.ExtraDefaultArgs = (ArrayList)ExtraDefaultArgs.Clone();
            }
            return copy;
        }
    }
}
