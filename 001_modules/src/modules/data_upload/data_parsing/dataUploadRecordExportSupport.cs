/*
 * Walks a record's object graph by reflection and produces three parallel views of it: the leaf
 * values, the column headers, and pairs of header and data type. parse_object does the walking and
 * leaves what to collect to a callback. cb_get_value, cb_get_order_attrib_name and
 * cb_get_order_attrib_name_data_type each handle primitives, arrays and List<T> in their own way,
 * and call back into parse_object for non-primitive elements. Nested objectParseResult trees are
 * flattened depth-first, so values and headers come out in the same property order; repeated
 * header texts are then numbered. Only properties carrying orderDisplayAttribute are visited,
 * sorted by its order.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace modules.data_upload.data_parsing
{
    public class dataUploadRecordExportSupport
    {
        /// <summary>
        /// Tree of collected items. Each entry is either a leaf (a value or a header text) or a
        /// nested objectParseResult for a sub-object, array or list; result_flatten_to_list turns
        /// the tree back into a flat list.
        /// </summary>
        public class objectParseResult
        {
            /// <summary>
            /// Counts direct entries in _parsed_list, with a nested result counting as one.
            /// </summary>
            internal int _parsed_num = 0;
            /// <summary>
            /// Counts the leaves under this node. A nested result contributes its own leaf count,
            /// so a child with 3 leaves plus one direct leaf gives 4.
            /// </summary>
            internal int _flatten_num = 0;
            internal List<object> _parsed_list = null;

            public objectParseResult()
            {
                _parsed_list = new List<object>();
            }

            /// <summary>
            /// Null is ignored, so callbacks can pass a missing subresult without checking. A
            /// child's leaf count is read when the child is added; the shown callers add children
            /// only after they are fully built.
            /// </summary>
            internal void Add(object obj)
            {
                if (null == obj)
                {
                    return;
                }

                _parsed_list.Add(obj);
                _parsed_num += 1;

                if (obj.GetType() == typeof(objectParseResult))
                {
                    _flatten_num += (obj as objectParseResult)._flatten_num;
                }
                else
                {
                    _flatten_num += 1;
                }
            }
        }

        /// <summary>
        /// Public and non-public instance properties, including public properties inherited from a
        /// base class, such as recDateTimeStr.
        /// </summary>
        protected BindingFlags _bind_flags;

        public dataUploadRecordExportSupport()
        {
            _bind_flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
        }

        /// <summary>
        /// Leaf values in column order, kept as the original boxed values rather than strings. The
        /// list matches parseObjectOrderAttribName in length and order because both use the same
        /// traversal; a null property yields an empty sub-result and so neither a value nor a
        /// header.
        /// </summary>
        public List<object> parseObjectValue(object objToAdd)
        {
            objectParseResult _result = parse_object<object, objectParseResult>(objToAdd, null, cb_get_value);

            var _sValue = result_flatten_to_list(_result);

            return _sValue;
        }
        /// <summary>
        /// Header texts in the same order. Primitive array elements get an index suffix, and
        /// headers repeated across list elements are numbered afterwards.
        /// </summary>
        public List<object> parseObjectOrderAttribName(object objToAdd)
        {
            objectParseResult _result = parse_object<object, objectParseResult>(objToAdd, null, cb_get_order_attrib_name);

            var _sHeader = result_flatten_to_list(_result);

            // Renames in place and returns the same list, so the return value can be ignored.
            flatten_dumplicate_rename(_sHeader);

            return _sHeader;
        }
        /// <summary>
        /// One pair per primitive property and one per non-empty array or List&lt;T&gt; property,
        /// not one per element, so this list is shorter than the header list when a record holds
        /// collections with several elements. Pairs from nested plain objects are merged into the
        /// parent list.
        /// </summary>
        public List<KeyValuePair<string, string>> parseObjectOrderAttribNameDataType(object objToAdd)
        {
            var _result = parse_object<object, List<KeyValuePair<string, string>>>(objToAdd, null, cb_get_order_attrib_name_data_type);

            return _result;
        }

        /// <summary>
        /// Gives every header whose text occurs more than once a 1-based suffix by position,
        /// renaming all occurrences including the first. Example: HWID, SOFTWARE_VERSION_NUMBER,
        /// HWID, SOFTWARE_VERSION_NUMBER becomes HWID&lt;1&gt;, SOFTWARE_VERSION_NUMBER&lt;1&gt;,
        /// HWID&lt;2&gt;, SOFTWARE_VERSION_NUMBER&lt;2&gt;. Renamed entries are checked again on
        /// later passes, so a new name that equals another header gets a second suffix. The cost is
        /// quadratic in the list length.
        /// </summary>
        protected List<object> flatten_dumplicate_rename(List<object> list)
        {
            if (null == list)
            {
                return null;
            }

            for (int i = 0; i < list.Count; ++i)
            {
                var _indexes = list.Select((t, j) => new { Index = j, Text = t.ToString() })
                                   .Where(p => p.Text == list[i].ToString())
                                   .Select(p => p.Index)
                                   .ToList();

                // Unique texts are left as they are. After a rename the current entry is unique,
                // and its later twins already carry their new names.
                if (_indexes.Count <= 1) { continue; }

                var _old_name = list[i].ToString();

                for (int j = 0; j < _indexes.Count; ++j)
                {
                    var _index = _indexes[j];

                    list[_index] = _old_name + string.Format("<{0}>", j + 1);
                }
            }

            return list;
        }

        #region 
        /// <summary>
        /// Dispatches on the runtime type of objToAdd. Primitives go straight to the callback;
        /// arrays and List&lt;T&gt; are collected into a child result that is then handed to the
        /// callback as subresult; other generic types produce nothing; plain objects are walked
        /// property by property. propInfo is the property that held objToAdd (null at the top
        /// level) and lets callbacks name the column. Always returns a fresh TResult, which is
        /// empty for null input.
        /// </summary>
        protected TResult parse_object<T, TResult>(object objToAdd
                                        , PropertyInfo propInfo
                                        , Func<object, PropertyInfo, TResult, TResult, TResult> cb
                                        )
                                        where T : class
                                        where TResult : class, new()
        {
            var _result = new TResult();

            if (null == objToAdd)
            {
                return _result;
            }

            Type type = objToAdd.GetType();

            // A top-level primitive has no property, so the header callbacks fall back to the type
            // name.
            if (is_primitive(type))
            {
                _result = cb(objToAdd, propInfo, _result, null);
                    
                return _result;
            }

            if (type.IsArray)
            {
                TResult _arr_result = parse_array<T, TResult>((Array)objToAdd, propInfo, cb);

                // A null obj tells the callback to attach the child result. The return value is
                // not needed because result is changed in place.
                cb(null, propInfo, _result, _arr_result);

                return _result;
            }

            if (is_generic_list_type(type))
            {
                TResult _list_result = parse_list<T, TResult>(objToAdd, propInfo, cb);

                cb(null, propInfo, _result, _list_result);

                return _result;
            }

            // Any other generic type, for example a Dictionary, is skipped and adds no columns.
            if (is_generic_type(type))
            {
                return _result;
            }

            var _props = get_filtered_order_props(objToAdd, _bind_flags);

            foreach (PropertyInfo _info in _props)
            {
                // Because _bind_flags includes non-public properties, their values are read as
                // well.
                object _sub_obj = _info.GetValue(objToAdd, null);

                // Non-null primitives are collected directly together with their property. Null
                // and complex values take the recursive call, which returns an empty result for
                // null, so a null property adds nothing.
                if ( null != _sub_obj && is_primitive(_sub_obj.GetType()) )
                {
                    cb(_sub_obj, _info, _result, null);
                }
                else
                {
                    var _sr = parse_object<T, TResult>(_sub_obj, _info, cb);

                    cb(null, _info, _result, _sr);
                }
            }

            return _result;
        }

        /// <summary>
        /// A null or empty array yields an empty result without calling the callback, so it
        /// contributes no values, headers or data type.
        /// </summary>
        protected TResult parse_array<T, TResult>(Array originalObject
                                        , PropertyInfo propInfo
                                        , Func<object, PropertyInfo, TResult, TResult, TResult> cb
                                        )
                                        where T : class
                                        where TResult : class, new()
        {
            var _result = new TResult();

            if (null == originalObject || originalObject.Length <= 0)
            {
                return _result;
            }

            cb(originalObject, propInfo, _result, null);

            return _result;
        }

        /// <summary>
        /// Same rule as parse_array: an empty list adds nothing, so a record with zero list entries
        /// exports no columns for that list.
        /// </summary>
        protected TResult parse_list<T, TResult>(object originalObject
                                        , PropertyInfo propInfo
                                        , Func<object, PropertyInfo, TResult, TResult, TResult> cb
                                        )
                                        where T : class
                                        where TResult : class, new()
        {
            var _result = new TResult();

            // Only reached for List<T>, which implements IList, so this cast succeeds.
            var _List = (System.Collections.IList)originalObject;

            if (null == _List || _List.Count <= 0)
            {
                return _result;
            }

            _result = cb(_List, propInfo, _result, null);

            return _result;
        }

        /// <summary>
        /// Collects values. Primitives are added as they are. Array and list elements are added one
        /// by one: primitive elements directly, others as a nested result from a new parse_object
        /// walk. A null obj with a subresult attaches that child.
        /// </summary>
        protected objectParseResult cb_get_value(object obj
                                        , PropertyInfo prop
                                        , objectParseResult result
                                        , objectParseResult subresult
                                        )
        {
            if (null == result)
            {
                return null;
            }

            if (null == obj)
            {
                if (null != subresult)
                {
                    result.Add(subresult);
                }

                return result;
            }

            Type type = obj.GetType();

            if (is_primitive(type))
            {
                result.Add( obj);

                return result;
            }

            if (type.IsArray)
            {
                // 处理数组
                var array = (Array)obj;

                foreach (object _rec in array)
                {
                    if (null != _rec && is_primitive(_rec.GetType()))
                    {
                        result.Add( _rec);

                        continue;
                    }

                    // The element is walked with the collection's own property, so its columns
                    // come from the element type's marked properties.
                    subresult = parse_object<object, objectParseResult>(_rec, prop, cb_get_value);

                    result.Add( subresult);
                }

                return result;
            }

            if (is_generic_list_type(type))
            {
                // 处理数组
                var list = (System.Collections.IList)obj;

                foreach (object _rec in list)
                {
                    if (null != _rec && is_primitive(_rec.GetType()))
                    {
                        result.Add( _rec);

                        continue;
                    }

                    subresult = parse_object<object, objectParseResult>(_rec, prop, cb_get_value);

                    result.Add( subresult);
                }

                return result;
            }


            result.Add( subresult);

            return result;
        }

        /// <summary>
        /// Collects headers and mirrors cb_get_value element by element, so both flatten to lists
        /// of equal length. A primitive takes its property's display name. Each primitive array or
        /// list element becomes name&lt;n&gt;, with n counted from 1 over primitive elements only;
        /// an int[] of three under display name X gives X&lt;1&gt;, X&lt;2&gt;, X&lt;3&gt;.
        /// Non-primitive elements yield their own property names, which flatten_dumplicate_rename
        /// numbers later.
        /// </summary>
        protected objectParseResult cb_get_order_attrib_name(object obj
                                        , PropertyInfo prop
                                        , objectParseResult result
                                        , objectParseResult subresult
                                        )
        {
            if (null == result)
            {
                return null;
            }

            if (null == obj)
            {
                if (null != subresult)
                {
                    result.Add(subresult);
                }

                return result;
            }

            Type type = obj.GetType();

            if (is_primitive(type))
            {
                if (null != prop)
                {
                    var prop_display_name = get_property_order_display_name(prop);

                    result.Add( prop_display_name);
                }
                else
                {
                    // At the top level there is no property, so the type name, for example Int32,
                    // becomes the header.
                    result.Add(type.Name);
                }

                return result;
            }

            if (type.IsArray)
            {
                int i = 0;

                var array = (Array)obj;

                var prop_display_name = null != prop ? get_property_order_display_name(prop) : type.Name;

                foreach (object _rec in array)
                {
                    if (null != _rec && is_primitive(_rec.GetType()))
                    {
                        i = i + 1;
                        var _name = string.Format("{0}<{1}>", prop_display_name, i);

                        result.Add(_name);

                        continue;
                    }

                    subresult = parse_object<object, objectParseResult>(_rec, prop, cb_get_order_attrib_name);

                    result.Add(subresult);
                }

                return result;
            }

            if (is_generic_list_type(type))
            {
                int i = 0;

                var array = (System.Collections.IList)obj;

                var prop_display_name = null != prop ? get_property_order_display_name(prop) : type.Name;

                foreach (object _rec in array)
                {
                    if (null != _rec && is_primitive(_rec.GetType()))
                    {
                        i = i + 1;
                        var _name = string.Format("{0}<{1}>", prop_display_name, i);

                        result.Add(_name);

                        continue;
                    }

                    subresult = parse_object<object, objectParseResult>(_rec, prop, cb_get_order_attrib_name);

                    result.Add(subresult);
                }

                return result;
            }


            result.Add( subresult);

            return result;
        }

        /// <summary>
        /// Collects pairs of (display name, data type). Unlike the header collector it never
        /// expands collection elements.
        /// </summary>
        protected List<KeyValuePair<string, string>> cb_get_order_attrib_name_data_type(object obj
                                                        , PropertyInfo prop
                                                        , List<KeyValuePair<string, string>> result
                                                        , List<KeyValuePair<string, string>> subresult
                                                    )
        {
            if (null == result)
            {
                return null;
            }

            if (null == obj)
            {
                if (null != subresult)
                {
                    result.AddRange(subresult);
                }

                return result;
            }

            Type type = obj.GetType();

            if (is_primitive(type))
            {
                if (null != prop)
                {
                    var attrib = get_property_order_display_name_data_type(prop);

                    // default(KeyValuePair) has a null key and a null value; it arises only when
                    // the attribute's displayName and oleDataType are both null, and such a pair
                    // is dropped.
                    if (!attrib.Equals(default(KeyValuePair<string, string>)))
                    {
                        result.Add(attrib);
                    }
                }
                else
                {
                    // A top-level primitive has no property, so its type name is paired with
                    // "string".
                    var attrib = new KeyValuePair<string,string>(type.Name, "string");
                    result.Add(attrib);
                }

                return result;
            }

            // An array property adds a single pair for the whole property, whatever its element
            // count or element type.
            if (type.IsArray)
            {
                // property header
                var attrib = get_property_order_display_name_data_type(prop);

                if (!attrib.Equals(default(KeyValuePair<string, string>)))
                {
                    result.Add(attrib);
                }

                return result;
            }

            if (is_generic_list_type(type))
            {
                // property header
                var attrib = get_property_order_display_name_data_type(prop);

                if (!attrib.Equals(default(KeyValuePair<string, string>)))
                {
                    result.Add(attrib);
                }

                return result;
            }


            result.AddRange(subresult);

            return result;
        }
        #endregion

        #region result flatten
        /// <summary>
        /// Expands depth-first in insertion order, so each nested result is replaced in place by
        /// its leaves. Entries are never null because objectParseResult.Add skips null. The exact
        /// type check expands only objectParseResult itself.
        /// </summary>
        protected List<object> result_flatten_to_list(objectParseResult parseResult)
        {
            var sList = new List<object>();

            foreach (object _rec in parseResult._parsed_list)
            {
                if (_rec.GetType() == typeof(objectParseResult))
                {
                    var _sr = result_flatten_to_list(_rec as objectParseResult);

                    sList.AddRange(_sr);
                }
                else
                {
                    sList.Add(_rec);
                }
            }

            return sList;
        }
        #endregion



        #region PropertyInfo辅助方法
        /// <summary>
        /// True for string and for primitive value types such as int, byte, bool and double.
        /// Decimal, DateTime and enums are not primitive here, so such values are walked as objects
        /// and produce no column, because their properties carry no orderDisplayAttribute.
        /// </summary>
        protected bool is_primitive(Type type)
        {
            if (type == typeof(string))
            {
                return true;
            }

            return type.IsValueType & type.IsPrimitive;
        }
        protected bool is_generic_type(Type type)
        {
            return type.IsGenericType;
        }
        /// <summary>
        /// Matches only List&lt;T&gt; itself. Other IList implementations and generic collections
        /// fail this check and are skipped by the is_generic_type check in parse_object.
        /// </summary>
        protected bool is_generic_list_type(Type type)
        {
            if (is_generic_type(type)
                &&
                type.GetGenericTypeDefinition() == typeof(List<>)
                )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Drops properties without orderDisplayAttribute (inherited attributes count) and sorts
        /// the rest ascending by order. OrderBy is stable, so properties with equal order keep the
        /// order GetProperties returned.
        /// </summary>
        protected PropertyInfo[] get_filtered_order_props(object originalObject
                                                    , BindingFlags bindingFlags
                                                    )
        {
            return originalObject.GetType()
                                .GetProperties(bindingFlags)
                                .Where(attribute_filter)
                                .OrderBy(get_property_order_value)
                                .ToArray();
        }

        protected bool attribute_filter(PropertyInfo propInfo)
        {
            return propInfo.IsDefined(typeof(orderDisplayAttribute), true);
        }
        /// <summary>
        /// int.MaxValue would sort unmarked properties last, but attribute_filter has already
        /// removed them on the export path.
        /// </summary>
        protected int get_property_order_value(PropertyInfo propInfo)
        {
            orderDisplayAttribute attr = (orderDisplayAttribute)propInfo.GetCustomAttributes(typeof(orderDisplayAttribute), true).SingleOrDefault();

            if (null == attr)
            {
                return int.MaxValue;
            }

            return attr.order;
        }

        /// <summary>
        /// Returns object so the result can go straight into objectParseResult. Without the
        /// attribute, the property name is used.
        /// </summary>
        protected object get_property_order_display_name(PropertyInfo propInfo)
        {
            orderDisplayAttribute attr = (orderDisplayAttribute)propInfo.GetCustomAttributes(typeof(orderDisplayAttribute), true).SingleOrDefault();

            if (null == attr)
            {
                return propInfo.Name;
            }

            return attr.displayName;
        }

        // KeyValuePair<string, string>(DisplayName, DataType)
        protected KeyValuePair<string, string> get_property_order_display_name_data_type(PropertyInfo propInfo)
        {
            // Without the attribute, the property name is paired with "string", the same fallback
            // used for a top-level primitive.
            var attr = (orderDisplayAttribute)Enumerable.SingleOrDefault(propInfo.GetCustomAttributes(typeof(orderDisplayAttribute), true));

            if (null != attr)
            {
                var _pair = new KeyValuePair<string, string>(attr.displayName, attr.oleDataType);

                return _pair;
            }

            return new KeyValuePair<string, string>(propInfo.Name, "string");
        }
        #endregion
    }
}
