// Stand-in for the engine's Instantiate: copies a GameObject tree with its components; serialized field values are copied
// (public and [SerializeField] fields of the game's types, every field not [NonSerialized] of the stand-in's own types),
// and references to objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly object Skip = new object();
        static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                copy.hideFlags = original.hideFlags;
                if (copy is ScriptableObject) Host.AwakeAsset(copy);
                return copy;
            }
            var src = original as GameObject ?? ((Component)original).gameObject;
            GameObject root;
            using (Host.PrefabScope()) root = CopyTree(src.transform, map);
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
            root.m_Name = src.m_Name + "(Clone)";
            var t = root.transform;
            if (!(src.transform.m_Parent is null))
            {
                t.m_LocalRotation = src.transform.rotation;
                t.localPosition = src.transform.position;
                t.m_LocalScale = src.transform.lossyScale;
            }
            if (position.HasValue)
            {
                t.localPosition = position.Value;
                t.m_LocalRotation = rotation ?? Quaternion.identity;
                worldPositionStays = true;
            }
            if (!(parent is null)) t.SetParent(parent, worldPositionStays);
            else
            {
                root.m_Scene = SceneManager.CurrentScene;
                if (Host.s_Deferring > 0) Host.Defer(root);
                else Host.ActivityChanged(root, false);
            }
            return (Object)map[original];
        }

        static GameObject CopyTree(Transform src, Dictionary<object, object> map)
        {
            var sgo = src.m_GameObject;
            var go = src is RectTransform ? new GameObject(sgo.m_Name, typeof(RectTransform)) : new GameObject(sgo.m_Name);
            go.m_ActiveSelf = sgo.m_ActiveSelf;
            go.tag = sgo.tag;
            go.layer = sgo.layer;
            go.isStatic = sgo.isStatic;
            go.hideFlags = sgo.hideFlags;
            map[sgo] = go;
            map[src] = go.transform;
            foreach (var c in sgo.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)New(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                Host.ComponentAdded(copy);
                map[c] = copy;
            }
            foreach (var ch in src.m_Children)
            {
                var cgo = CopyTree(ch, map);
                cgo.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cgo.transform);
            }
            return go;
        }

        static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        // fields the engine serializes, up to (not into) Object
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out var list)) return list;
                list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                        if (IsStub(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(SerializeReference), false))
                            list.Add(f);
                    }
                s_Fields[type] = list;
                return list;
            }
        }

        // As the engine's serializer does for a new component or asset: a serialized string, array, list or serializable
        // class field of the game's types that is still null gets an empty value (strings "", nested classes filled too).
        internal static void FillSerialized(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (IsStub(f.DeclaringType) || f.GetValue(obj) != null) continue;
                var ft = f.FieldType;
                object v = null;
                if (ft == typeof(string)) v = "";
                else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericTypeDefinition && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft)
                         && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(ft);
                    FillSerialized(v, depth + 1);
                }
                if (v != null) f.SetValue(obj, v);
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            if (src is ISerializationCallbackReceiver before) Call(before.OnBeforeSerialize);
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = CloneValue(f.GetValue(src), map, depth, IsStub(f.DeclaringType));
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
            if (dst is ISerializationCallbackReceiver after) Call(after.OnAfterDeserialize);
        }

        static void Call(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth, bool stub = false)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            if (depth > 10) return Skip;
            if (v is Array arr)
            {
                var copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    var e = CloneValue(arr.GetValue(i), map, depth + 1, stub);
                    if (!ReferenceEquals(e, Skip)) copy.SetValue(e, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v)
                {
                    var e = CloneValue(x, map, depth + 1, stub);
                    list.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return list;
            }
            if (stub && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)v)
                {
                    var x = CloneValue(e.Value, map, depth + 1, true);
                    dict[e.Key] = ReferenceEquals(x, Skip) ? null : x;
                }
                return dict;
            }
            if (type.Assembly == typeof(object).Assembly) return type.IsValueType ? v : Skip;
            if (type.IsValueType)
            {
                if (IsStub(type)) return v;
                object boxed = v;
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(copy, f.GetValue(boxed));
                CopyFields(boxed, copy, map, depth + 1);
                return copy;
            }
            if (!type.IsSerializable) return Skip;
            var obj = New(type);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }
    }
}
