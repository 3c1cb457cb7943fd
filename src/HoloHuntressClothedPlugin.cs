/*
 * Adds two extra skins to the Huntress body. When either skin is applied to a model, it grafts
 * prefab accessories driven by DynamicBone physics onto that model. Start loads an embedded asset
 * bundle, hooks SkinDef.Apply and Language.LoadStrings, moves two bundle materials onto the game's
 * HGStandard shader and builds the accessory templates; skin registration waits until the body
 * catalog is available. The Apply hook checks the applied skin's name token against SkinDefs, then
 * either grafts copies of the matching templates onto the model or tears down what it grafted
 * earlier. Per-model state lives in the static ModifiedObjects map, keyed by the model GameObject.
 */
using System;
using System.Linq;
using System.Collections;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using System.Collections.Generic;
using MonoMod.RuntimeDetour;
using UnityEngine;
using RoR2;
using BepInEx;
using RuneFoxMods;
using DynamicSkinBuilder;
using UnityEngine.AddressableAssets;

[module: UnverifiableCode]
#pragma warning disable CS0618

namespace HoloHuntressClothed
{
	/// <summary>
	/// BepInEx finds the plugin through this attribute and adds the class as a component, so Unity
	/// calls Start below once the plugin object is active.
	/// </summary>
	[BepInPlugin("com.Welrevan.HoloHuntressClothed", "HoloHuntressClothed", "1.0.0")]
	public class HoloHuntressClothedPlugin : BaseUnityPlugin
	{
		/// <summary>
		/// Describes one accessory: a prefab from the bundle, the bone it hangs from, the skin
		/// token that enables it and optional physics settings. ModificationList holds templates
		/// that are never attached themselves. The fields from boneIndex down are filled on the
		/// per-model copy made in ApplySkinModifications, and clearModification reads them back.
		/// </summary>
		private class Modification
		{

			public string prefabpath;
			public string bodyname;
			/// <summary>
			/// Bone name looked up with Utils.FindChildInTree under the model. The accessory, or
			/// its armature, is parented to that bone.
			/// </summary>
			public string parentname;
			public GameObject prefab;
			/// <summary>
			/// When true, the prefab's bones are spliced into the bone arrays of the body's base
			/// skinned renderers. The copy is also pushed onto BaseModelModifications so the splice
			/// can be undone in reverse order.
			/// </summary>
			public bool affectsbasemodel;
			public DynamicBoneData dynamicBoneData;
			/// <summary>
			/// Compared with SkinDef.nameToken in ApplySkinModifications to choose which templates
			/// a skin gets.
			/// </summary>
			public string parentSkinToken;
			/// <summary>
			/// Start of the slice inserted into the shared bone array. It stays correct only while
			/// every splice made after it has already been removed.
			/// </summary>
			public int boneIndex;
			/// <summary>
			/// Length of that slice; clearModification removes exactly this many bones starting at
			/// boneIndex.
			/// </summary>
			public int boneCount;
			/// <summary>
			/// The root object created by Instantiate; destroying it removes the whole accessory.
			/// </summary>
			public GameObject instance;
			/// <summary>
			/// The transform tree searched for the DynamicBone root. It is the instance itself for
			/// base-model accessories and the reparented armature otherwise.
			/// </summary>
			public GameObject inst_armature;
			public DynamicBone inst_dynamicBone;
			/// <summary>
			/// Starts empty here and is replaced with a fresh list on a copy when dynamicBoneData
			/// is present; clearModification destroys every collider in it.
			/// </summary>
			public List<DynamicBoneCollider> inst_DB_colliders = new List<DynamicBoneCollider>();
			public Modification(string PrefabPath, string ParentName, string BodyName, string ParentSkinToken, bool AffectsBaseModel, AssetBundle assetBundle)
            {
				bodyname = BodyName;
				prefabpath = PrefabPath;
				parentname = ParentName;
				parentSkinToken = ParentSkinToken;
				affectsbasemodel = AffectsBaseModel;
				// LoadAsset returns null for a path that isn't in the bundle. In that case only a
				// warning is logged, construction still completes and prefab stays null.
				prefab = assetBundle.LoadAsset<GameObject>(prefabpath);
				if (prefab == null) UnityEngine.Debug.LogWarning("Asset at " + PrefabPath + " was not loaded");
			}
			// Each model gets its own copy, so the instances and bone slice it records belong to
			// that model alone.
			public Modification Copy()
			{
				// MemberwiseClone is shallow. The copy shares prefab, dynamicBoneData and, until
				// it is reassigned, the inst_DB_colliders list with the template, while value
				// fields such as boneIndex are its own.
				return (Modification)MemberwiseClone();
			}
		}
		/// <summary>
		/// Record of what was grafted onto one model. BaseModelModifications is a stack so that
		/// bone splices come off last-in first-out. OtherModifications receives every applied copy,
		/// base-model ones included, and clearModification removes copies from it.
		/// </summary>
		private class AppliedModifications
		{
			public Stack<Modification> BaseModelModifications = new Stack<Modification>();
			public List<Modification> OtherModifications = new List<Modification>();
		}
		/// <summary>
		/// Plain settings that ApplyModification copies field by field onto a new DynamicBone; the
		/// names in it are resolved against the live model at that moment.
		/// </summary>
		private class DynamicBoneData
        {
			/// <summary>
			/// Name of the bone under the accessory's armature that becomes the DynamicBone root.
			/// </summary>
			public string m_Root;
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
			/// <summary>
			/// Collider descriptions, each attached to a model bone found by name.
			/// </summary>
			public List<DynamicBoneColliderData> m_Colliders;
			/// <summary>
			/// Bone names searched for below the root. Names that aren't found are logged and
			/// dropped.
			/// </summary>
			public List<string> m_Exclusions;
			public DynamicBone.FreezeAxis m_FreezeAxis;
			public DynamicBoneData(string root, float damping, AnimationCurve damping_dist, float elasticity, AnimationCurve elasticity_dist, float stiffness, AnimationCurve stiffness_dist, float inert, AnimationCurve inert_dist, float radius, AnimationCurve radius_dist, float end_length, Vector3 end_offset, Vector3 gravity, Vector3 force, List<DynamicBoneColliderData> colliders, List<string> exclusions, DynamicBone.FreezeAxis freeze_axis)
			{
				m_Root = root;
				m_Damping = damping;
				m_DampingDistrib = damping_dist;
				m_Elasticity = elasticity;
				m_ElasticityDistrib = elasticity_dist;
				m_Stiffness = stiffness;
				m_StiffnessDistrib = stiffness_dist;
				m_Inert = inert;
				m_InertDistrib = inert_dist;
				m_Radius = radius;
				m_RadiusDistrib = radius_dist;
				m_EndLength = end_length;
				m_EndOffset = end_offset;
				m_Gravity = gravity;
				m_Force = force;
				m_Colliders = colliders;
				m_Exclusions = exclusions;
				m_FreezeAxis = freeze_axis;
			}
		}

		/// <summary>
		/// Describes one DynamicBoneCollider. m_parent_name names the model bone that receives the
		/// component, so the collider sits on the body rather than on the accessory.
		/// </summary>
		private class DynamicBoneColliderData
		{
			public string m_parent_name;
			public DynamicBoneCollider.Direction m_Direction;
			public Vector3 m_Center;
			public DynamicBoneCollider.Bound m_Bound;
			public float m_Radius;
			public float m_Height;

			public DynamicBoneColliderData(string parent_name, DynamicBoneCollider.Direction direction, Vector3 Center, DynamicBoneCollider.Bound bound, float radius, float heaight)
			{
				m_parent_name = parent_name;
				m_Direction = direction;
				m_Center = Center;
				m_Bound = bound;
				m_Radius = radius;
				m_Height = heaight;
			}
		}

		/// <summary>
		/// Custom skins keyed by nameToken. SkinDefApply treats a skin as one of this plugin's only
		/// when its token is a key here. Dictionary.Add throws on a repeated token.
		/// </summary>
		public static Dictionary<string, SkinDef> SkinDefs = new Dictionary<string, SkinDef>();
		/// <summary>
		/// One template per accessory per skin. The two sets of six use the same prefabs, bones and
		/// physics values and differ only in the skin token they answer to.
		/// </summary>
		private Modification HoloHuntressClothedSkinhaircontrolModification;
		private Modification HoloHuntressClothedSkinhairsideLModification;
		private Modification HoloHuntressClothedSkinhairsideRModification;
		private Modification HoloHuntressClothedSkintailBasedModification;
		private Modification HoloHuntressClothedSkinskirtLModification;
		private Modification HoloHuntressClothedSkinskirtRModification;
		private Modification HoloHuntressClothed_earsSkinhaircontrolModification;
		private Modification HoloHuntressClothed_earsSkinhairsideLModification;
		private Modification HoloHuntressClothed_earsSkinhairsideRModification;
		private Modification HoloHuntressClothed_earsSkintailBasedModification;
		private Modification HoloHuntressClothed_earsSkinskirtLModification;
		private Modification HoloHuntressClothed_earsSkinskirtRModification;
		/// <summary>
		/// Every template, scanned on each custom-skin apply.
		/// </summary>
		private static List<Modification> ModificationList = new List<Modification>() {};
		/// <summary>
		/// Maps a model GameObject to its record. At the start of each apply call, entries whose
		/// model has been destroyed are dropped.
		/// </summary>
		private static Dictionary<GameObject, AppliedModifications> ModifiedObjects = new Dictionary<GameObject, AppliedModifications>();

		private static GameObject LastModelObject;
		/// <summary>
		/// Set once in Start. Modification constructors, ReplaceShaders and skin registration all
		/// read from it, so it must be loaded before any of them run.
		/// </summary>
		private static AssetBundle assetBundle;
		internal static HoloHuntressClothedPlugin Instance { get; private set; }
		/// <summary>
		/// The null-conditional yields null until Start sets Instance, so logging through this
		/// property is only usable after Start.
		/// </summary>
		internal static BepInEx.Logging.ManualLogSource InstanceLogger => Instance?.Logger;


		/// <summary>
		/// Hook body that wraps SkinDef.Apply. The original runs first so the game's own skin
		/// changes are in place before accessories are added or removed. Skins not found in
		/// SkinDefs clear any accessories recorded for the model. A custom skin on a model with no
		/// record gets a new record and its templates applied. A model that already has a record is
		/// left as it is. Exceptions are logged rather than passed back to the game.
		/// </summary>
		private static void SkinDefApply(Action<SkinDef, GameObject> orig, SkinDef self, GameObject modelObject)
		{
			orig.Invoke(self, modelObject);
			RemoveInvalidModelObjects();
			// modifications stays null when the model has no record.
			ModifiedObjects.TryGetValue(modelObject, out AppliedModifications modifications);
			try
			{
				bool has_skindef = SkinDefs.TryGetValue(self.nameToken, out SkinDef _);
				if (!has_skindef)
				{
					// Switching from a custom skin to any other skin lands here and removes
					// everything that was grafted.
					if (modifications != null) ClearSkinModifications(modelObject, modifications);
					return;
				}

				if (modifications == null)
				{
					modifications = new AppliedModifications();
					ModifiedObjects.Add(modelObject, modifications);
					ApplySkinModifications(self, modelObject, modifications);
				}
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning("An error occured while adding accessories to a skin");
				InstanceLogger.LogError(e);
			}
		}




		private static void RemoveInvalidModelObjects()
		{
			// `!el` uses UnityEngine.Object's overloaded truth test, which is true for destroyed
			// objects even though the reference itself isn't null. ToList takes a snapshot, so
			// removing keys does not change the collection being enumerated.
			foreach (var loc in ModifiedObjects.Keys.Where(el => !el).ToList()) { ModifiedObjects.Remove(loc); }
		}
		/// <summary>
		/// Undoes a model's record in two passes, bone splices first, then drops the model from
		/// ModifiedObjects.
		/// </summary>
		private static void ClearSkinModifications(GameObject modelObject, AppliedModifications modifications)
		{
			// Popping last-in first-out keeps each recorded boneIndex valid. Example: copy A
			// inserts 3 bones at index 5, then copy B inserts 4 bones at index 2, which pushes A's
			// bones to 9–11. Removing B's slice 2–5 first restores the array A saw, so A's slice
			// 5–7 is correct again.
			while (modifications.BaseModelModifications.Count > 0)
			{
				var modification = modifications.BaseModelModifications.Pop();
				clearModification(modification, modelObject, modifications);
			}
			// Base-model copies were also in OtherModifications and clearModification already
			// removed them, so this pass handles only the rest. Each call removes element 0, which
			// ends the loop.
			while (modifications.OtherModifications.Count > 0)
			{
				clearModification(modifications.OtherModifications[0], modelObject, modifications);
			}
			// Dropping the key lets a later custom skin start a fresh record.
			ModifiedObjects.Remove(modelObject);
		}
		/// <summary>
		/// Applies a fresh copy of every template whose token matches the skin, in ModificationList
		/// order. That order sets the splice order that ClearSkinModifications later reverses.
		/// </summary>
		private static void ApplySkinModifications(SkinDef skindef, GameObject modelObject, AppliedModifications modifications)
		{
			// Receives the new renderer entries added in ApplyModification.
			var characterModel = modelObject.GetComponent<CharacterModel>();
			// Records the last model that a custom skin was applied to.
			LastModelObject = modelObject;

			foreach (var mod in ModificationList)
            {
				if (mod.parentSkinToken == skindef.nameToken)
					ApplyModification(modelObject, characterModel, mod.Copy(), modifications);
			}
		}
		/// <summary>
		/// Instantiates one copy's prefab, attaches it to the named bone, optionally adds physics,
		/// registers its skinned renderers with the CharacterModel and records the copy. Base-model
		/// accessories are parented directly to the bone and have their bones merged into the
		/// body's skinning. Other accessories hang from the model root, and only their armature is
		/// moved under the bone.
		/// </summary>
		private static void ApplyModification(GameObject modelObject, CharacterModel characterModel, Modification modification, AppliedModifications modifications)
		{
			var parentTransform = Utils.FindChildInTree(modelObject.transform, modification.parentname);

			GameObject prefabInstance;

			if (modification.affectsbasemodel)
			{
				prefabInstance = GameObject.Instantiate(modification.prefab, parentTransform, false);
				prefabInstance.name = Utils.RemoveCloneNaming(prefabInstance.name);
				modification.instance = prefabInstance;
				// The whole instance serves as the armature, so DynamicBone root and exclusion
				// lookups search the full prefab.
				modification.inst_armature = prefabInstance;

				var smrset = DynamicSkinBuilder.DynamicSkinHelpers.GetBaseSkinRenderers(modelObject);

				// The first base renderer's bone array is the starting point. All base renderers
				// then receive the same merged array, so after this step they share one bone list.
				List<Transform> newBoneList = smrset[0].bones.ToList();

				// FindBoneIndex2 picks where the prefab's bone transforms go relative to the
				// parent bone, and BoneArrayBuilder collects those transforms from the instance.
				var boneindex = DynamicSkinHelpers.FindBoneIndex2(parentTransform, newBoneList);
				var bonearray = DynamicSkinHelpers.BoneArrayBuilder(modification.instance.transform);

				// Example: with 40 bones, an index of 12 and 5 new bones, slots 12–16 hold the
				// prefab's bones and the old 12–39 move to 17–44. The copy then records boneIndex
				// 12 and boneCount 5.
				newBoneList.InsertRange(boneindex, bonearray);
				modification.boneIndex = boneindex;
				modification.boneCount = bonearray.Length;

				foreach (var smr in smrset)
                {
					// SkinnedMeshRenderer.bones takes a whole array, so each renderer is given its
					// own copy of the merged list.
					smr.bones = newBoneList.ToArray();
				}
				// Pushed so that ClearSkinModifications can pop the splices in reverse order.
				modifications.BaseModelModifications.Push(modification);
			}
			else
			{
				prefabInstance = GameObject.Instantiate(modification.prefab, modelObject.transform, false);
				prefabInstance.name = Utils.RemoveCloneNaming(prefabInstance.name);
				modification.instance = prefabInstance;

				var arm = DynamicSkinHelpers.GetArmature(prefabInstance);
				// With worldPositionStays false, the armature keeps its local position, rotation
				// and scale, now measured from the bone.
				arm.transform.SetParent(parentTransform, false);
				modification.inst_armature = arm.gameObject;
			}

			modification.instance = prefabInstance;

			if (modification.dynamicBoneData != null)
			{
				// The DynamicBone sits on the instance, so destroying the instance also removes
				// it.
				var dB = modification.instance.AddComponent<DynamicBone>();
				modification.inst_dynamicBone = dB;
				List<DynamicBoneCollider> DBColliderList = new List<DynamicBoneCollider>();

				foreach (var collData in modification.dynamicBoneData.m_Colliders)
				{
					// Colliders go on model bones outside the accessory, which is why they are
					// tracked in inst_DB_colliders and destroyed separately on clear. If the name
					// isn't found, collTransform is null and the next line throws, and
					// SkinDefApply catches and logs the exception.
					Transform collTransform = Utils.FindChildInTree(modelObject.transform, collData.m_parent_name);
					var dBColl = collTransform.gameObject.AddComponent<DynamicBoneCollider>();
					dBColl.m_Direction = collData.m_Direction;
					dBColl.m_Center = collData.m_Center;
					dBColl.m_Bound = collData.m_Bound;
					dBColl.m_Radius = collData.m_Radius;
					dBColl.m_Height = collData.m_Height;

					DBColliderList.Add(dBColl);
				}
				modification.inst_DB_colliders = DBColliderList;

				// The root is searched under the armature only, not the whole model.
				var root = Utils.FindChildInTree(modification.inst_armature.transform, modification.dynamicBoneData.m_Root);
				dB.m_Root = root;
				dB.m_Damping = modification.dynamicBoneData.m_Damping;
				dB.m_DampingDistrib = modification.dynamicBoneData.m_DampingDistrib;
				dB.m_Elasticity = modification.dynamicBoneData.m_Elasticity;
				dB.m_ElasticityDistrib = modification.dynamicBoneData.m_ElasticityDistrib;
				dB.m_Stiffness = modification.dynamicBoneData.m_Stiffness;
				dB.m_StiffnessDistrib = modification.dynamicBoneData.m_StiffnessDistrib;
				dB.m_Inert = modification.dynamicBoneData.m_Inert;
				dB.m_InertDistrib = modification.dynamicBoneData.m_InertDistrib;
				dB.m_Radius = modification.dynamicBoneData.m_Radius;
				dB.m_RadiusDistrib = modification.dynamicBoneData.m_RadiusDistrib;
				dB.m_EndLength = modification.dynamicBoneData.m_EndLength;
				dB.m_EndOffset = modification.dynamicBoneData.m_EndOffset;
				dB.m_Gravity = modification.dynamicBoneData.m_Gravity;
				dB.m_Force = modification.dynamicBoneData.m_Force;
				dB.m_Colliders = DBColliderList;
				// Exclusions are rebuilt from names for each copy, so every model excludes its own
				// transforms.
				dB.m_Exclusions = new List<Transform>();

				foreach (var exc in modification.dynamicBoneData.m_Exclusions)
				{
					var exctransform = Utils.FindChildInTree(root, exc);
					if (exctransform != null) dB.m_Exclusions.Add(exctransform);
					else Debug.LogWarning("Tried to exclude a transform that could not be found");
				}

				dB.m_FreezeAxis = modification.dynamicBoneData.m_FreezeAxis;
			}

			// Passing true includes inactive children.
			var smrlist = prefabInstance.GetComponentsInChildren<SkinnedMeshRenderer>(true).ToList();
			// Grows baseRendererInfos by one slot per skinned renderer; the new entries fill the
			// tail.
			Array.Resize(ref characterModel.baseRendererInfos, characterModel.baseRendererInfos.Length + smrlist.Count);
			if (smrlist.Count > 0)
			{
				var ct = smrlist.Count;
				foreach (var smr in smrlist)
				{
					// ct counts down from n while the slot counts up. Example: 3 existing entries
					// and 2 renderers give length 5; the first renderer (ct 2) goes to slot 3 with
					// smrlist[0], and the second (ct 1) goes to slot 4 with smrlist[1].
					// smrlist[smrlist.Count - ct] is the same renderer as smr, because foreach
					// walks the list in index order.
					characterModel.baseRendererInfos[characterModel.baseRendererInfos.Length - ct] =
						new CharacterModel.RendererInfo()
						{
							renderer = smrlist[smrlist.Count - ct],
							ignoreOverlays = false,
							defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
							defaultMaterial = smr.sharedMaterial
						};
					ct--;
				}
			}

			// Every copy ends up here, whether or not it touched the base model.
			modifications.OtherModifications.Add(modification);
		}

		/// <summary>
		/// Reverses ApplyModification for one copy. It destroys the colliders placed on model
		/// bones, cuts the recorded bone slice from every base renderer, destroys the DynamicBone
		/// and the instance objects, and drops the copy from OtherModifications. Base-model copies
		/// must arrive in reverse insertion order for boneIndex to point at their own bones.
		/// </summary>
		private static void clearModification(Modification modification, GameObject modelObject, AppliedModifications modifications)
		{
			if (modification.inst_DB_colliders != null)
            {
				foreach(var com in modification.inst_DB_colliders)
                {
					GameObject.Destroy(com);
				}
			}
			if (modification.affectsbasemodel)
			{
				var smrset = DynamicSkinBuilder.DynamicSkinHelpers.GetBaseSkinRenderers(modelObject);

				List<Transform> newBoneList = smrset[0].bones.ToList();
				// Cuts exactly the slice recorded at insertion time, then writes the shortened
				// list to all base renderers.
				newBoneList.RemoveRange( modification.boneIndex, modification.boneCount);

				foreach (var smr in smrset)
				{
					smr.bones = newBoneList.ToArray();
				}
			}
			// Unity defers actual destruction until after the current update, so these objects
			// still exist for the rest of this call.
			GameObject.Destroy(modification.inst_dynamicBone);
			GameObject.Destroy(modification.inst_armature);
			GameObject.Destroy(modification.instance);

			bool found = modifications.OtherModifications.Remove(modification);
			// A copy that isn't found is logged, not thrown, so clearing goes on.
			if (found==false) InstanceLogger.LogError("Skin Modification was not removed");
		}
		/// <summary>
		/// Order matters here. The Apply hook is installed first, and the bundle is loaded before
		/// ReplaceShaders and AfterStart read from it. BodyCatalogInit runs once the catalog
		/// reports it is available.
		/// </summary>
		private void Start()
		{
			Instance = this;
			BeforeStart();

			// The bundle ships embedded in this assembly under this manifest resource name.
			using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("HoloHuntressClothed.nixholohuntressclothed"))
			{
				assetBundle = AssetBundle.LoadFromStream(assetStream);
			}
			// Registration is deferred through BodyCatalog.availability because it needs
			// FindBodyPrefab and BodyCatalog.skins.
			BodyCatalog.availability.CallWhenAvailable(BodyCatalogInit);

			// Wraps Language.LoadStrings with LanguageLoadStrings; the cast gives the hook the
			// shape of an original delegate followed by the instance.
			MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(typeof(Language).GetMethod("LoadStrings"), (Action<Action<Language>, Language>)LanguageLoadStrings);

			ReplaceShaders();
			AfterStart();
		}
		/// <summary>
		/// Installs a MonoMod Hook from SkinDef.Apply to SkinDefApply, whose parameters are the
		/// original delegate, the SkinDef and Apply's own argument; Apply() activates the hook.
		/// </summary>
		private void BeforeStart()
        {
			Instance = this;
			Hook skindefapplyhook = new Hook(typeof(SkinDef).GetMethod("Apply"), typeof(HoloHuntressClothedPlugin).GetMethod(nameof(SkinDefApply), BindingFlags.NonPublic | BindingFlags.Static));
			skindefapplyhook.Apply();
		}
		/// <summary>
		/// Builds the twelve templates, loading each prefab from the bundle, attaches their physics
		/// settings and appends them to ModificationList.
		/// </summary>
		private void AfterStart()
        {
			HoloHuntressClothedSkinhaircontrolModification = new Modification("haircontrol.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothedSkinhairsideLModification = new Modification("hairsideL.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothedSkinhairsideRModification = new Modification("hairsideR.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothedSkintailBasedModification = new Modification("tailBased.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothedSkinskirtLModification = new Modification("skirtL.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothedSkinskirtRModification = new Modification("skirtR.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkinhaircontrolModification = new Modification("haircontrol.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkinhairsideLModification = new Modification("hairsideL.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkinhairsideRModification = new Modification("hairsideR.prefab", "head", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkintailBasedModification = new Modification("tailBased.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkinskirtLModification = new Modification("skirtL.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);
			HoloHuntressClothed_earsSkinskirtRModification = new Modification("skirtR.prefab", "pelvis", "HuntressBody", "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", true, assetBundle);


			// Arguments follow constructor order: root name, then damping, elasticity, stiffness,
			// inert and radius, each followed by a null distribution curve, then end length, end
			// offset, gravity, force, colliders, exclusions and freeze axis. For haircontrol this
			// gives damping 0.427, elasticity 0.349, stiffness 0.44 and inert 0.375, plus one
			// collider on the chest bone with radius 0.24.
			HoloHuntressClothedSkinhaircontrolModification.dynamicBoneData = new DynamicBoneData("haircontrol", 0.427f, null, 0.349f, null, 0.44f, null, 0.375f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.Y, new Vector3(0.000f, 0.16f, 0.1f), DynamicBoneCollider.Bound.Outside, 0.24f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothedSkinhairsideLModification.dynamicBoneData = new DynamicBoneData("hairsideL", 0.794f, null, 0.23f, null, 0.235f, null, 0.043f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("upper_arm.l", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.06f, -0.06f), DynamicBoneCollider.Bound.Outside, 0.09f, 0.37f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothedSkinhairsideRModification.dynamicBoneData = new DynamicBoneData("hairsideR", 0.794f, null, 0.23f, null, 0.235f, null, 0.043f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("upper_arm.r", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.06f, -0.06f), DynamicBoneCollider.Bound.Outside, 0.09f, 0.37f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothedSkintailBasedModification.dynamicBoneData = new DynamicBoneData("tailBased", 0.306f, null, 0.1f, null, 0.1f, null, 0f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothedSkinskirtLModification.dynamicBoneData = new DynamicBoneData("skirtL", 0.000f, null, 0.1f, null, 1.000f, null, 0.000f, null, 0.000f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("thigh.l", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.09f, 0.02f), DynamicBoneCollider.Bound.Outside, 0.14f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothedSkinskirtRModification.dynamicBoneData = new DynamicBoneData("skirtR", 0.000f, null, 0.1f, null, 1.000f, null, 0.000f, null, 0.000f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("thigh.r", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.09f, 0.02f), DynamicBoneCollider.Bound.Outside, 0.14f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);


			// The ears skin reuses exactly the values set above for the first skin.
			HoloHuntressClothed_earsSkinhaircontrolModification.dynamicBoneData = new DynamicBoneData("haircontrol", 0.427f, null, 0.349f, null, 0.44f, null, 0.375f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("chest", DynamicBoneCollider.Direction.Y, new Vector3(0.000f, 0.16f, 0.1f), DynamicBoneCollider.Bound.Outside, 0.24f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothed_earsSkinhairsideLModification.dynamicBoneData = new DynamicBoneData("hairsideL", 0.794f, null, 0.23f, null, 0.235f, null, 0.043f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("upper_arm.l", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.06f, -0.06f), DynamicBoneCollider.Bound.Outside, 0.09f, 0.37f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothed_earsSkinhairsideRModification.dynamicBoneData = new DynamicBoneData("hairsideR", 0.794f, null, 0.23f, null, 0.235f, null, 0.043f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("upper_arm.r", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.06f, -0.06f), DynamicBoneCollider.Bound.Outside, 0.09f, 0.37f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothed_earsSkintailBasedModification.dynamicBoneData = new DynamicBoneData("tailBased", 0.306f, null, 0.1f, null, 0.1f, null, 0f, null, 0f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothed_earsSkinskirtLModification.dynamicBoneData = new DynamicBoneData("skirtL", 0.000f, null, 0.1f, null, 1.000f, null, 0.000f, null, 0.000f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("thigh.l", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.09f, 0.02f), DynamicBoneCollider.Bound.Outside, 0.14f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);
			HoloHuntressClothed_earsSkinskirtRModification.dynamicBoneData = new DynamicBoneData("skirtR", 0.000f, null, 0.1f, null, 1.000f, null, 0.000f, null, 0.000f, null, 0f, new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new Vector3(0.000f, 0.000f, 0.000f), new List<DynamicBoneColliderData> { new DynamicBoneColliderData("thigh.r", DynamicBoneCollider.Direction.Y, new Vector3(0.03f, 0.09f, 0.02f), DynamicBoneCollider.Bound.Outside, 0.14f, 0.000f), }, new List<string> { }, DynamicBone.FreezeAxis.None);


			// List order is apply order and therefore also the order of the bone splices.
			ModificationList.Add(HoloHuntressClothedSkinhaircontrolModification);
			ModificationList.Add(HoloHuntressClothedSkinhairsideLModification);
			ModificationList.Add(HoloHuntressClothedSkinhairsideRModification);
			ModificationList.Add(HoloHuntressClothedSkintailBasedModification);
			ModificationList.Add(HoloHuntressClothedSkinskirtLModification);
			ModificationList.Add(HoloHuntressClothedSkinskirtRModification);
			ModificationList.Add(HoloHuntressClothed_earsSkinhaircontrolModification);
			ModificationList.Add(HoloHuntressClothed_earsSkinhairsideLModification);
			ModificationList.Add(HoloHuntressClothed_earsSkinhairsideRModification);
			ModificationList.Add(HoloHuntressClothed_earsSkintailBasedModification);
			ModificationList.Add(HoloHuntressClothed_earsSkinskirtLModification);
			ModificationList.Add(HoloHuntressClothed_earsSkinskirtRModification);
		}
		/// <summary>
		/// Points the two bundle materials used by the skins at the game's HGStandard shader.
		/// </summary>
		private static void ReplaceShaders()
		{
			LoadMaterialsWithReplacedShader("RoR2/Base/Shaders/HGStandard.shader", "Assets/wolf and spice/wolf and spice clothed/HoloHuntress 1.mat", "Assets/wolf and spice/wolf and spice clothed/bow.mat");
		}

		private static void LoadMaterialsWithReplacedShader(string shaderPath, params string[] materialPaths)
		{
			// WaitForCompletion blocks until the Addressables load finishes, so the shader is
			// ready before any material is touched.
			Shader replacementShader = Addressables.LoadAssetAsync<Shader>(shaderPath).WaitForCompletion();
			foreach (string materialPath in materialPaths)
			{
				// LoadAsset returns null for a missing path, and the shader assignment on the next
				// line would then throw.
				Material material = assetBundle.LoadAsset<Material>(materialPath);
				material.shader = replacementShader;

				materialsWithRoRShader.Add(material);
			}
		}

		private static readonly List<Material> materialsWithRoRShader = new List<Material>();



		/// <summary>
		/// Runs the original first, then adds the two display names on top of whatever it loaded.
		/// </summary>
		private static void LanguageLoadStrings(Action<Language> orig, Language self)
		{
			orig.Invoke(self);
			self.SetStringByToken("WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME", "HoloHuntressClothed");
			self.SetStringByToken("WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME", "HoloHuntressClothed_ears");
		}

		private static void Nothing(Action<SkinDef> orig, SkinDef self)
		{
		}
		/// <summary>
		/// Suppresses SkinDef.Awake while the two skins are created, so CreateInstance does not run
		/// Awake's body before the fields are filled. The hook is removed afterwards so other
		/// SkinDefs behave normally. Remove matches because delegates over the same static method
		/// compare equal.
		/// </summary>
		private static void BodyCatalogInit()
		{
			MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Add(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), (Action<Action<SkinDef>, SkinDef>)Nothing);

			AddHuntressBodyHoloHuntressClothedSkinSkin();
			AddHuntressBodyHoloHuntressClothed_earsSkinSkin();

			MonoMod.RuntimeDetour.HookGen.HookEndpointManager.Remove(typeof(SkinDef).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance), (Action<Action<SkinDef>, SkinDef>)Nothing);


		}


		/// <summary>
		/// Records the skin in SkinDefs so SkinDefApply recognises it; this runs only after the
		/// skin has been added to the controller and the catalog.
		/// </summary>
		private static void HuntressBodyHoloHuntressClothedSkinSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
		{
			SkinDefs.Add(skinDef.nameToken, skinDef);
		}

		/// <summary>
		/// Builds the clothed SkinDef for the Huntress model and appends it to the model's skin
		/// list. Any missing prefab or component stops with a warning. Each field assignment runs
		/// through TryCatchThrow, so a failure reports which field caused it.
		/// </summary>
		private static void AddHuntressBodyHoloHuntressClothedSkinSkin()
		{
			string bodyName = "HuntressBody";
			string skinName = "HoloHuntressClothedSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
				// The Unity truth test treats both null and destroyed objects as absent.
				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
					return;
				}

				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				GameObject modelObject = modelLocator.modelTransform.gameObject;
				ModelSkinController modelSkinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
				if (!modelSkinController)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				// The model's renderers, inactive ones included, in hierarchy order. Indices 1, 10
				// and 11 below pick fixed entries from this array, and a shorter array throws
				// inside TryCatchThrow.
				var renderers = modelObject.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\HoloHuntressClothed\Icons\HoloHuntressClothedSkinIcon.png"));
				skin.name = skinName;
				skin.nameToken = "WELREVAN_SKIN_HOLOHUNTRESSCLOTHEDSKIN_NAME";
				skin.rootObject = modelObject;

				TryCatchThrow("Base Skins", () => skin.baseSkins = Array.Empty<SkinDef>());
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				// The object of renderer 11 is set inactive while this skin is worn.
				TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = new SkinDef.GameObjectActivation[] { new SkinDef.GameObjectActivation { gameObject = renderers[11].gameObject, shouldActivate = false } });
				// Renderers 10 and 1 get the bundle's materials, the same two whose shader
				// ReplaceShaders swapped.
				TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo { defaultMaterial = assetBundle.LoadAsset<Material>("Assets/wolf and spice/wolf and spice clothed/HoloHuntress 1.mat"), defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On, ignoreOverlays = false ,renderer = renderers[10] },
					new CharacterModel.RendererInfo { defaultMaterial = assetBundle.LoadAsset<Material>("Assets/wolf and spice/wolf and spice clothed/bow.mat"), defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On, ignoreOverlays = false ,renderer = renderers[1] }
				});
				// The same two renderers receive meshes from the bundle.
				TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[] {
					new SkinDef.MeshReplacement() { mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\HoloHuntressClothed\Meshes\HOLO.mesh"), renderer = renderers[10] },
					new SkinDef.MeshReplacement() { mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\HoloHuntressClothed\Meshes\BowMesh.mesh"), renderer = renderers[1]} });
				TryCatchThrow("Minion Skin Replacements", () => {skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>();});
				TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

				// Array.Resize allocates a new array and rebinds the field, so the old array is
				// left unchanged.
				Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
				modelSkinController.skins[modelSkinController.skins.Length - 1] = skin;
				// BodyCatalog.skins holds its own reference to the per-body array, so it is
				// pointed at the new array; otherwise the catalog would still list the old skins.
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;

				HuntressBodyHoloHuntressClothedSkinSkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
				// Message carries the field label given to TryCatchThrow, and InnerException
				// carries the real error.
				InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				InstanceLogger.LogWarning("Field causing issue: " + e.Message);
				InstanceLogger.LogError(e.InnerException);
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				InstanceLogger.LogError(e);
			}
		}
		private static void HuntressBodyHoloHuntressClothed_earsSkinSkinAdded(SkinDef skinDef, GameObject bodyPrefab)
		{
			SkinDefs.Add(skinDef.nameToken, skinDef);
		}

		/// <summary>
		/// Same steps as the clothed skin. Only the name, token, icon and body mesh differ.
		/// </summary>
		private static void AddHuntressBodyHoloHuntressClothed_earsSkinSkin()
		{
			string bodyName = "HuntressBody";
			string skinName = "HoloHuntressClothed_earsSkin";
			try
			{
				GameObject bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
				if (!bodyPrefab)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin because \"" + bodyName + "\" doesn't exist");
					return;
				}

				ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
				if (!modelLocator)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelLocator\" component");
					return;
				}

				GameObject modelObject = modelLocator.modelTransform.gameObject;
				ModelSkinController modelSkinController = modelObject ? modelObject.GetComponent<ModelSkinController>() : null;
				if (!modelSkinController)
				{
					InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\" because it doesn't have \"ModelSkinController\" component");
					return;
				}

				var renderers = modelObject.GetComponentsInChildren<Renderer>(true);

				SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();

				TryCatchThrow("Icon", () => skin.icon = assetBundle.LoadAsset<Sprite>(@"Assets\SkinMods\HoloHuntressClothed\Icons\HoloHuntressClothed_earsSkinIcon.png"));
				skin.name = skinName;
				// The token here is the key the ears templates and SkinDefApply match on.
				skin.nameToken = "WELREVAN_SKIN_HOLOHUNTRESSCLOTHED_EARSSKIN_NAME";
				skin.rootObject = modelObject;

				TryCatchThrow("Base Skins", () => skin.baseSkins = Array.Empty<SkinDef>());
				TryCatchThrow("Unlockable Name", () => skin.unlockableDef = null);
				TryCatchThrow("Game Object Activations", () => skin.gameObjectActivations = new SkinDef.GameObjectActivation[] { new SkinDef.GameObjectActivation { gameObject = renderers[11].gameObject, shouldActivate = false } });
				TryCatchThrow("Renderer Infos", () => skin.rendererInfos = new CharacterModel.RendererInfo[]
				{
					new CharacterModel.RendererInfo { defaultMaterial = assetBundle.LoadAsset<Material>("Assets/wolf and spice/wolf and spice clothed/HoloHuntress 1.mat"), defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On, ignoreOverlays = false ,renderer = renderers[10] },
					new CharacterModel.RendererInfo { defaultMaterial = assetBundle.LoadAsset<Material>("Assets/wolf and spice/wolf and spice clothed/bow.mat"), defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On, ignoreOverlays = false ,renderer = renderers[1] }
				});
				TryCatchThrow("Mesh Replacements", () => skin.meshReplacements = new SkinDef.MeshReplacement[] {
					new SkinDef.MeshReplacement() { mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\HoloHuntressClothed\Meshes\HOLO-ears.mesh"), renderer = renderers[10] },
					new SkinDef.MeshReplacement() { mesh = assetBundle.LoadAsset<Mesh>(@"Assets\SkinMods\HoloHuntressClothed\Meshes\BowMesh.mesh"), renderer = renderers[1]} });
				TryCatchThrow("Minion Skin Replacements", () => { skin.minionSkinReplacements = Array.Empty<SkinDef.MinionSkinReplacement>(); });
				TryCatchThrow("Projectile Ghost Replacements", () => skin.projectileGhostReplacements = Array.Empty<SkinDef.ProjectileGhostReplacement>());

				Array.Resize(ref modelSkinController.skins, modelSkinController.skins.Length + 1);
				modelSkinController.skins[modelSkinController.skins.Length - 1] = skin;
				BodyCatalog.skins[(int)BodyCatalog.FindBodyIndex(bodyPrefab)] = modelSkinController.skins;

				HuntressBodyHoloHuntressClothed_earsSkinSkinAdded(skin, bodyPrefab);
			}
			catch (FieldException e)
			{
				InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				InstanceLogger.LogWarning("Field causing issue: " + e.Message);
				InstanceLogger.LogError(e.InnerException);
			}
			catch (Exception e)
			{
				InstanceLogger.LogWarning("Failed to add \"" + skinName + "\" skin to \"" + bodyName + "\"");
				InstanceLogger.LogError(e);
			}
		}
		/// <summary>
		/// Runs one field assignment and rewraps any exception as a FieldException labelled with
		/// message; a null action does nothing.
		/// </summary>
		private static void TryCatchThrow(string message, System.Action action)
        {
            try
            {
				action?.Invoke();
			}
            catch (Exception e)
            {
				throw new FieldException(message, e);
			}
		}
		/// <summary>
		/// Marker type that lets the skin builders tell a labelled field failure apart from any
		/// other exception.
		/// </summary>
		private class FieldException : Exception
		{
			public FieldException(string message, Exception innerException)
				: base(message, innerException) { }
		}

	}
}
