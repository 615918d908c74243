/*
 * Makes a deep copy of an object graph by reflection: copy_imp shallow-clones each object with
 * MemberwiseClone, then replaces every non-plain field and array element with its own recursive
 * copy. One dictionary, keyed by reference identity and shared by the whole call, maps each
 * original to its clone, so shared references and cycles are copied once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// 全局深拷贝: 通过反射复制对象的所有字段(数组、列表、私有字段), 基本类型、字符串、委托原样保留
/// </summary>
public static class ObjectExtensions
{
    private static readonly MethodInfo _clone_method = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

    public static T Copy<T>(this T original)
    {
        return (T)copy_imp(original, new Dictionary<object, object>(new ReferenceComparer()));
    }

    private static bool is_plain(Type type)
    {
        // Plain values are returned as they are, so delegates and reflection metadata stay shared
        // with the original.
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type);
    }

    private static object copy_imp(object original, IDictionary<object, object> visited)
    {
        if (original == null || is_plain(original.GetType()))
        {
            return original;
        }
        object done;
        if (visited.TryGetValue(original, out done))
        {
            return done;
        }

        var type = original.GetType();
        var clone = _clone_method.Invoke(original, null);
        // The clone is registered before its fields are copied, so a cycle back to this object
        // finds the clone. Value types are skipped because each boxing makes a separate object.
        if (!type.IsValueType)
        {
            visited.Add(original, clone);
        }

        if (type.IsArray && !is_plain(type.GetElementType()))
        {
            var array = (Array)clone;
            var index = new int[array.Rank];
            for (int i = 0; i < array.Length; i++)
            {
                // Turns the flat position i into indices, with the last dimension varying fastest:
                // in a 2x3 array, i=4 gives [1,1].
                for (int r = array.Rank - 1, n = i; r >= 0; n /= array.GetLength(r), r--)
                {
                    index[r] = n % array.GetLength(r);
                }
                array.SetValue(copy_imp(array.GetValue(index), visited), index);
            }
        }

        // Walks up the base types because DeclaredOnly lists only each level's own fields, private
        // ones included.
        for (var t = type; t != null; t = t.BaseType)
        {
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!is_plain(field.FieldType))
                {
                    field.SetValue(clone, copy_imp(field.GetValue(original), visited));
                }
            }
        }
        return clone;
    }

    private class ReferenceComparer : IEqualityComparer<object>
    {
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
    }
}
