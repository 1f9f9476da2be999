/*
 * Records, for each type passed to Add, its whole chain of base types and the reverse map from
 * each base type to the types below it, all keyed by the normalized name from getTypeFullName. Add
 * recurses up the BaseType chain so every ancestor gets its own entries. BuildPropertySyntaxList
 * selects names from these maps by exact match, descendant set, prefix or suffix, and the query
 * methods read the same maps; IsTypeOf and GetTypeByString fall back to Type.GetType for names not
 * yet cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Ice.Norvetra.TranslationTool
{
	/// <summary>
	/// Tracks the inheritance relationships of the known types.
	/// </summary>
	public class InheritanceManager
	{
		
		/// <summary>
		/// Maps a type name to an ArrayList of ancestor names, nearest first: a MyDs deriving from
		/// DataSet maps to [System.Data.DataSet, System.ComponentModel.MarshalByValueComponent,
		/// System.Object].
		/// </summary>
		Hashtable baseTypesHash = new Hashtable();
		/// <summary>
		/// Maps a base name to every added type name below it, direct or indirect, because each
		/// ancestor in the walk receives the original type's name; System.Object therefore lists
		/// all added classes.
		/// </summary>
		Hashtable inheritsFromHash = new Hashtable();
		/// <summary>
		/// Name-to-Type cache filled by Add and by GetTypeByString, which also stores names exactly
		/// as requested.
		/// </summary>
		Hashtable allTypes = new Hashtable();
		
		public void AddArrayOfType(string typeName){
			// GetTypeByString falls back to System.Object instead of null, so an unknown name
			// registers System.Object[].
			Type t = GetTypeByString(typeName, false);
			if (t != null){
				Add(t.MakeArrayType());
			}	
		}
		public void Add(Type type){
			
			// Open generic parameters such as T are not recorded.
			if (type.IsGenericParameter) return;
			string baseTypeName = getTypeFullName(type);
			if (!allTypes.Contains(baseTypeName)){
				allTypes.Add(baseTypeName, type);
			}
			
			// A name already in baseTypesHash is not walked again, so each chain is built once and
			// recursion on known ancestors stops early.
			if (! baseTypesHash.Contains(baseTypeName)){
				ArrayList l = new ArrayList();
				Type baseType = type.BaseType;
				while (baseType != null){
					string n = getTypeFullName(baseType);
					addInheritsFrom(n, baseTypeName);
					Add(baseType);
					l.Add(n);
					baseType = baseType.BaseType;
				}
				baseTypesHash.Add(baseTypeName, l);
			}			
		}
		private void addInheritsFrom(string baseTypeStr, string typeStr){
			ArrayList a;
			if (!inheritsFromHash.Contains(baseTypeStr)){
				a = new ArrayList();
				inheritsFromHash.Add(baseTypeStr, a);
			}else{
				a = (ArrayList)inheritsFromHash[baseTypeStr];
			}
			if (! a.Contains(typeStr))
				a.Add(typeStr);
		}
		
		public void BuildPropertySyntaxList(ArrayList list, string mode, string value, string method){

			// Equals adds the value itself if recorded; TypeOf adds all recorded descendants but
			// not the value. Otherwise, including Equals or TypeOf with no entry, keys are
			// scanned, and only StartsWith or EndsWith add anything.
			if (mode == "Equals" && baseTypesHash.Contains(value)){
				addToPropertyList(list, value , method);
			}else if (mode == "TypeOf" && inheritsFromHash.Contains(value)){
				ArrayList a = (ArrayList)inheritsFromHash[value];
				foreach(string n in a){
					addToPropertyList(list, n, method);
				}
			}else{
				foreach(string s in baseTypesHash.Keys){
					if (mode == "StartsWith"){
						if (s.StartsWith(value)){
							addToPropertyList(list, s, method);
						}
					}else if (mode == "EndsWith"){
						if (s.EndsWith(value)){
							addToPropertyList(list, s, method);
						}
					}
				}
			}
			
		}
		public void addToPropertyList(ArrayList list, string typeStr, string method){
			if (method != null){
				// A method is joined with a pipe, e.g. "NS.List`1|Add".
				typeStr = typeStr+ "|" + method;
			}
			if (!list.Contains(typeStr)){
				list.Add((string)typeStr);
				// Generic arity markers are also dropped for a second entry, so "NS.List`1|Add"
				// also adds "NS.List|Add".
				string typeStrAlt = typeStr.Replace("`1","").Replace("`2","");
				if (typeStr != typeStrAlt){
					list.Add((string)typeStrAlt);
				}
			}			
		}
		
		private bool isTypeOf(string typeStr, string compareTypeStr, bool isExt = false){
			// Identical names match without resolving any type.
			if (typeStr == compareTypeStr) {
				return true;
			};
            bool retVal = false;
            //Some types may not be loaded yet so check to see.
            Type t = (Type)allTypes[typeStr];
            if (t == null) {
                t = Type.GetType(typeStr);
            }
            Type compTo = (Type)allTypes[compareTypeStr];
            if (compTo == null) {
                compTo = Type.GetType(compareTypeStr);
            }
            if (t != null && compTo != null) {
                // Checks run in order: direct assignability, then assignability between generic
                // type definitions, then for isExt the interface and base walk.
                retVal = compTo.IsAssignableFrom(t);
				if (!retVal) {
					if(compTo.IsGenericType && t.IsGenericType ){
						if(compTo.GetGenericTypeDefinition().IsAssignableFrom(t.GetGenericTypeDefinition())){
							retVal = true;
						}
					}
				}
				if (!retVal && isExt) {
                    //Trying to determine if it is an extension with no base class.
                    //Look if this type is assignable to the generic type.
                    retVal = IsAssignableToGenericType(t, compTo);
				}
            } else {
			    retVal = false;
            }
            
			return retVal;
		}

        private bool IsAssignableToGenericType(Type givenType, Type genericType)
        {
            // Matches when any interface, the type itself or any base has genericType as its
            // generic definition, so genericType needs to be an open definition such as IList`1.
            var interfaceTypes = givenType.GetInterfaces();

            foreach (var it in interfaceTypes)
            {
                if (it.IsGenericType && it.GetGenericTypeDefinition() == genericType)
                    return true;
            }

            if (givenType.IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
                return true;

            Type baseType = givenType.BaseType;
            if (baseType == null) return false;

            return IsAssignableToGenericType(baseType, genericType);
        }
		
		public bool IsTypeOf(string typeStr, string compareTypeStr, bool isExt = false){
			// A null on either side is never a match.
			if (typeStr == null || compareTypeStr == null) return false;
			bool retVal = false;
			retVal = isTypeOf(typeStr, compareTypeStr, isExt);
			
			return retVal;
		}
        
        public List<string> GetImplList(string typeStr) {
            List<string> retVal = new List<string>();
            Type t = GetTypeByString(typeStr, false);
            if (t != null) {
                foreach (Type inType in t.GetInterfaces()) {
                    // FullName can be null, so the name is rebuilt from namespace and simple name
                    // before the prefix filter; only simple names of matching interfaces are
                    // returned.
                    string inName = inType.FullName ?? (inType.Namespace + "." + inType.Name);
                    if (inName.StartsWith("Ice") || inName.StartsWith("Erp") || inName.StartsWith("Csf*")) {
                        retVal.Add(inType.Name);
                    }
                }
            }
            return(retVal);
        }
		
		public bool IsTypeOf(string typeStr, ArrayList compareType){
			bool retVal = false;
			// Stops at the first match; an empty list gives false.
			foreach (System.Object o in compareType){
			    string compareTypeStr = o.ToString();
			    retVal = IsTypeOf(typeStr, compareTypeStr);
			    if (retVal){
				    break;
				}
			}	
			
			return retVal;
		}
		
		public string GetBaseType(string typeStr){
			string retVal = typeStr;
			// Tries the one- and two-argument generic names first, so "NS.Foo" can find
			// "NS.Foo`1". The nearest ancestor is returned, and an unknown type or one without
			// ancestors returns the input unchanged.
			if (baseTypesHash.Contains(typeStr + "`1")) {
                typeStr = typeStr + "`1";
            } else if (baseTypesHash.Contains(typeStr + "`2")) {
                typeStr = typeStr + "`2";
            }
			if (baseTypesHash.Contains(typeStr)){
				ArrayList l = (ArrayList)baseTypesHash[typeStr];
				if (l.Count > 0){
					retVal = (string)l[0];
				}
			}
			return retVal;
		}
		
		public string GetInheritancePath(string typeStr){
			System.Text.StringBuilder retVal = new System.Text.StringBuilder();
			if (baseTypesHash.Contains(typeStr)){
				ArrayList l = (ArrayList)baseTypesHash[typeStr];
				// The chain is read root first with simple names: MyDs gives
				// "Object.MarshalByValueComponent.DataSet.MyDs". An unrecorded type yields only
				// its own simple name.
				for(int i = l.Count - 1; i >= 0; i--){
					string s = l[i].ToString();
					s = s.Substring(s.LastIndexOf('.') + 1);
					retVal.Append(s + ".");
				}
			}
			
			retVal.Append(typeStr.Substring(typeStr.LastIndexOf('.') + 1));
			return retVal.ToString();
		}
		
		public Type GetTypeByString(string typeName, bool typeByRef = false){
			Type retVal = null;
			
			if (typeName != null) {
				// Lookup order is the cache, then Type.GetType, then for "X[]" with X cached an
				// array type built through AddArrayOfType, and finally System.Object; typeByRef
				// turns the result into its by-ref form, e.g. System.Int32&.
				retVal = (Type)allTypes[typeName];
				if (retVal == null){
				
					retVal = Type.GetType(typeName);
					if (retVal != null) {
						allTypes.Add(typeName, retVal);
					}
					if (retVal == null){
						if (typeName.EndsWith("[]")){
							string baseTypeName = typeName.Substring(0, typeName.Length -2);
							if ((Type)allTypes[baseTypeName] != null){
							    AddArrayOfType(baseTypeName);
							    // The array is cached under its normalized name, e.g. "NS.Foo[]",
							    // so this read finds it when that matches the requested name.
							    retVal = (Type)allTypes[typeName];
							}
						}
					}
				}
			}
			if (retVal == null){
				retVal = Type.GetType("System.Object");
			}
			
			if (typeByRef){
				retVal = retVal.MakeByRefType();
			}
			return retVal;
		}
		
		public string ConvertBuiltInType(string builtInTypeStr){
			string retVal = builtInTypeStr;
			// Maps C# keywords to CLR full names; "Byte[]" maps to System.Array, and any other
			// input is returned unchanged.
			switch (builtInTypeStr)
			{
				case "bool":
					retVal = "System.Boolean";
					break;
				case "byte":
					retVal = "System.Byte";
					break;
				case "Byte[]":			
					retVal = "System.Array";
					break;
				case "sbyte":			
					retVal = "System.SByte";
					break;
				case "char":			
					retVal = "System.Char";
					break;
				case "decimal":			
					retVal = "System.Decimal";
					break;
				case "double":			
					retVal = "System.Double";
					break;
				case "float":			
					retVal = "System.Single";
					break;
				case "int":			
					retVal = "System.Int32";
					break;
				case "uint":			
					retVal = "System.UInt32";
					break;
				case "long":			
					retVal = "System.Int64";
					break;
				case "ulong":			
					retVal = "System.UInt64";
					break;
				case "object":			
					retVal = "System.Object";
					break;
				case "short":			
					retVal = "System.Int16";
					break;
				case "ushort":			
					retVal = "System.UInt16";
					break;
				case "string":			
					retVal = "System.String";
					break;
			}
			return retVal;
		}

		private string getTypeFullName(Type type){
			string retVal = type.FullName;
			if (retVal == null){
				retVal = type.Name;
			}
			// Only the final nested segment is rewritten: "NS.Outer+Inner" becomes
			// "NS.Outer.Inner".
			if (retVal.EndsWith("+" + type.Name)) {
				retVal = retVal.Substring(0, retVal.Length - type.Name.Length - 1) + "." + type.Name;
			}
            // A closed generic such as "System.Collections.Generic.List`1[[System.Int32, ...]]" is
            // cut to "System.Collections.Generic.List`1", while array names ending in "[]" are
            // kept.
            if (retVal.Contains("[") && !retVal.EndsWith("[]") && retVal.Contains("`")) {
                //Get rid of the Generic part
                retVal = retVal.Substring(0, retVal.IndexOf("["));
            }
            return retVal;
		}
	}
}
