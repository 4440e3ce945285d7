// Plain stand-in for part of Unity's engine: which fields its serializer keeps, how Instantiate
// copies a hierarchy through them, and the JSON contract that fills an asset the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// The fields Unity's serializer keeps: public or [SerializeField], not [NonSerialized],
        /// static, readonly or const, and of a type it can store; base classes' fields first.
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (fields)
            {
                FieldInfo[] result;
                if (!fields.TryGetValue(type, out result))
                {
                    var chain = new List<Type>();
                    for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object); t = t.BaseType)
                    {
                        chain.Insert(0, t);
                    }
                    var list = new List<FieldInfo>();
                    foreach (var t in chain)
                    {
                        foreach (var field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        {
                            if (!field.IsInitOnly && !field.IsNotSerialized && IsStorable(field.FieldType)
                                && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
                            {
                                list.Add(field);
                            }
                        }
                    }
                    result = list.ToArray();
                    fields[type] = result;
                }
                return result;
            }
        }

        private static bool IsStorable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsElement(type.GetElementType());
            }
            if (IsList(type))
            {
                return IsElement(type.GetGenericArguments()[0]);
            }
            return type.IsSerializable && !type.IsGenericType && !type.IsAbstract && !type.IsInterface
                && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static bool IsElement(Type type)
        {
            return !type.IsArray && !IsList(type) && IsStorable(type);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>
        /// A new instance as the serializer makes one: through a parameterless constructor when
        /// there is one, else without any constructor.
        /// </summary>
        internal static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return FormatterServices.GetUninitializedObject(type);
        }

        internal static void CopyFields(object from, object to, Func<Object, Object> map)
        {
            foreach (var field in Fields(to.GetType()))
            {
                field.SetValue(to, Copy(field.GetValue(from), field.FieldType, map));
            }
        }

        /// <summary>
        /// A deep copy by value of what the serializer keeps; references to engine objects go
        /// through map, and events come out with no listeners.
        /// </summary>
        private static object Copy(object value, Type type, Func<Object, Object> map)
        {
            // Null stays null in this copy; Unity's serializer has no null for serializable
            // classes, arrays or lists and gives the copy a new empty instance instead.
            if (value == null)
            {
                return null;
            }
            if (value is Object)
            {
                return map((Object)value);
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                return value;
            }
            // Unity serializes an event's persistent listeners, so its Instantiate keeps them;
            // this stub gives a fresh event of the same type with none.
            if (value is UnityEventBase)
            {
                return Create(value.GetType());
            }
            if (type.IsArray)
            {
                var source = (Array)value;
                var element = type.GetElementType();
                var array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Copy(source.GetValue(i), element, map), i);
                }
                return array;
            }
            if (IsList(type))
            {
                var element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                {
                    list.Add(Copy(item, element, map));
                }
                return list;
            }
            var copy = Create(type);
            CopyFields(value, copy, map);
            return copy;
        }

        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver()
        };

        /// <summary>
        /// JSON members are exactly the fields Unity's serializer keeps.
        /// </summary>
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(Fields(objectType));
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.Ignored = false;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => Create(objectType);
                contract.DefaultCreatorNonPublic = false;
                return contract;
            }
        }
    }

    internal static class Cloner
    {
        /// <summary>
        /// Copies the whole hierarchy of original (or of the component's object), names the copy
        /// "(Clone)", fills every component's serialized fields with references into the original
        /// hierarchy pointed at the copy, then wakes the copy if it is live. Returns the copy of
        /// original.
        /// </summary>
        internal static Object Instantiate(Object original, Transform parent)
        {
            var component = original as Component;
            var source = component != null ? component.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            Func<Object, Object> remap = o =>
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            };
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    Serialization.CopyFields(pair.Key, pair.Value, remap);
                }
            }
            copy.transform.Link(parent);
            if (parent == null)
            {
                EngineHost.AddRoot(copy);
            }
            EngineHost.Activate(copy);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.active = source.active;
            map[source] = copy;
            foreach (var component in source.components)
            {
                var clone = (Component)Serialization.Create(component.GetType());
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }
    }
}
