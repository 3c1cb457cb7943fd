// Stand-in for the game's content that the plug-in relies on: the HuntressBody prefab (its model
// with a CharacterModel, a ModelSkinController with a default skin, an armature and twelve
// skinned renderers on that armature), the HGStandard shader served by Addressables, and the
// game's own strings. Its art is blank: meshes and materials are named objects only.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;

namespace RoR2
{
	public static class GameContent
	{
		public const string DefaultSkinToken = "HUNTRESS_SKIN_DEFAULT_NAME";

		public static readonly Dictionary<string, string> strings = new Dictionary<string, string> { { DefaultSkinToken, "Default" } };

		public static GameObject huntressBody;

		public static void Register()
		{
			var shader = new Shader { name = "HGStandard" };
			Addressables.Register("RoR2/Base/Shaders/HGStandard.shader", shader);
			huntressBody = CreateHuntressBody(shader);
			BodyCatalog.SetBodyPrefabs(new[] { huntressBody });
		}

		public static GameObject CreateHuntressBody(Shader shader)
		{
			var body = new GameObject("HuntressBody");
			var model = new GameObject("mdlHuntress");
			model.transform.SetParent(body.transform, false);
			body.AddComponent<ModelLocator>().modelTransform = model.transform;

			// Each bone after its parent.
			var bones = new List<Transform> { model.transform };
			foreach (var (boneName, parentName) in new[] { ("ROOT", "mdlHuntress"), ("pelvis", "ROOT"), ("thigh.l", "pelvis"), ("thigh.r", "pelvis"), ("stomach", "pelvis"), ("chest", "stomach"), ("upper_arm.l", "chest"), ("upper_arm.r", "chest"), ("neck", "chest"), ("head", "neck") })
			{
				var bone = new GameObject(boneName).transform;
				bone.SetParent(bones.First(b => b.name == parentName), false);
				bones.Add(bone);
			}
			bones.RemoveAt(0);

			var renderers = new List<SkinnedMeshRenderer>();
			for (int i = 0; i < 12; i++)
			{
				var part = new GameObject("HuntressMesh" + i);
				part.transform.SetParent(model.transform, false);
				var renderer = part.AddComponent<SkinnedMeshRenderer>();
				renderer.bones = bones.ToArray();
				renderer.sharedMesh = new Mesh { name = "HuntressMesh" + i };
				renderer.sharedMaterial = new Material { name = "matHuntress" + i, shader = shader };
				renderers.Add(renderer);
			}

			var skin = ScriptableObject.CreateInstance<SkinDef>();
			skin.name = "HuntressDefaultSkin";
			skin.nameToken = DefaultSkinToken;
			skin.rootObject = model;
			skin.rendererInfos = renderers.Select(r => new CharacterModel.RendererInfo { renderer = r, defaultMaterial = r.sharedMaterial, defaultShadowCastingMode = ShadowCastingMode.On }).ToArray();
			skin.meshReplacements = renderers.Select(r => new SkinDef.MeshReplacement { renderer = r, mesh = r.sharedMesh }).ToArray();
			skin.gameObjectActivations = new[] { new SkinDef.GameObjectActivation { gameObject = renderers[11].gameObject, shouldActivate = true } };

			model.AddComponent<CharacterModel>().baseRendererInfos = skin.rendererInfos.ToArray();
			model.AddComponent<ModelSkinController>().skins = new[] { skin };
			return body;
		}
	}
}
