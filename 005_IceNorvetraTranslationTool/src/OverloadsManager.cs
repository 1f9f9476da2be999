using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Ice.Norvetra.TranslationTool
{
    class OverloadsManager
    {
        Hashtable hashMethods = new Hashtable();
        ArrayList arrNoOverload = new ArrayList();

        /// <summary>
        /// This methos returns a path part (C# only) with arguments separated in underscore, to be appended by the caller.
        /// In case it cannot find a suitable method signature, it returns null. In this case you should provide the UI with a warning that at least one parameter name will fail at runtime. 
        /// </summary>
        /// <param name="leftSideType">Mainly used by extension methods. In case you don't need it to resolve the method, you can set it to null.</param>
        /// <param name="extraDefaultArgs">Default values of optional parameters that were not supplied, or null if there are none.</param>
        public string GetOverloadPath(InheritanceManager inheritance, string fullMethodName, System.Type leftSideType, System.Type[] typeArray, out ArrayList extraDefaultArgs)
        {
            extraDefaultArgs = null;
            string arguments = "";
            // An empty name gives null, which is the same result as "not found".
            if (fullMethodName == "")
                return null;
            //DON'T REPLACE TYPEARRAY WITH NULL!!!

            if (typeArray.Length == 0)
                typeArray = System.Type.EmptyTypes;//can't be null


            //retrieve the overload path from the registered methods
            if (this.hashMethods.Contains(fullMethodName))
            {
                Type classType;
                string methodName;

                bool isConstructor = false;
                MemberInfo mi;

                //get typeinfo for the two cases: constructor or method
                if (this.hashMethods[fullMethodName] is System.Reflection.ConstructorInfo)
                {
                    System.Reflection.ConstructorInfo ci = (System.Reflection.ConstructorInfo)this.hashMethods[fullMethodName];
                    classType = ci.DeclaringType;
                    methodName = ci.Name;
                    isConstructor = true;

                    // Constructor lookup uses only public instance constructors. Non-public ones
                    // are reached only through the fallback list built below.
                    mi = classType.GetConstructor(typeArray);
                }
                else
                {
                    System.Reflection.MethodInfo mif = (System.Reflection.MethodInfo)this.hashMethods[fullMethodName];
                    classType = mif.DeclaringType;
                    methodName = mif.Name;

                    //we dont know yet the method
                    try
                    {
                        // Any exception here, for example AmbiguousMatchException, is treated as
                        // no exact match, and the fallbacks below take over.
                        mi = classType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, typeArray, null);
                    }
                    catch (Exception) { mi = null; }

                    //it could be a static method that is also the method an instance uses (extension methods)
                    if (mi == null && classType.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), false))
                    {
                        try
                        {
                            //we need to add an extra param in the begining with the typeinfo of the left side. this must be added to the existing array.
                            System.Type[] typeArrayNew = new Type[typeArray.Length + 1];
                            // leftSideType becomes the first type in the lookup. If it is null,
                            // GetMethod throws, and the catch then leaves mi as null.
                            typeArrayNew[0] = leftSideType;//declaring type of the method where the typeinfo is in the leftside
                            typeArray.CopyTo(typeArrayNew, 1);

                            mi = classType.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public, null, typeArrayNew, null);
                        }
                        catch (Exception) { mi = null; }
                    }
                }

                //we also need to include default values of omitted optional args
                ArrayList extraDefaultArgsTemp = new ArrayList();
                //test GetMethod against the typeArray and store it. 
                if (mi == null)//try to find a workable match
                {
                    MemberInfo[] mis;
                    if (isConstructor)
                    {
                        //non-public constructors are included for these types
                        if(fullMethodName.StartsWith("Ice.UI.Rpt.DynamicCriteriaReport") || fullMethodName.StartsWith("Ice.Lib.Reporting.DynamicCriteria")){
                            // For these two type families the candidate list also includes
                            // non-public constructors. IsCtorOverloaded and IsOverloaded use the
                            // same prefixes and should be kept in step.
                            mis = classType.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                        }
                        else{
                            mis = classType.GetConstructors();
                        }
                    }
                    else
                    {
                        mis = classType.GetMember(methodName, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                    }

                    //Compare typeArray exactly, but allowing DBNull to be any parameter type.
                    ArrayList arrDBNull = new ArrayList();
                    // Records every argument position whose type is DBNull. A DBNull argument may
                    // stand for any parameter type at that position.
                    for (int i = 0; i <= typeArray.Length - 1; i++)
                    {
                        if (typeArray[i].FullName == "System.DBNull")
                            arrDBNull.Add(i);
                    }
                    if (arrDBNull.Count > 0)
                    {
                        foreach (MemberInfo mConstructor in mis)
                        {
                            ParameterInfo[] constructorParamInfo = getParams(mConstructor);
                            // Only overloads with exactly as many parameters as arguments are
                            // tried. Each DBNull slot is replaced by that overload's declared
                            // type, and every other slot must still match exactly.
                            if (constructorParamInfo.Length == typeArray.Length)
                            {
                                //Duplicate param types array with ability to change values for DBNulls.
                                Type[] typeArrayTest = (Type[])typeArray.Clone();
                                foreach (int iDB in arrDBNull)
                                    typeArrayTest[iDB] = constructorParamInfo[(int)iDB].ParameterType;

                                //Just like mi is built earlier.
                                if (isConstructor)
                                    mi = classType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | (((ConstructorInfo)mConstructor).IsPublic ? BindingFlags.Default : BindingFlags.NonPublic), null, typeArrayTest, null);
                                else
                                    mi = classType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, typeArrayTest, null);

                                if (mi != null)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    if (mi == null)
                    {
                        //check extension method cases
                        foreach (MemberInfo mConstructor in mis)
                        {
                            ParameterInfo[] constructorParamInfo = getParams(mConstructor);
                            if (constructorParamInfo.Length >= 1 && mConstructor.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), true))
                            {
                                // Prepends the candidate's declared receiver type, so an extension
                                // overload can be matched without knowing leftSideType.
                                Type[] typeArrayNew = new Type[typeArray.Length + 1];
                                typeArrayNew[0] = constructorParamInfo[0].ParameterType;
                                for (int i = 1; i < typeArray.Length + 1; i++)
                                {
                                    typeArrayNew[i] = typeArray[i - 1];
                                }
                                try
                                {
                                    //Just like mi is built earlier.
                                    mi = classType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, typeArrayNew, null);
                                    if (mi != null)
                                        break;
                                }
                                catch (Exception) { mi = null; }
                            }
                        }
                    }

                    //Params case
                    if (mi == null)
                    {
                        foreach (MemberInfo mConstructor in mis)
                        {
                            ParameterInfo[] constructorParamInfo = getParams(mConstructor);
                            if (constructorParamInfo.Length == 0)
                                continue;

                            bool addDefParams = false;
                            bool match = false;
                            string lastParamTypeFullName = constructorParamInfo[constructorParamInfo.Length - 1].ParameterType.FullName;
                            // This branch covers a params array. The declared parameter count must
                            // not exceed the supplied count, and the last parameter must carry
                            // ParamArrayAttribute. Example: M(int a, params string[] s) called
                            // with (Int32, String, String) has 2 <= 3.
                            if (constructorParamInfo.Length <= typeArray.Length && constructorParamInfo[constructorParamInfo.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), true).Length > 0)
                            {
                                if (lastParamTypeFullName == "System.Object[]" || lastParamTypeFullName == typeArray[typeArray.Length - 1].FullName + "[]")
                                {
                                    //Hold on addition, if array object does not match.
                                    addDefParams = true;
                                    match = true;
                                    // Starts at the params position, so every supplied argument
                                    // from that index to the end must match the element type,
                                    // unless the array is object[], which accepts anything.
                                    for (int i = constructorParamInfo.Length - 1; i <= typeArray.Length - 1; i++)
                                    {
                                        //each supplied array param should match param array type.
                                        if (lastParamTypeFullName != "System.Object[]" && typeArray[i].FullName + "[]" != lastParamTypeFullName)
                                        {
                                            match = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            // match is still set to true when addDefParams is set and an element
                            // mismatched only if it was never cleared. So these fallbacks run only
                            // when the params test did not apply.
                            if (!addDefParams)
                            {
                                // Covers a call that passes nothing for the params array. Example:
                                // M(int a, params string[] s) called with (Int32) has 1 == 2 - 1.
                                if (isParams(constructorParamInfo[constructorParamInfo.Length - 1]) && typeArray.Length == constructorParamInfo.Length - 1)
                                {
                                    match = true;
                                } 
                                else if (constructorParamInfo.Length > typeArray.Length)
                                {
                                    //Test to see if ONLY additional args are optional
                                    match = true;
                                    // Only trailing omitted parameters are checked. Each one needs
                                    // a default value, and those defaults are collected in order
                                    // for the caller to append. Any required parameter clears the
                                    // list so that stale defaults are not returned.
                                    for (int i = typeArray.Length; i <= constructorParamInfo.Length - 1; i++)
                                    {
                                        if (!constructorParamInfo[i].HasDefaultValue)
                                        {
                                            extraDefaultArgsTemp.Clear();
                                            match = false;
                                            break;
                                        }
                                        extraDefaultArgsTemp.Add(constructorParamInfo[i].DefaultValue);
                                    }
                                } 
                                else if (constructorParamInfo[constructorParamInfo.Length - 1].ParameterType.FullName != null && constructorParamInfo[constructorParamInfo.Length - 1].ParameterType.FullName.Contains("List`1"))
                                {
                                    match = true;
                                }
                            }

                             
                            if (match)
                            {
                                Type[] typeArrayNew = new Type[constructorParamInfo.Length];
                                for (int i = 0; i <= constructorParamInfo.Length - 1; i++)
                                {
                                    // With addDefParams, the leading types come from the caller's
                                    // argument types and only the last slot uses the declared
                                    // array type. Otherwise every slot uses the declared parameter
                                    // types.
                                    if (i == constructorParamInfo.Length - 1 || (!addDefParams))
                                        typeArrayNew[i] = constructorParamInfo[i].ParameterType;
                                    else
                                        typeArrayNew[i] = typeArray[i];
                                }
                                //Just like mi is built earlier.
                                if (isConstructor)
                                    mi = classType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | (((ConstructorInfo)mConstructor).IsPublic ? BindingFlags.Default : BindingFlags.NonPublic), null, typeArrayNew, null);
                                else
                                    mi = classType.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, typeArrayNew, null);

                                if (mi != null)
                                    break;
                            }
                        }
                    }

                    //Do generics matching checks
                    if (mi == null)
                    {
                        bool generic = false;
                        foreach (System.Type tp in typeArray)
                        {
                            // The generic fallback runs only when at least one argument type still
                            // has unbound generic parameters.
                            if (tp.ContainsGenericParameters) { generic = true; break; }
                        }
                        if (generic)
                        {
                            //just for now assume that there is only one method that contains generics
                            //and match names by param count
                            foreach (MemberInfo mConstructor in mis)
                            {
                                ParameterInfo[] constructorParamInfo = getParams(mConstructor);

                                // For generic arguments, only overloads with the same parameter
                                // count are compared. Namespace plus short Name is used, so that
                                // "List`1" matches regardless of its type arguments or assembly.
                                if(constructorParamInfo.Length == typeArray.Length)
                                {
                                    //Test matches by namespace and type name, not full
                                    //name since generics can differ with sandbox
                                    bool isMatch = true;
                                    for (int i = 0; i <= constructorParamInfo.Length - 1; i++)
                                    {
                                        string constructorTypeNS = constructorParamInfo[i].ParameterType.Namespace + "." + constructorParamInfo[i].ParameterType.Name;
                                        string typeArrayNS = typeArray[i].Namespace + "." + typeArray[i].Name;

                                        if (constructorTypeNS != typeArrayNS)
                                        {
                                            isMatch = false;
                                            break;
                                        }
                                    }

                                    if (isMatch)
                                    {
                                        // The candidate is taken directly rather than through
                                        // GetMethod, because open generic types would not bind
                                        // there.
                                        mi = mConstructor;
                                        break;
                                    }
                                }                                
                             }
                        }
                    }
                }
             

                //build and return the path
                if (mi != null)
                {
                    ParameterInfo[] paramInfo = getParams(mi);
                    //Get whether the method is based on an extensionMethod
                    bool isExtensionMethod = mi.IsDefined(typeof(System.Runtime.CompilerServices.ExtensionAttribute), false);
                    //assemble the stuff
                    string lastUnderscore = "";
                    StringBuilder pathExtra = new StringBuilder();
                    // Starts at index 1 for extension methods because the first parameter is the
                    // receiver, which is not part of the path. Example: Foo(this Bar b, int x,
                    // string[] y) gives "Int32_StringArr".
                    for (int i = isExtensionMethod == true ? 1 : 0; i < paramInfo.Length; ) //skip the first argument if its an extension method as it is not required at path
                    {
                        string paramName = paramInfo[i++].ParameterType.Name;
                        // Array types get "Arr" in place of "[]". For example, String[] becomes
                        // StringArr, so the suffix stays usable in a path.
                        paramName = paramName.Replace("[]", "Arr");
                        //remove & for ref and out params
                        paramName = paramName.TrimEnd(new char[] { '&' });

                        pathExtra.Append(lastUnderscore);
                        pathExtra.Append(paramName);
                        lastUnderscore = "_";
                    }
                    arguments = pathExtra.ToString();

                    // extraDefaultArgs stays null unless an optional-argument match supplied
                    // defaults.
                    if (extraDefaultArgsTemp.Count > 0)
                        extraDefaultArgs = extraDefaultArgsTemp;
                }
                else
                {
                    //the corresponding method overload was not found
                    arguments = null;
                }
            }
            return arguments;
        }

        private bool isParams(ParameterInfo param)
        {
            return param.GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
        }

        private ParameterInfo[] getParams(MemberInfo mi)
        {
            ParameterInfo[] pi;

            if (mi is ConstructorInfo)
            {
                pi = ((ConstructorInfo)mi).GetParameters();
            }
            else
            {
                pi = ((MethodInfo)mi).GetParameters();
            }

            return pi;
        }

        /// <summary>
        /// Nested types report FullName as "Outer+Inner". This rewrites the last '+' to '.', so
        /// that "Ns.Outer+Inner" becomes "Ns.Outer.Inner". Generic parameters with no FullName fall
        /// back to Name.
        /// </summary>
        private string getTypeFullName(Type type)
        {
            //nested class written as namespace.class.nested
            string fullTypeName = type.FullName;
            if (fullTypeName == null)
                fullTypeName = type.Name;
            if (fullTypeName.EndsWith("+" + type.Name))
                fullTypeName = fullTypeName.Substring(0, fullTypeName.Length - type.Name.Length - 1) + "." + type.Name;
            return fullTypeName;
        }

        /// <summary>
        /// Returns true if the constructor has overload without actually getting it.
        /// </summary>
        public bool IsCtorOverloaded(Type type)
        {
            bool isOverload = false;
            // Constructors are keyed as "<type>..ctor". The extra dot comes from the ".ctor"
            // member name.
            string methodName = getTypeFullName(type) + "..ctor";
            if (this.hashMethods.Contains(methodName))
            {
                isOverload = true;
            }
            else
            {
                //non-public constructors are included for these types
                ConstructorInfo[] ctorInfos;
                if(methodName.StartsWith("Ice.UI.Rpt.DynamicCriteriaReport") || methodName.StartsWith("Ice.Lib.Reporting.DynamicCriteria")){
                    ctorInfos = type.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                }
                else
                {
                    ctorInfos = type.GetConstructors();
                }
                // More than one constructor counts as overloaded. The stored entry is only a
                // handle to the declaring type and name, so any constructor will do.
                if (ctorInfos.Length > 1)
                {
                    this.hashMethods.Add(methodName, ctorInfos[0]);
                    isOverload = true;
                }
            }

            return isOverload;
        }

        public bool IsOverloaded(MethodInfo methodInfo)
        {
            bool isOverload = false;
            string methodName = getTypeFullName(methodInfo.DeclaringType) + "." + methodInfo.Name;

            if (this.hashMethods.Contains(methodName))
            {
                isOverload = true;
            }
            else
            {
                // Names in arrNoOverload were already found to have a single overload. They are
                // skipped so reflection is not repeated.
                if (!arrNoOverload.Contains(methodName))
                {
                    //non-public constructors are included for these types
                    if (methodInfo.IsConstructor)
                    {
                        ConstructorInfo[] ctorInfos;
                        if(methodName.StartsWith("Ice.UI.Rpt.DynamicCriteriaReport") || methodName.StartsWith("Ice.Lib.Reporting.DynamicCriteria")){
                            ctorInfos = methodInfo.DeclaringType.GetConstructors(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic);
                        }
                        else
                        {
                            ctorInfos = methodInfo.DeclaringType.GetConstructors();
                        }
                        
                        if (ctorInfos.Length > 1)
                        {
                            this.hashMethods.Add(methodName, methodInfo);
                            isOverload = true;
                        }
                    }
                    else
                    {
                        string methName = methodInfo.Name;
                        try
                        {
                            //additional check of Erp.* and Ice.* managed code for non-public overloads
                            if (methodInfo.DeclaringType.GetMethod(methName) == null)
                                methodInfo.DeclaringType.GetMethod(methName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic);
                            else if (methodName.StartsWith("Erp.") || methodName.StartsWith("Ice."))
                            {
                                // For Erp.* and Ice.* types, one public method plus any non-public
                                // method of the same name is also treated as overloaded.
                                if (methodInfo.DeclaringType.GetMethod(methName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic) != null)
                                {
                                    this.hashMethods.Add(methodName, methodInfo);
                                    isOverload = true;
                                }
                            }
                            //Here instead of else to test for Ambiguous passing signature.
                            if (!isOverload)
                                arrNoOverload.Add(methodName);
                        }
                        catch (AmbiguousMatchException)
                        {
                            // Several methods share this name, so it is registered as overloaded.
                            this.hashMethods.Add(methodName, methodInfo);
                            isOverload = true;
                        }
                    }
                }
            }

            return isOverload;
        }
    }
}
