/*
 * Sorts sequences by a text spec such as "by name desc by address.city". ParseOrderBy lazily turns
 * the spec into clauses, and OrderBy folds them over the query through ApplyOrderBy. ApplyOrderBy
 * builds a property-path lambda and calls the matching Queryable method by reflection: OrderBy or
 * OrderByDescending for the first clause, ThenBy or ThenByDescending after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Brironix.ServiceModel.Resources;
using Ice.Common;

namespace Brironix.Linq
{
    public static class OrderByExtension
    {
        /// <summary>
        /// IgnoreCase is needed because ParseOrderBy lowercases names, so "name" still finds a
        /// property called Name.
        /// </summary>
        const BindingFlags propertyBindingFlags = BindingFlags.Public
                            | BindingFlags.NonPublic
                            | BindingFlags.Instance
                            | BindingFlags.Static
                            | BindingFlags.IgnoreCase;

        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> enumerable, string orderBy)
        {
            // AsQueryable lets in-memory sequences use the same expression path.
            return enumerable.AsQueryable<T>().OrderBy(orderBy).AsEnumerable<T>();
        }

        public static IQueryable<T> OrderBy<T>(this IQueryable<T> collection, string orderBy)
        {
            // Because ParseOrderBy is an iterator, a bad spec throws during this loop, and a null
            // or empty spec leaves the collection unchanged.
            foreach (OrderByInfo orderByInfo in ParseOrderBy(orderBy))
                collection = ApplyOrderBy<T>(collection, orderByInfo);
            return collection;
        }

        private static IQueryable<T> ApplyOrderBy<T>(IQueryable<T> collection, OrderByInfo orderByInfo)
        {
            //resolve the properties we need with simple reflection/expression magic
            var properties = orderByInfo.PropertyName.Split('.');

            var type = typeof(T);
            var arg = Expression.Parameter(type, "x");
            Expression expression = arg;
            // Walks a dotted path: "address.city" builds x.Address.City, and type ends as the last
            // property's type. A segment that matches no property leaves pi null, and
            // Expression.Property then throws.
            foreach (var prop in properties)
            {
                var pi = type.GetProperty(prop, propertyBindingFlags);
                expression = Expression.Property(expression, pi);
                type = pi.PropertyType;
            }

            // Func<T, key type> gives the generic Queryable method the exact key type rather than
            // object.
            var delegateType = typeof(Func<,>).MakeGenericType(typeof(T), type);
            var lambda = Expression.Lambda(delegateType, expression, arg);

            var methodName = string.Empty;

            // The Initial check keeps the first clause on OrderBy even when the source already
            // implements IOrderedQueryable.
            if (!orderByInfo.Initial && collection is IOrderedQueryable<T>)
            {
                if (orderByInfo.Direction == SortDirection.Ascending)
                    methodName = "ThenBy";
                else
                    methodName = "ThenByDescending";
            }
            else
            {
                if (orderByInfo.Direction == SortDirection.Ascending)
                    methodName = "OrderBy";
                else
                    methodName = "OrderByDescending";
            }

            if (type == typeof(string))
            {
                // Picks the overload taking a comparer (source, selector, comparer), so "apple"
                // and "Apple" sort as equal under the current culture.
                return (IOrderedQueryable<T>)typeof(Queryable).GetMethods().Single(method => method.Name == methodName && method.IsGenericMethodDefinition && method.GetGenericArguments().Length == 2 && method.GetParameters().Length == 3)
                                                          .MakeGenericMethod(typeof(T), type)
                                                          .Invoke(null, new object[] { collection, lambda, StringComparer.CurrentCultureIgnoreCase });
            }
            else
            {
                // This overload takes only source and selector, so the key type's default comparer
                // is used.
                return (IOrderedQueryable<T>)typeof(Queryable).GetMethods().Single(method => method.Name == methodName && method.IsGenericMethodDefinition && method.GetGenericArguments().Length == 2 && method.GetParameters().Length == 2)
                                                          .MakeGenericMethod(typeof(T), type)
                                                          .Invoke(null, new object[] { collection, lambda });
            }
        }

        private static IEnumerable<OrderByInfo> ParseOrderBy(string orderBy)
        {
            if (String.IsNullOrEmpty(orderBy))
                yield break;

            // Words are split on single spaces, empty ones are dropped, and the rest are
            // lowercased invariantly.
            string[] words = orderBy.Split(' ');
            words = words
                .Where(w => !string.IsNullOrEmpty(w))
                .Select(w => w.ToLower(CultureInfo.InvariantCulture))
                .ToArray();

            var isInitial = true;

            for (int i = 0; i < words.Length; i++)
            {
                string current = words[i];
                // Every clause must begin with "by"; for example, "name desc" throws.
                if (current != "by")
                    throw new BrironixServerException(Strings.OrderStatementsMustStartWithBy(orderBy));

                // A trailing "by" with no property throws.
                if (++i >= words.Length)
                    throw new BrironixServerException(Strings.InvalidOrderByStatement(orderBy));

                string property = words[i];

                // Looks ahead for a direction: "by name desc by id" yields name descending
                // (initial), then id ascending. "asc" is not recognised, so "by name asc" throws
                // at "asc".
                if (i < words.Length - 1)
                {
                    string next = words[i + 1];
                    if (next == "desc" || next == "descending")
                    {
                        yield return new OrderByInfo() { PropertyName = property, Direction = SortDirection.Descending, Initial = isInitial };
                        // Consumes the direction word.
                        i++;
                        isInitial = false;
                        continue;
                    }
                }

                yield return new OrderByInfo() { PropertyName = property, Direction = SortDirection.Ascending, Initial = isInitial };

                isInitial = false;
            }
        }

        private class OrderByInfo
        {
            public string PropertyName { get; set; }
            public SortDirection Direction { get; set; }
            public bool Initial { get; set; }
        }

        private enum SortDirection
        {
            Ascending = 0,
            Descending = 1
        }
    }
}
