// Stand-in only: blank placeholders for missing scene and prefab content, and Instantiate's cloning.
// Every placeholder rule is here:
// - Fill: when the stand-in creates a component for a scene or a placeholder, each serialized
//   reference field (public or [SerializeField]) of a UnityEngine.Object type that is still null gets
//   a blank placeholder of that type (a child GameObject named after the field carrying that
//   component; an abstract type takes a plain concrete one), filled the same way to a small depth.
//   Serialized strings, lists, arrays and [Serializable] classes get the empty values the engine's
//   deserializer gives them.
// - A placeholder GameObject, and a clone of one, answers a component or child that it lacks
//   (GetComponent, GetComponentInChildren, GetChild, Find) by adding a blank one.
// Where this differs from the engine-stand-in design on purpose:
// - Blank content stays inert until the game uses it: a placeholder object made for a field starts
//   inactive (a prefab is a template and is instantiated active), and a game script added as an
//   answer starts disabled and unawoken (dormant), so neither runs its own logic on blank data unless
//   the game activates or enables it.
// - An object the host marks as built with all its game scripts (Engine.MarkScriptsComplete), and its
//   clones, answers only missing engine parts (art, sound, UI) blank, never a game script.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        internal const int MaxDepth = 2;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>
        {
            { typeof(Renderer), typeof(SpriteRenderer) },
        };
        static readonly Dictionary<Type, FieldInfo[]> s_SerializedFields = new Dictionary<Type, FieldInfo[]>();

        internal static void RegisterConcrete(Type abstractType, Type concrete) => s_Concrete[abstractType] = concrete;
        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        internal static Type ConcreteTypeFor(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (s_Concrete.TryGetValue(t, out var c)) return c;
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .Where(x => !x.IsAbstract && !x.IsInterface && !x.IsGenericTypeDefinition && t.IsAssignableFrom(x) && typeof(Object).IsAssignableFrom(x)
                            && x.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                .OrderBy(x => Distance(x, t)).ThenBy(x => x.FullName, StringComparer.Ordinal).ToList();
            c = candidates.FirstOrDefault();
            s_Concrete[t] = c;
            return c;
        }

        static int Distance(Type x, Type baseType)
        {
            if (baseType.IsInterface) { int n = 0; for (var b = x; b != null; b = b.BaseType) n++; return n; }
            int d = 0;
            for (var b = x; b != null && b != baseType; b = b.BaseType) d++;
            return d;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
            // The engine does not serialize dictionaries, sets or queues: such a field keeps what its
            // initializer gives (a clone gets its own), only List<T> and arrays are serialized.
            var t = f.FieldType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>) && typeof(IEnumerable).IsAssignableFrom(t)) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField));
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_SerializedFields.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            foreach (var t in chain) list.AddRange(t.GetFields(Fields).Where(IsSerialized));
            return s_SerializedFields[type] = list.ToArray();
        }

        /// <summary>Adds a component the way a scene or a placeholder holds it: refs wired first, then the other serialized fields filled (see the header); a dormant one is a game script answered blank.</summary>
        internal static Component AddFilled(GameObject go, Type type, int depth, object[] refs, bool dormant = false)
            => go.AddComponent(type, c =>
            {
                AssignRefs(c, refs);
                Fill(c, depth);
                if (dormant && c is MonoBehaviour mb && !IsStandIn(c.GetType())) { mb.m_Enabled = false; mb.m_Dormant = true; }
            });

        /// <summary>A dormant script wakes only when the game enables it.</summary>
        internal static bool IsDormant(MonoBehaviour mb) => mb.m_Dormant && !mb.m_Enabled;

        /// <summary>The blank component a placeholder answers when asked for one it lacks (asked for on demand, it is filled as a fresh piece of content); null for other objects.</summary>
        internal static Component AnswerComponent(GameObject go, Type type)
        {
            if (!go.m_IsPlaceholder || go.m_Destroyed || !(typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return null;
            var concrete = type.IsInterface ? ConcreteTypeFor(type) : type;
            if (concrete == null || go.m_ScriptsComplete && !IsStandIn(concrete)) return null;
            return AddFilled(go, concrete, 0, null, true);
        }

        /// <summary>The blank child a placeholder answers when asked for one by name that it lacks; null for other objects.</summary>
        internal static Transform AnswerChild(Transform parent, string name) => parent.gameObject.m_IsPlaceholder ? NewChild(parent, name) : null;

        /// <summary>A placeholder asked for a child by index answers blank children up to that count.</summary>
        internal static void AnswerChildren(Transform parent, int count)
        {
            if (!parent.gameObject.m_IsPlaceholder) return;
            while (parent.m_Children.Count < count) NewChild(parent, $"Child{parent.m_Children.Count}");
        }

        internal static void AssignRefs(object target, object[] refs)
        {
            if (refs == null) return;
            var fields = SerializedFields(target.GetType());
            foreach (var r in refs)
            {
                if (r is ValueTuple<string, object> named)
                {
                    var f = AllFields(target.GetType()).FirstOrDefault(x => x.Name == named.Item1)
                            ?? throw new ArgumentException($"{target.GetType().Name} has no field {named.Item1}");
                    f.SetValue(target, named.Item2);
                    continue;
                }
                var slot = fields.FirstOrDefault(f => f.FieldType.IsInstanceOfType(r) && f.GetValue(target) == null);
                if (slot == null) throw new ArgumentException($"{target.GetType().Name} has no empty serialized field for a {r?.GetType().Name}");
                slot.SetValue(target, r);
            }
        }

        static IEnumerable<FieldInfo> AllFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Fields)) if (!f.IsStatic) yield return f;
        }

        /// <summary>Gives a freshly created component the values a scene's deserializer would.</summary>
        internal static void Fill(Component c, int depth)
        {
            FillEmpty(c, 0);
            if (depth >= MaxDepth) return;
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) || !Object.IsNull(f.GetValue(c) as Object)) continue;
                var ph = MakePlaceholder(f.FieldType, f.Name, c, depth + 1);
                if (ph != null) f.SetValue(c, ph);
            }
        }

        /// <summary>Gives the null serialized fields of an object that are not engine objects the empty values the engine's deserializer gives them.</summary>
        internal static void FillEmpty(object o, int depth)
        {
            foreach (var f in SerializedFields(o.GetType()))
                if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null) f.SetValue(o, EmptyValue(f.FieldType, depth));
        }

        /// <summary>The value the engine's deserializer gives a serialized non-object field with no data.</summary>
        internal static object EmptyValue(Type type, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (depth > 3 || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.IsValueType) return null;
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return null;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var o = ctor.Invoke(null);
            FillEmpty(o, depth + 1);
            return o;
        }

        static bool LooksLikePrefab(string fieldName) => fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;

        static string CleanName(string fieldName)
        {
            if (fieldName.StartsWith("<") && fieldName.Contains(">")) fieldName = fieldName.Substring(1, fieldName.IndexOf('>') - 1);
            return fieldName.TrimStart('_');
        }

        internal static Object MakePlaceholder(Type type, string fieldName, Component owner, int depth)
        {
            string n = CleanName(fieldName);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A field naming a prefab refers to a prefab of its own; any other reference is part of
                // its owner (in a prefab, a part of the prefab that each instance gets its own copy of).
                var go = LooksLikePrefab(fieldName) ? NewPlaceholderObject(n, null, true) : NewPlaceholderObject(n, owner.gameObject, owner.gameObject.m_IsAsset);
                if (type == typeof(GameObject)) return go;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
                return AddFilled(go, type, depth, null);
            }
            return MakeAsset(type, n);
        }

        /// <summary>A placeholder object: a root (a scene object, or a prefab asAsset), or one made for a field of owner, which starts inactive.</summary>
        internal static GameObject NewPlaceholderObject(string name, GameObject owner, bool asAsset)
        {
            var go = new GameObject(name, owner?.m_Scene ?? World.CurrentTargetScene(), asAsset) { m_IsPlaceholder = true };
            go.m_ActiveSelf = owner == null;
            if (owner != null) go.transform.SetParent(owner.transform, false);
            return go;
        }

        /// <summary>An active placeholder child (part of a prefab when the parent is one).</summary>
        internal static Transform NewChild(Transform parent, string name)
        {
            var go = new GameObject(name, parent.gameObject.m_Scene, parent.gameObject.m_IsAsset) { m_IsPlaceholder = true };
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>A blank asset (Sprite, Material, AudioClip, ScriptableObject …) of the given type.</summary>
        internal static Object MakeAsset(Type type, string name)
        {
            var concrete = ConcreteTypeFor(type);
            if (concrete == null) return null;
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(concrete)) o = ScriptableObject.CreateInstance(concrete);
            else
            {
                var ctor = concrete.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor == null) return null;
                o = (Object)ctor.Invoke(null);
            }
            o.name = name;
            World.RegisterAsset(o);
            return o;
        }
    }

    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (Object.IsNull(parent)) parent = null;
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return CloneAsset(original);

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            World.BeginDefer();
            GameObject clone;
            try
            {
                var scene = parent != null ? parent.root.gameObject.m_Scene : World.CurrentTargetScene();
                clone = CloneObject(srcGo, scene, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (var kv in map.ToArray())
                    if (kv.Key is Component sc && !(sc is Transform)) CopyAllFields(sc, kv.Value, map, false);
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays && position == null);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { World.EndDefer(); }
            if (original is Component oc) return (Object)map[oc];
            return clone;
        }

        static GameObject CloneObject(GameObject src, SceneManagement.SceneData scene, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, scene, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag; go.layer = src.layer;
            go.m_IsPlaceholder = src.m_IsPlaceholder;
            go.m_ScriptsComplete = src.m_ScriptsComplete;
            map[src] = go;
            var st = src.transform; var dt = go.transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && dt is RectTransform dr) { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
            foreach (var c in src.m_Components.ToArray())
            {
                if (c is Transform || Object.IsNull(c)) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                var cc = CloneObject(child.gameObject, scene, map);
                cc.transform.m_Parent = dt;
                dt.m_Children.Add(cc.transform);
            }
            foreach (var c in src.m_Components)
                if (map.TryGetValue(c, out var nc) && !(c is Transform)) World.OnComponentAdded((Component)nc);
            return go;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            CopyAllFields(original, copy, map, true);
            copy.name = original.name + "(Clone)";
            World.RegisterAsset(copy);
            return copy;
        }


        /// <summary>Copies what the engine copies: the serialized fields of game types, every field of the stand-in's own types (which stand for engine state), all of an asset's.</summary>
        static void CopyAllFields(object src, object dst, Dictionary<object, object> map, bool everything)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
            {
                // A behaviour's life in the world (enabled, awoken, coroutines) is the clone's own.
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                bool all = everything || Placeholders.IsStandIn(t);
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!all && !(Placeholders.IsSerialized(f) && Serializable(f.FieldType))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        /// <summary>A type the engine serializes (and so copies on Instantiate); a field of another type, such as a Dictionary, keeps the value the new instance was constructed with.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Placeholders.IsStandIn(t)) return true;
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Delegate _: return v;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || type.IsValueType && Placeholders.IsStandIn(type)) return v;
            if (depth > 6) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) nl.Add(CopyValue(x, map, depth + 1));
                return nl;
            }
            if (!type.IsValueType && (type.IsDefined(typeof(SerializableAttribute), false) || Placeholders.IsStandIn(type)) && !(v is IEnumerable) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                if (map.TryGetValue(v, out var done)) return done;
                var copy = Activator.CreateInstance(type, true);
                map[v] = copy;
                CopyAllFields(v, copy, map, Placeholders.IsStandIn(type));
                return copy;
            }
            return v;
        }
    }
}
