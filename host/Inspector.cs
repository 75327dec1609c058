// The part of Unity's scene loading that the start does for the objects its builders make: a
// serialized field the scene leaves unset gets the value Unity gives it (an empty array or list,
// "" for a string, a new instance of a [Serializable] class), and art that is not on this machine
// (textures, sounds, materials, shaders) gets a blank placeholder named after its field. Prefabs
// live under an inactive holder, so they are neither woken nor found, as assets are not.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class Inspector
{
    /// <summary>A blank texture named after its field (w x h pixels).</summary>
    public static Texture2D Texture(string name, int w = 1, int h = 1)
    {
        Texture2D t = new Texture2D(w, h, TextureFormat.ARGB32, false);
        t.name = name;
        return t;
    }

    /// <summary>n blank textures named field[0] .. field[n-1].</summary>
    public static Texture2D[] Textures(string name, int n)
    {
        Texture2D[] a = new Texture2D[n];
        for (int i = 0; i < n; i++) a[i] = Texture(name + "[" + i + "]");
        return a;
    }

    // The components added to the scene being built.
    static List<Component> added = new List<Component>();

    /// <summary>AddComponent, noting the component for FillScene.</summary>
    public static T Add<T>(GameObject go) where T : Component
    {
        T c = go.AddComponent<T>();
        added.Add(c);
        return c;
    }

    /// <summary>A new GameObject named `name` under `parent` (or at the root), placed as a scene
    /// holds it: at its parent's origin, turned with it (setting transform.parent keeps the world
    /// pose, so the local one is set after).</summary>
    public static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.rotation = parent.rotation;
        }
        return go;
    }

    /// <summary>A GameObject with a MeshRenderer (HUD meshes, effects the code finds a material on).</summary>
    public static GameObject Mesh(string name, Transform parent = null)
    {
        GameObject go = Make(name, parent);
        Add<MeshFilter>(go);
        Add<MeshRenderer>(go);
        return go;
    }

    // ---------------- prefabs ----------------
    static GameObject holder;

    /// <summary>A prefab: a GameObject kept under an inactive holder of the scene being built, so
    /// it never wakes and FindObjectOfType / GameObject.Find do not see it; Instantiate makes
    /// active copies of it.</summary>
    public static GameObject Prefab(string name)
    {
        if (holder == null)
        {
            holder = Make("(prefabs)");
            holder.SetActive(false);
        }
        return Make(name, holder.transform);
    }

    /// <summary>Fills every component of the scene's objects (prefabs included) as Unity's
    /// serialization would: call at the end of a builder.</summary>
    public static void FillScene()
    {
        foreach (Component c in added)
            if (c.GetType().Assembly != typeof(GameObject).Assembly) Fill(c, "");
        added.Clear();
        holder = null;
    }

    // ---------------- Unity's serialization defaults ----------------
    /// <summary>Sets the unset serialized fields of `target` (a component or an asset).</summary>
    public static void Fill(object target, string path)
    {
        Walk(target, path, new List<Type>());
    }

    static void Walk(object target, string path, List<Type> onPath)
    {
        Type type = target.GetType();
        onPath.Add(type);
        foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
            if (f.DeclaringType.Assembly == typeof(GameObject).Assembly) continue;
            string name = path.Length == 0 ? f.Name : path + "." + f.Name;
            object v = f.GetValue(target);
            object nv = Value(v, f.FieldType, name, onPath);
            if (!ReferenceEquals(nv, v) || f.FieldType.IsValueType) f.SetValue(target, nv);
        }
        onPath.RemoveAt(onPath.Count - 1);
    }

    // The value Unity would hold in a serialized field of `type` that holds `v`.
    static object Value(object v, Type type, string name, List<Type> onPath)
    {
        if (type == typeof(string)) return v ?? "";
        if (typeof(Texture).IsAssignableFrom(type)) return IsNull(v) && type.IsAssignableFrom(typeof(Texture2D)) ? Texture(name) : v;
        if (type == typeof(AudioClip)) return IsNull(v) ? Named(new AudioClip(), name) : v;
        if (type == typeof(Material)) return IsNull(v) ? Named(new Material(), name) : v;
        if (type == typeof(Shader)) return IsNull(v) ? Named(new Shader(), name) : v;
        if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return v;
        if (type.IsArray)
        {
            Type et = type.GetElementType();
            if (type.GetArrayRank() != 1 || !Serializable(et)) return v;
            Array a = (Array)v ?? Array.CreateInstance(et, 0);
            for (int i = 0; i < a.Length; i++)
                a.SetValue(Value(a.GetValue(i), et, name + "[" + i + "]", onPath), i);
            return a;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type et = type.GetGenericArguments()[0];
            if (!Serializable(et)) return v;
            IList l = (IList)v ?? (IList)Activator.CreateInstance(type);
            for (int i = 0; i < l.Count; i++)
                l[i] = Value(l[i], et, name + "[" + i + "]", onPath);
            return l;
        }
        if (!Custom(type)) return v;
        if (v == null)
        {
            if (type.IsValueType) v = Activator.CreateInstance(type);
            else if (onPath.Contains(type)) return null;   // a class that holds itself: Unity stops there too
            else v = Activator.CreateInstance(type, true);
        }
        Walk(v, name, onPath);
        return v;
    }

    // A [Serializable] class or struct of the game (not abstract, not generic).
    static bool Custom(Type t)
    {
        return t.Assembly == typeof(Game_Control).Assembly && !t.IsEnum && !t.IsAbstract && !t.IsGenericType
            && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(t)
            && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
    }

    // What Unity can keep in an array or a list: no arrays or lists of arrays or lists.
    static bool Serializable(Type t)
    {
        if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
        return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)
            || (t.IsValueType && t.Assembly == typeof(GameObject).Assembly) || Custom(t);
    }

    static bool IsNull(object v)
    {
        return v == null || (v is UnityEngine.Object && (UnityEngine.Object)v == null);
    }

    static UnityEngine.Object Named(UnityEngine.Object o, string name)
    {
        o.name = name;
        return o;
    }
}
