/*
 * The tests start the game content, the plug-in and the body catalog once, in a shared World, and
 * route the console into a buffer so that each test can read what the plug-in logged. Every test
 * gets that World through its constructor. The tests check the two added skins, their materials'
 * shader, their language strings, how pieces are attached and removed when skins are applied, and
 * how failures are logged. A test that applies a custom skin puts skin 0 back in a finally block,
 * so the next test starts from the default state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

namespace HoloHuntressClothed.Tests
{
	/// <summary>
	/// The plug-in keeps static state and installs hooks, so every test shares one world, started
	/// as the host starts it. Each test leaves the Huntress model in its default skin.
	/// </summary>
	public class World
	{
		/// <summary>
		/// Every console line written after construction piles up here; Logged reads its own share
		/// by offset.
		/// </summary>
		private readonly StringWriter console = new StringWriter();
		public readonly string startLog;
		public readonly GameObject model;
		public readonly Renderer[] renderers;

		public World()
		{
			Console.SetOut(console);
			// Register comes first so the shader and HuntressBody exist when the plug-in starts.
			// MakeAvailable comes last, as in the host, so any callback queued with
			// CallWhenAvailable during that start runs here and its output lands in startLog.
			startLog = Logged(() =>
			{
				GameContent.Register();
				new GameObject("Manager").AddComponent<HoloHuntressClothedPlugin>();
				BodyCatalog.availability.MakeAvailable();
			});
			model = GameContent.huntressBody.GetComponent<ModelLocator>().modelTransform.gameObject;
			// These are fetched in the default skin and with inactive objects included, so index i
			// is always HuntressMesh i, even while renderer 11 is switched off.
			renderers = model.GetComponentsInChildren<Renderer>(true);
		}

		public ModelSkinController skinController => model.GetComponent<ModelSkinController>();

		// What was written to the console while the action ran.
		public string Logged(Action action)
		{
			// The buffer only grows, so if 120 characters came before, Substring(120) returns just
			// what the action wrote.
			int start = console.GetStringBuilder().Length;
			action();
			return console.ToString().Substring(start);
		}

		public Transform[] Bones(int renderer)
		{
			// The bones getter hands out a copy, so a snapshot taken now can be compared with one
			// taken later.
			return ((SkinnedMeshRenderer)renderers[renderer]).bones;
		}
	}

	/// <summary>
	/// xUnit builds a single World for every class in the "World" collection and runs those classes
	/// one at a time, which the shared static state needs.
	/// </summary>
	[CollectionDefinition("World")]
	public class WorldCollection : ICollectionFixture<World>
	{
	}

	[Collection("World")]
	public class PluginTests
	{
		private const string ClothedToken = "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME";
		private const string EarsToken = "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME";

		// Each piece, its parent bone, and the body bone and radius of its collider, if any.
		private static readonly (string piece, string parent, string colliderBone, float radius)[] Pieces =
		{
			("haircontrol", "head", "chest", 0.24f), ("hairsideL", "head", "upper_arm.l", 0.09f), ("hairsideR", "head", "upper_arm.r", 0.09f),
			("tailBased", "pelvis", null, 0f), ("skirtL", "pelvis", "thigh.l", 0.14f), ("skirtR", "pelvis", "thigh.r", 0.14f),
		};

		private readonly World world;

		public PluginTests(World world)
		{
			this.world = world;
		}

		/// <summary>
		/// Root first, then its descendants depth-first: the same order BoneArrayBuilder produces,
		/// so a piece's expected bones can be predicted.
		/// </summary>
		private static IEnumerable<Transform> Tree(Transform root)
		{
			return Enumerable.Range(0, root.childCount).SelectMany(i => Tree(root.GetChild(i))).Prepend(root);
		}

		[Fact]
		public void LoadGivesTheBundleMaterialsTheGameShader()
		{
			var shader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
			var materials = HoloHuntressClothedPlugin.SkinDefs.Values.SelectMany(skin => skin.rendererInfos).Select(info => info.defaultMaterial).Distinct().ToList();

			// Both skins use the same body and bow materials, so only two distinct materials
			// remain.
			Assert.Equal(2, materials.Count);
			Assert.All(materials, material => Assert.Same(shader, material.shader));
			Assert.DoesNotContain("was not loaded", world.startLog);
		}

		[Fact]
		public void CatalogReadyAddsBothSkins()
		{
			var skins = world.skinController.skins;

			Assert.Equal(new[] { "HuntressDefaultSkin", "HoloHuntressClothedSkin", "HoloHuntressClothed_earsSkin" }, skins.Select(skin => skin.name));
			// The catalog's row must be the very array on the controller, or the catalog would
			// list stale skins.
			Assert.Same(skins, BodyCatalog.skins[BodyCatalog.FindBodyIndex(GameContent.huntressBody)]);
			foreach (var (skin, token, bodyMesh) in new[] { (skins[1], ClothedToken, "HOLO"), (skins[2], EarsToken, "HOLO-ears") })
			{
				Assert.Same(skin, HoloHuntressClothedPlugin.SkinDefs[token]);
				Assert.Equal(token, skin.nameToken);
				Assert.Equal(skin.name + "Icon", skin.icon.name);
				Assert.Equal(new[] { (world.renderers[10], bodyMesh), (world.renderers[1], "BowMesh") }, skin.meshReplacements.Select(m => (m.renderer, m.mesh.name)));
				Assert.Equal(new[] { (world.renderers[10], "HoloHuntress 1"), (world.renderers[1], "bow") }, skin.rendererInfos.Select(i => (i.renderer, i.defaultMaterial.name)));
				var activation = Assert.Single(skin.gameObjectActivations);
				Assert.Same(world.renderers[11].gameObject, activation.gameObject);
				// The custom skins hide renderer 11; the default skin turns it back on.
				Assert.False(activation.shouldActivate);
			}
		}

		[Fact]
		public void LoadedLanguageNamesBothSkins()
		{
			var language = new Language();
			language.LoadStrings();

			Assert.Equal("HoloHuntressClothed", language.GetString(ClothedToken));
			Assert.Equal("HoloHuntressClothed_ears", language.GetString(EarsToken));
			Assert.Equal("Default", language.GetString(GameContent.DefaultSkinToken));
		}

		[Fact]
		public void ApplyingACustomSkinAttachesItsPiecesOnce()
		{
			var expected = world.Bones(0).ToList();
			world.skinController.ApplySkin(1);
			try
			{
				var dynamicBones = world.model.GetComponentsInChildren<DynamicBone>(true);
				Assert.Equal(Pieces.Select(p => p.piece), dynamicBones.Select(d => d.name));
				// New pieces are added as the last children of their bone. The hair under head
				// sits inside stomach's subtree, so it comes before the pieces parented directly
				// to pelvis, which matches the order in Pieces.
				foreach (var (dynamicBone, (_, parent, colliderBone, radius)) in dynamicBones.Zip(Pieces))
				{
					Assert.Equal(parent, dynamicBone.transform.parent.name);
					Assert.Same(dynamicBone.transform, dynamicBone.m_Root);
					Assert.Equal(colliderBone == null ? 0 : 1, dynamicBone.m_Colliders.Count);
					Assert.All(dynamicBone.m_Colliders, c => Assert.Equal((colliderBone, radius), (c.transform.name, c.m_Radius)));
					// Each piece's tree goes in at its parent bone's index, which pushes the
					// parent back. If head was at 9, haircontrol's bones take 9 onward and head
					// moves past them.
					expected.InsertRange(expected.IndexOf(dynamicBone.transform.parent), Tree(dynamicBone.transform));
				}
				// All twelve renderers must receive the same bone array.
				Assert.All(Enumerable.Range(0, 12), r => Assert.Equal(expected, world.Bones(r)));

				// Applying the same skin again must not attach the pieces a second time.
				world.skinController.ApplySkin(1);
				Assert.Equal(expected, world.Bones(0));
				Assert.Equal(6, world.model.GetComponentsInChildren<DynamicBone>(true).Length);
			}
			finally
			{
				world.skinController.ApplySkin(0);
			}
		}

		[Fact]
		public void ApplyingAnotherSkinTakesThePiecesOff()
		{
			var original = world.Bones(0);
			world.skinController.ApplySkin(2);
			world.skinController.ApplySkin(0);

			Assert.All(Enumerable.Range(0, 12), r => Assert.Equal(original, world.Bones(r)));
			Assert.Empty(world.model.GetComponentsInChildren<DynamicBone>(true));
			Assert.Empty(world.model.GetComponentsInChildren<DynamicBoneCollider>(true));
			Assert.Empty(world.model.GetComponentsInChildren<Transform>(true).Select(t => t.name).Intersect(Pieces.Select(p => p.piece)));
			Assert.True(world.renderers[11].gameObject.activeSelf);

			// The model left ModifiedObjects, so the next custom skin attaches its pieces again.
			world.skinController.ApplySkin(2);
			Assert.Equal(6, world.model.GetComponentsInChildren<DynamicBone>(true).Length);
			world.skinController.ApplySkin(0);

			// With a second Huntress model in the custom skin, switching the first one back takes
			// off the first one's pieces alone.
			var shader = Addressables.LoadAssetAsync<Shader>("RoR2/Base/Shaders/HGStandard.shader").WaitForCompletion();
			// This second model is not in the catalog, so skin 1 is applied to it directly.
			var other = GameContent.CreateHuntressBody(shader).GetComponent<ModelLocator>().modelTransform.gameObject;
			var otherRenderer = (SkinnedMeshRenderer)other.GetComponentsInChildren<Renderer>(true)[0];
			try
			{
				world.skinController.ApplySkin(1);
				world.skinController.skins[1].Apply(other);
				var otherBones = otherRenderer.bones;
				world.skinController.ApplySkin(0);

				Assert.Equal(original, world.Bones(0));
				Assert.Empty(world.model.GetComponentsInChildren<DynamicBone>(true));
				Assert.Empty(world.model.GetComponentsInChildren<DynamicBoneCollider>(true));
				// Resetting the first model must leave the other model's bones as they were.
				Assert.Equal(otherBones, otherRenderer.bones);
				Assert.Equal(6, other.GetComponentsInChildren<DynamicBone>(true).Length);
				// Only five colliders, because tailBased has none.
				Assert.Equal(5, other.GetComponentsInChildren<DynamicBoneCollider>(true).Length);

				other.GetComponent<ModelSkinController>().ApplySkin(0);
				Assert.Empty(other.GetComponentsInChildren<DynamicBone>(true));
				Assert.Empty(other.GetComponentsInChildren<DynamicBoneCollider>(true));
			}
			finally
			{
				world.skinController.ApplySkin(0);
			}
		}

		[Fact]
		public void SkinCreationFailuresAreWarnedAndAddNoSkin()
		{
			// A HuntressBody whose model has no renderers makes the activation field throw.
			var body = new GameObject("HuntressBody");
			var model = new GameObject("mdlBare");
			body.AddComponent<ModelLocator>().modelTransform = model.transform;
			var skinController = model.AddComponent<ModelSkinController>();
			// Reflection reaches the private initializer, so skin creation can run again under
			// controlled catalogs.
			var createSkins = typeof(HoloHuntressClothedPlugin).GetMethod("BodyCatalogInit", BindingFlags.NonPublic | BindingFlags.Static);
			try
			{
				// With an empty catalog there is no HuntressBody, so both skins log that it
				// doesn't exist.
				BodyCatalog.SetBodyPrefabs(Array.Empty<GameObject>());
				var missing = world.Logged(() => createSkins.Invoke(null, null));
				BodyCatalog.SetBodyPrefabs(new[] { body });
				var throwing = world.Logged(() => createSkins.Invoke(null, null));

				Assert.Contains("Failed to add \"HoloHuntressClothedSkin\" skin because \"HuntressBody\" doesn't exist", missing);
				Assert.Contains("Failed to add \"HoloHuntressClothed_earsSkin\" skin because \"HuntressBody\" doesn't exist", missing);
				Assert.Contains("Field causing issue: Game Object Activations", throwing);
				// The failed attempt must leave the bare model with no skins at all.
				Assert.Empty(skinController.skins);
			}
			finally
			{
				// Puts the real body back for the tests that follow.
				BodyCatalog.SetBodyPrefabs(new[] { GameContent.huntressBody });
			}
		}

		[Fact]
		public void AnErrorWhileAttachingIsLoggedAndTheSkinStaysApplied()
		{
			var headless = new GameObject("mdlHeadless");
			// SkinDef.Apply writes baseRendererInfos to a CharacterModel, so the model needs one
			// even with no bones.
			var characterModel = headless.AddComponent<CharacterModel>();
			try
			{
				var logged = world.Logged(() => HoloHuntressClothedPlugin.SkinDefs[ClothedToken].Apply(headless));

				Assert.Contains("An error occured while adding accessories to a skin", logged);
				// The skin's own material assignments still took effect, despite the error.
				Assert.Equal(new[] { "HoloHuntress 1", "bow" }, characterModel.baseRendererInfos.Select(i => i.defaultMaterial.name));
			}
			finally
			{
				// Applies the default skin to headless as well, the step the other tests use to
				// leave the custom skin.
				world.skinController.skins[0].Apply(headless);
			}
		}
	}
}
