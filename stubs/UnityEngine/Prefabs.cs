// Stand-in for the game engine's (Unity's) scene and prefab files, which are not here, and for
// Resources.Load and Instantiate. A prefab or scene named N is a GameObject named N holding the
// game class named N or N+"Handler" (a name with no class gives a blank object). Serialized fields
// left null get blank placeholders: a child object named after the field holding the field's type,
// filled the same way. The Table below holds what the prefab files would add beyond that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() => loaded.Clear();

        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out var asset))
                loaded[path] = asset = typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T))
                    ? Prefabs.Build(path)
                    : (Object)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset is GameObject g && typeof(Component).IsAssignableFrom(typeof(T)) ? g.GetComponent<T>() : (T)asset;
        }
    }

    internal static class Prefabs
    {
        /// <summary>
        /// What the scene and prefab files add beyond the blank placeholders, one line each:
        /// "Class.field" gives an array's length or its elements' names (or a single object's name, as
        /// "parent/child/name+Type" for a placeholder under blank parents carrying an extra component);
        /// "Type+" gives an extra component that objects of that type carry; a prefab name gives the
        /// class it holds when that class has another name; a GameObject field naming a class points
        /// at that prefab; "Prefab/" names the children a prefab
        /// holds that no field names (its buttons).
        /// </summary>
        static readonly Dictionary<string, string> Table = new Dictionary<string, string>
        {
            ["Camera+"] = "tk2dCamera",
            ["Card.multiBarriers"] = "3",
            ["ScoreHandler.stars"] = "3",
            ["ResultPopupHandler.stars"] = "3",
            ["ReadyPopupHandler.stars"] = "3",
            ["ReadyPopupHandler.hightlightItem"] = "highlight",
            ["ReadyPopupHandler.bombItem"] = "bomb",
            ["LevelWidget.stars"] = "3",
            ["PlaySceneHandler.btnItems"] = "2",
            ["ComboHandler.combos"] = "5",
            ["SettingPopupHandler.settings"] = "2",
            ["SettingPopupHandler.sfx"] = "1",
            ["SettingPopupHandler.bgm"] = "1",
            ["StorePopupHandler.arrows"] = "2",
            ["StorePopupHandler.items"] = "beginnersluck,27500coins,5000coins,10000coins,60000coins,132000coins,340000coins,adsfree,video",
            ["StorePopupHandler.itemsCost"] = "8",
            ["WeekendSalePopup/"] = "weekendpack,captainspocket",
            ["HowToPlayPopupHandler.arrows"] = "2",
            ["tk2dUIScrollPage.pages"] = "2",
            ["DailyRewardPopupHandler.cards"] = "3",
            ["CustomStretcher.playTexture"] = "1",
            ["itemUsePopup"] = "ItemUseEffect",
            ["LevelClear"] = "LevelClearEffect",
            ["Quest"] = "QuestWidget",
            ["MainSceneHandler.questBadge"] = "questBadge+tk2dSprite",
            ["PackageSceneHandler.questBadge"] = "questBadge+tk2dSprite",
            ["PlaySceneHandler.questBadge"] = "questBadge+tk2dSprite",
            ["TutorialHandler.contents"] = "root/contents",
            ["TutorialHandler.desc"] = "root/contents/desc",
            ["TutorialHandler.btnOK"] = "root/contents/btnOK",
            ["TutorialHandler.btnSkip"] = "root/contents/btnSkip",
            ["TutorialHandler.undoText"] = "root/undoText",
            ["TutorialHandler.btnUndoOK"] = "root/btnUndoOK",
            ["TutorialHandler.bg"] = "root/bg+tk2dSprite",
            ["TutorialHandler.mask"] = "root/mask+tk2dSprite",
            ["TutorialHandler.deckMask"] = "root/deckMask+tk2dSprite",
            ["TutorialHandler.tapTextbox"] = "root/tapTextbox+tk2dSprite",
            ["ReadyPopupHandler.tutorial"] = "tutorial+tk2dSprite",
            ["EditorSceneHandler.prefabTile"] = "EPrefab.Tile",
            ["EditorSceneHandler.prefabCard"] = "EPrefab.Card",
            ["EditorScene/"] = "BASE,BARRIER,RANDOM,MOVE,LINK1,LINK2,MULTIBARRIER,CURTAIN",
        };

        static List<Type> componentTypes;
        static int assembliesSeen;

        static Type FindType(string name)
        {
            if (Table.TryGetValue(name, out var mapped)) name = mapped;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length != assembliesSeen) componentTypes = null;
            assembliesSeen = assemblies.Length;
            componentTypes ??= assemblies.SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }).Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition).ToList();
            return componentTypes.FirstOrDefault(t => t.FullName == name) ?? componentTypes.FirstOrDefault(t => t.FullName == name + "Handler");
        }

        /// <summary>Builds the prefab named <paramref name="name"/>, held by the resources (not in the scene).</summary>
        internal static GameObject Build(string name)
        {
            bool was = Engine.buildingAssets;
            Engine.buildingAssets = true;
            try
            {
                var root = new GameObject(name);
                var type = FindType(name);
                if (type != null) Fill(root.AddComponent(type), new List<Component>());
                if (Table.TryGetValue(name + "/", out var children))
                    foreach (var child in children.Split(',')) new GameObject(child).transform.SetParent(root.transform, false);
                return root;
            }
            finally
            {
                Engine.buildingAssets = was;
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>A field the engine saves: public or [SerializeField], not readonly, not [NonSerialized].</summary>
        static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute));

        static bool IsEngineObject(Type t) => typeof(Object).IsAssignableFrom(t);

        /// <summary>Gives every null engine-object field of the component (and its placeholders) a blank placeholder.</summary>
        static void Fill(Component c, List<Component> chain)
        {
            chain.Add(c);
            foreach (var other in c.gameObject.components.ToArray())
                if (other != c && !chain.Contains(other) && other.GetType().Assembly != typeof(Object).Assembly) Fill(other, chain);
            foreach (var f in SerializedFields(c.GetType()))
            {
                var t = f.FieldType;
                string key = c.GetType().Name + "." + f.Name;
                Table.TryGetValue(key, out var spec);
                if (t.IsArray && IsEngineObject(t.GetElementType()))
                {
                    var existing = f.GetValue(c) as Array;
                    if (existing != null && existing.Length > 0) continue;
                    var names = spec == null ? new string[0]
                        : int.TryParse(spec, out int n) ? Enumerable.Range(0, n).Select(i => f.Name + i).ToArray()
                        : spec.Split(',');
                    var array = Array.CreateInstance(t.GetElementType(), names.Length);
                    for (int i = 0; i < names.Length; i++) array.SetValue(Make(t.GetElementType(), names[i], c.gameObject, chain), i);
                    f.SetValue(c, array);
                }
                else if (t == typeof(GameObject) && spec != null && FindType(spec) != null && f.GetValue(c) == null)
                    f.SetValue(c, Resources.Load<GameObject>(spec));
                else if (IsEngineObject(t) && f.GetValue(c) == null)
                    f.SetValue(c, Make(t, spec ?? f.Name, c.gameObject, chain));
            }
            chain.Remove(c);
        }

        static Object Make(Type t, string name, GameObject parent, List<Component> chain)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                // A field whose type an owner up the chain already has points at that owner, as a
                // prefab's child would point back at its parent.
                var owner = chain.LastOrDefault(o => t.IsInstanceOfType(o));
                if (owner != null && t != typeof(Transform)) return owner;
                // "a/b/name+Type": the placeholder sits under the children a/b (blank, made once) and
                // carries an extra component Type, as the prefab's hierarchy would have it.
                var parts = name.Split('+');
                var path = parts[0].Split('/');
                GameObject Child(GameObject of, string n) => of.transform.Cast<Transform>().Select(c => c.gameObject).FirstOrDefault(c => c.name == n);
                for (int i = 0; i < path.Length - 1; i++)
                {
                    var child = Child(parent, path[i]);
                    if (child == null) (child = new GameObject(path[i])).transform.SetParent(parent.transform, false);
                    parent = child;
                }
                var made = path.Length > 1 && t == typeof(GameObject) ? Child(parent, path[^1]) : null;
                if (made != null) return made;
                var g = new GameObject(path[^1]);
                g.transform.SetParent(parent.transform, false);
                if (parts.Length > 1) g.AddComponent(FindType(parts[1]));
                if (t == typeof(GameObject)) return g;
                if (t == typeof(Transform)) return g.transform;
                var comp = t.IsAbstract ? null : g.AddComponent(t);
                if (Table.TryGetValue(t.Name + "+", out var extra)) g.AddComponent(FindType(extra));
                if (comp != null) Fill(comp, chain);
                return comp;
            }
            var asset = (Object)Activator.CreateInstance(t, true);
            asset.name = name;
            return asset;
        }

        /// <summary>Copies an object and its children, as Instantiate does: references inside the copied tree point into the copy.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            bool was = Engine.buildingAssets;
            Engine.buildingAssets = true;
            GameObject copy;
            try
            {
                copy = CopyTree(sourceRoot, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            finally
            {
                Engine.buildingAssets = was;
            }
            foreach (var g in map.Values.OfType<GameObject>()) g.isAsset = false;
            copy.tr.parentT = parent;
            if (parent != null) parent.children.Add(copy.tr);
            else Engine.roots.Add(copy);
            if (copy.activeInHierarchy) Engine.ChangeActive(copy, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { selfActive = source.selfActive, tag = source.tag, layer = source.layer };
            map[source] = g;
            map[source.tr] = g.tr;
            g.tr.localPosition = source.tr.localPosition;
            g.tr.localRotation = source.tr.localRotation;
            g.tr.localScale = source.tr.localScale;
            foreach (var c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in source.tr.children) CopyTree(child.gameObject, map).tr.SetParent(g.tr, false);
            return g;
        }

        /// <summary>
        /// The engine's own components keep all their state; the game's keep their serialized fields
        /// (public or [SerializeField]) and start the rest as their constructors leave it.
        /// </summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).isEnabled = b.isEnabled;
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engineType && (!IsSerialized(f) || f.FieldType.IsInterface
                        || (f.FieldType.IsAbstract && !IsEngineObject(f.FieldType)))) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a when IsEngineObject(a.GetType().GetElementType()):
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                default:
                    return value;
            }
        }
    }
}
