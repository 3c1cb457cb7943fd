// Stand-in for the game's own types, which can't be had here (namespace RoR2, and the game's
// DynamicBone and DynamicBoneCollider): only the members that the plug-in and the example call.
// DynamicBone's simulation runs in the engine's frame loop, which the stand-in engine has not, so
// here the two only hold their settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

namespace RoR2
{
	public class SkinDef : ScriptableObject
	{
		public Sprite icon;
		public string nameToken;
		public GameObject rootObject;
		public SkinDef[] baseSkins;
		public UnlockableDef unlockableDef;
		public GameObjectActivation[] gameObjectActivations = Array.Empty<GameObjectActivation>();
		public CharacterModel.RendererInfo[] rendererInfos = Array.Empty<CharacterModel.RendererInfo>();
		public MeshReplacement[] meshReplacements = Array.Empty<MeshReplacement>();
		public MinionSkinReplacement[] minionSkinReplacements;
		public ProjectileGhostReplacement[] projectileGhostReplacements;

		public struct GameObjectActivation
		{
			public GameObject gameObject;
			public bool shouldActivate;
		}

		public struct MeshReplacement
		{
			public Renderer renderer;
			public Mesh mesh;
		}

		public struct MinionSkinReplacement
		{
		}

		public struct ProjectileGhostReplacement
		{
		}

		// The game prepares the skin's runtime data here; the stand-in has none to prepare.
		// Not inlined, so that a detour on it is always taken.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Apply(GameObject modelObject)
		{
			foreach (var activation in gameObjectActivations) activation.gameObject.SetActive(activation.shouldActivate);
			foreach (var replacement in meshReplacements) ((SkinnedMeshRenderer)replacement.renderer).sharedMesh = replacement.mesh;
			foreach (var info in rendererInfos) info.renderer.sharedMaterial = info.defaultMaterial;
			modelObject.GetComponent<CharacterModel>().baseRendererInfos = rendererInfos.ToArray();
		}
	}

	public class UnlockableDef : ScriptableObject
	{
	}

	public class CharacterModel : MonoBehaviour
	{
		public RendererInfo[] baseRendererInfos = Array.Empty<RendererInfo>();

		public struct RendererInfo
		{
			public Renderer renderer;
			public Material defaultMaterial;
			public ShadowCastingMode defaultShadowCastingMode;
			public bool ignoreOverlays;
		}
	}

	public class ModelLocator : MonoBehaviour
	{
		public Transform modelTransform;
	}

	public class ModelSkinController : MonoBehaviour
	{
		public SkinDef[] skins = Array.Empty<SkinDef>();

		public void ApplySkin(int skinIndex)
		{
			skins[skinIndex].Apply(gameObject);
		}
	}

	/// <summary>
	/// Runs the callbacks once the resource is available, or at once when it already is.
	/// </summary>
	public class ResourceAvailability
	{
		private bool available;
		private Action onAvailable;

		public void CallWhenAvailable(Action callback)
		{
			if (available) callback();
			else onAvailable += callback;
		}

		public void MakeAvailable()
		{
			available = true;
			var callbacks = onAvailable;
			onAvailable = null;
			callbacks?.Invoke();
		}
	}

	public static class BodyCatalog
	{
		private static GameObject[] bodyPrefabs = Array.Empty<GameObject>();

		public static SkinDef[][] skins = Array.Empty<SkinDef[]>();
		public static readonly ResourceAvailability availability = new ResourceAvailability();

		// The game fills the catalog from its content; each body's skins are its model's.
		public static void SetBodyPrefabs(GameObject[] prefabs)
		{
			bodyPrefabs = prefabs;
			skins = prefabs.Select(body => body.GetComponent<ModelLocator>()?.modelTransform.gameObject.GetComponent<ModelSkinController>()?.skins ?? Array.Empty<SkinDef>()).ToArray();
		}

		public static GameObject FindBodyPrefab(string bodyName)
		{
			return bodyPrefabs.FirstOrDefault(body => body.name == bodyName);
		}

		public static int FindBodyIndex(GameObject bodyPrefab)
		{
			return Array.IndexOf(bodyPrefabs, bodyPrefab);
		}
	}

	public class Language
	{
		private readonly Dictionary<string, string> strings = new Dictionary<string, string>();

		// Not inlined, so that a detour on it is always taken.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadStrings()
		{
			foreach (var pair in GameContent.strings) strings[pair.Key] = pair.Value;
		}

		public void SetStringByToken(string token, string value)
		{
			strings[token] = value;
		}

		public string GetString(string token)
		{
			return strings.TryGetValue(token, out var value) ? value : token;
		}
	}
}

public class DynamicBone : MonoBehaviour
{
	public Transform m_Root;
	public float m_Damping;
	public AnimationCurve m_DampingDistrib;
	public float m_Elasticity;
	public AnimationCurve m_ElasticityDistrib;
	public float m_Stiffness;
	public AnimationCurve m_StiffnessDistrib;
	public float m_Inert;
	public AnimationCurve m_InertDistrib;
	public float m_Radius;
	public AnimationCurve m_RadiusDistrib;
	public float m_EndLength;
	public Vector3 m_EndOffset;
	public Vector3 m_Gravity;
	public Vector3 m_Force;
	public List<DynamicBoneCollider> m_Colliders;
	public List<Transform> m_Exclusions;
	public FreezeAxis m_FreezeAxis;

	public enum FreezeAxis
	{
		None
	}
}

public class DynamicBoneCollider : MonoBehaviour
{
	public Direction m_Direction;
	public Vector3 m_Center;
	public Bound m_Bound;
	public float m_Radius;
	public float m_Height;

	public enum Direction
	{
		Y
	}

	public enum Bound
	{
		Outside
	}
}
