// Stand-in for the Unity engine, which can't be had here: only the members that the plug-in, its
// helpers and the example call. There is no frame loop, renderer or physics; objects live in
// memory, Destroy takes effect at once, and a component's Awake and Start run when it is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

#pragma warning disable CS0660, CS0661

namespace UnityEngine
{
	public class Object
	{
		private bool destroyed;

		public virtual string name { get; set; }

		// As in the engine, a destroyed object counts as null.
		public static implicit operator bool(Object obj)
		{
			return obj is not null && !obj.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aLive = a, bLive = b;
			return aLive && bLive ? ReferenceEquals(a, b) : aLive == bLive;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static void Destroy(Object obj)
		{
			if (obj) obj.OnDestroy();
		}

		internal virtual void OnDestroy()
		{
			destroyed = true;
		}

		// Copies the hierarchy with its components; the copy is named as the engine names it.
		public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
		{
			var clone = original.Clone();
			clone.name = original.name + "(Clone)";
			clone.transform.SetParent(parent, instantiateInWorldSpace);
			return clone;
		}
	}

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
		}

		public Transform transform { get; }
		public bool activeSelf { get; private set; } = true;

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		private void Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
		}

		public T AddComponent<T>() where T : Component
		{
			var component = (T)Activator.CreateInstance(typeof(T), true);
			Attach(component);
			if (component is MonoBehaviour)
			{
				foreach (var message in new[] { "Awake", "Start" })
					typeof(T).GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		// Own components first, then each child's, depth-first.
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			CollectComponents(found, includeInactive);
			return found.ToArray();
		}

		private void CollectComponents<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeSelf) return;
			found.AddRange(components.OfType<T>());
			foreach (var child in transform.children) child.gameObject.CollectComponents(found, includeInactive);
		}

		internal GameObject Clone()
		{
			var clone = new GameObject(name) { activeSelf = activeSelf };
			foreach (var component in components.Where(c => c is not Transform)) clone.Attach(component.Copy());
			foreach (var child in transform.children) child.gameObject.Clone().transform.SetParent(clone.transform, false);
			return clone;
		}

		internal override void OnDestroy()
		{
			transform.SetParent(null, false);
			foreach (var child in transform.children.ToList()) Destroy(child.gameObject);
			foreach (var component in components.ToList()) component.OnDestroy();
			base.OnDestroy();
		}

		internal void Detach(Component component)
		{
			components.Remove(component);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		internal Component Copy()
		{
			return (Component)MemberwiseClone();
		}

		internal override void OnDestroy()
		{
			gameObject.Detach(this);
			base.OnDestroy();
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			return children[index];
		}

		// There are no positions here, so worldPositionStays changes nothing.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			this.parent?.children.Remove(this);
			this.parent = parent;
			parent?.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class ScriptableObject : Object
	{
		// The engine runs Awake as soon as the instance exists.
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			var instance = (T)Activator.CreateInstance(typeof(T), true);
			typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(instance, null);
			return instance;
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Transform[] boneArray = Array.Empty<Transform>();

		public Mesh sharedMesh;

		// The engine hands out and takes copies, so editing a fetched array changes nothing.
		public Transform[] bones
		{
			get => (Transform[])boneArray.Clone();
			set => boneArray = (Transform[])value.Clone();
		}
	}

	public class Material : Object
	{
		public Shader shader;
	}

	public class Shader : Object
	{
	}

	public class Mesh : Object
	{
	}

	public class Sprite : Object
	{
	}

	public class AnimationCurve
	{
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
	}

	public static class Debug
	{
		public static void LogWarning(object message)
		{
			Console.WriteLine("[Warning: Unity Log] " + message);
		}
	}

	/// <summary>
	/// Reads a bundle written as plain text, one asset a line: its name, and for a prefab ": "
	/// and its bones as a chain, root first. The kind of asset follows from the name's extension.
	/// </summary>
	public class AssetBundle : Object
	{
		private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static AssetBundle LoadFromStream(Stream stream)
		{
			var bundle = new AssetBundle();
			using var reader = new StreamReader(stream);
			for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				var parts = line.Split(": ", 2);
				string assetName = parts[0];
				string shortName = Path.GetFileNameWithoutExtension(assetName.Replace('\\', '/'));
				bundle.assets[assetName] = Path.GetExtension(assetName) switch
				{
					".prefab" => Chain(parts[1].Split(' ')),
					".mat" => new Material { name = shortName },
					".mesh" => new Mesh { name = shortName },
					".png" => new Sprite { name = shortName },
					_ => throw new InvalidDataException("Unknown kind of asset: " + assetName)
				};
			}
			return bundle;
		}

		private static GameObject Chain(string[] boneNames)
		{
			var bones = boneNames.Select(boneName => new GameObject(boneName)).ToList();
			for (int i = 1; i < bones.Count; i++) bones[i].transform.SetParent(bones[i - 1].transform, false);
			return bones[0];
		}

		// The same object for the same name every time; null when absent or of another kind.
		public T LoadAsset<T>(string name) where T : Object
		{
			return assets.TryGetValue(name, out var asset) ? asset as T : null;
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		On
	}
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public struct AsyncOperationHandle<T>
	{
		private readonly T result;

		public AsyncOperationHandle(T result)
		{
			this.result = result;
		}

		// Assets are in memory here, so loading has always completed.
		public T WaitForCompletion()
		{
			return result;
		}
	}
}

namespace UnityEngine.AddressableAssets
{
	using UnityEngine.ResourceManagement.AsyncOperations;

	public static class Addressables
	{
		private static readonly Dictionary<object, Object> assets = new Dictionary<object, Object>();

		// The game's content registers its assets under their keys.
		public static void Register(object key, Object asset)
		{
			assets[key] = asset;
		}

		public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
		{
			return new AsyncOperationHandle<T>(assets.TryGetValue(key, out var asset) ? asset as T : null);
		}
	}
}
