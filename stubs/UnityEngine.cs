// Plain stand-in for the Unity engine: just the objects, components and asset bundle that the mod,
// the example and the tests call. An asset bundle here is plain text, one asset a line:
// "Type name [word ...]", where "+TypeName" adds a component and any other word a child object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            T copy = (T)original.Copy();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        internal virtual Object Copy() => (Object)MemberwiseClone();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        /// <summary>Creates the component, then runs its Awake (of any access), as Unity does.</summary>
        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            componentType.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(component, null);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found) return found;
            return default(T);
        }

        /// <summary>
        /// Unlike Unity, whose Instantiate copies every component with its field values, this copy
        /// keeps only the name, local position and scale, and the child objects; any other
        /// component is dropped.
        /// </summary>
        internal override Object Copy()
        {
            GameObject copy = new GameObject(name);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            for (int i = 0; i < transform.childCount; i++)
                ((GameObject)transform.GetChild(i).gameObject.Copy()).transform.parent = copy.transform;
            return copy;
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            // Setting the parent here only moves the transform between child lists and leaves
            // localPosition and localScale as they were, whereas Unity by default keeps the world
            // position and changes the local values.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture;
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> assets = new Dictionary<string, string[]>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length >= 2) bundle.assets[words[0] + " " + words[1]] = words.Skip(2).ToArray();
                }
            }
            return bundle;
        }

        /// <summary>A new blank asset for a listed name and type; null for an unlisted one.</summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            string[] words;
            if (!assets.TryGetValue(typeof(T).Name + " " + name, out words)) return null;
            if (typeof(T) == typeof(Sprite)) return new Sprite { name = name, texture = new Texture2D() } as T;

            GameObject asset = new GameObject(name);
            foreach (string word in words)
            {
                if (word.StartsWith("+"))
                    asset.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(word.Substring(1))).First(t => t != null));
                else
                    new GameObject(word).transform.parent = asset.transform;
            }
            return asset as T;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 v, float d) => new Vector3(v.x * d, v.y * d, v.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }
}

namespace UnityEngine.Networking
{
    internal class Marker { }
}
