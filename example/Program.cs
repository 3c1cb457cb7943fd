// The host's part: registers the game's content, loads the plug-in as the loader does, makes the
// body catalog available and loads a language, then applies each skin named on the command line
// to the Huntress model and prints what it left on the model.
using System;
using System.Linq;
using HoloHuntressClothed;
using RoR2;
using UnityEngine;

GameContent.Register();
new GameObject("BepInEx_Manager").AddComponent<HoloHuntressClothedPlugin>();
BodyCatalog.availability.MakeAvailable();
var language = new Language();
language.LoadStrings();

var model = BodyCatalog.FindBodyPrefab("HuntressBody").GetComponent<ModelLocator>().modelTransform.gameObject;
var skinController = model.GetComponent<ModelSkinController>();
var renderers = model.GetComponentsInChildren<Renderer>(true);

Console.WriteLine("HuntressBody skins:");
for (int i = 0; i < skinController.skins.Length; i++)
	Console.WriteLine("  " + i + ": " + skinController.skins[i].name + " \"" + language.GetString(skinController.skins[i].nameToken) + "\"");

foreach (var skinName in args)
{
	int index = Array.FindIndex(skinController.skins, skin => skin.name == skinName);
	if (index < 0)
	{
		Console.WriteLine("No skin named " + skinName);
		continue;
	}
	skinController.ApplySkin(index);
	Console.WriteLine("Applied " + skinName + ":");
	Console.WriteLine("  body bones: " + ((SkinnedMeshRenderer)renderers[0]).bones.Length);
	// Each piece carries its DynamicBone on its root.
	foreach (var dynamicBone in model.GetComponentsInChildren<DynamicBone>(true))
	{
		var colliders = dynamicBone.m_Colliders.Select(c => c.transform.name + " (radius " + c.m_Radius + ")");
		Console.WriteLine("  piece " + dynamicBone.name + " under " + dynamicBone.transform.parent.name + ": physics root " + dynamicBone.m_Root.name + ", colliders [" + string.Join(", ", colliders) + "]");
	}
	foreach (var rendererIndex in new[] { 10, 1 })
	{
		var renderer = (SkinnedMeshRenderer)renderers[rendererIndex];
		Console.WriteLine("  renderer " + rendererIndex + ": mesh " + renderer.sharedMesh.name + ", material " + renderer.sharedMaterial.name + " (" + renderer.sharedMaterial.shader.name + ")");
	}
	Console.WriteLine("  renderer 11 active: " + renderers[11].gameObject.activeSelf);
}
