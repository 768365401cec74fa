// Stand-in for UnityEngine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name => gameObject.name;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Unlike Unity, this only adds to the new parent's child list: it never removes the child
        /// from an old parent and throws on a null parent.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component { }

    public class SkinnedMeshRenderer : Component
    {
        public Material material;
    }

    public class Material
    {
        private readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        public int[] GetTexturePropertyNameIDs() => textures.Keys.ToArray();

        /// <summary>
        /// An ID never set throws KeyNotFoundException here, whereas Unity returns null.
        /// </summary>
        public Texture GetTexture(int nameID) => textures[nameID];

        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { ARGB32 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            var image = ImageResult.FromMemory(data);
            width = image.Width;
            height = image.Height;
            return true;
        }
    }
}
