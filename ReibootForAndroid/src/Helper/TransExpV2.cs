using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ReibootForAndroid.Helper
{
    /// <summary>
    /// Copies an object into a new TOut, property by property (each public settable property of TOut
    /// takes the readable property of TIn with the same name and type). The copy function is built
    /// once per type pair as an expression tree.
    /// </summary>
    public static class TransExpV2<TIn, TOut> where TOut : new()
    {
        private static readonly Func<TIn, TOut> cache = Build();

        private static Func<TIn, TOut> Build()
        {
            ParameterExpression source = Expression.Parameter(typeof(TIn), "p");
            List<MemberBinding> bindings = new List<MemberBinding>();
            foreach (PropertyInfo target in typeof(TOut).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!target.CanWrite || target.GetSetMethod() == null || target.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                PropertyInfo from = typeof(TIn).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => p.Name == target.Name && p.PropertyType == target.PropertyType && p.CanRead && p.GetIndexParameters().Length == 0);
                if (from != null)
                {
                    bindings.Add(Expression.Bind(target, Expression.Property(source, from)));
                }
            }
            Expression body = Expression.MemberInit(Expression.New(typeof(TOut)), bindings);
            return Expression.Lambda<Func<TIn, TOut>>(body, source).Compile();
        }

        public static TOut Trans(TIn tIn)
        {
            return cache(tIn);
        }
    }
}
