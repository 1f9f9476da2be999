/*
 * Declares internal delegate signatures for comparing two objects. Each returns bool and takes a
 * StringComparer. Two forms take three string lists, one of them typed by generic parameters, and
 * the third takes a string predicate plus a callback that receives a string and two objects.
 */
namespace Brironix.Data
{
    using System;
    using System.Collections.Generic;

    internal delegate bool CompareDelegate(
            object fromObject,
            object toObject,
            List<string> usingList,
            List<string> exceptList,
            List<string> results,
            StringComparer stringComparer);

    internal delegate bool CompareDelegateWithDelegateParams(
            object fromObject,
            object toObject,
            Predicate<string> shouldCompare,
            Func<string, object, object, bool> processDiff,
            StringComparer stringComparer);

    internal delegate bool CompareDelegate<TTypeFrom, TTypeTo>(
        TTypeFrom fromObject,
        TTypeTo toObject,
        List<string> usingList,
        List<string> exceptList,
        List<string> results,
        StringComparer stringComparer);

    /// <summary>
    /// Has no access modifier, so as a namespace-level type it is internal.
    /// </summary>
    enum StringCastNativeType
    {
        None,
        Invalid,
        Guid,
        ByteArray,
        Int32,
        Int64
    }
}
