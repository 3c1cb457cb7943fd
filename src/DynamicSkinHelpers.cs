using System.Collections.Generic;
using UnityEngine;

namespace DynamicSkinBuilder
{
	public static class DynamicSkinHelpers
	{
		/// <summary>
		/// The body's own skinned renderers: those on the model's direct children, inactive ones
		/// included. Pieces sit deeper, under bones, so they are never among them.
		/// </summary>
		public static List<SkinnedMeshRenderer> GetBaseSkinRenderers(GameObject modelObject)
		{
			var renderers = new List<SkinnedMeshRenderer>();
			for (int i = 0; i < modelObject.transform.childCount; i++)
			{
				var renderer = modelObject.transform.GetChild(i).gameObject.GetComponent<SkinnedMeshRenderer>();
				if (renderer) renderers.Add(renderer);
			}
			return renderers;
		}

		// The new bones go in at the parent bone's index.
		public static int FindBoneIndex2(Transform bone, List<Transform> bones)
		{
			return bones.IndexOf(bone);
		}

		/// <summary>
		/// The root and all its descendants, depth-first, root first.
		/// </summary>
		public static Transform[] BoneArrayBuilder(Transform root)
		{
			var bones = new List<Transform> { root };
			for (int i = 0; i < root.childCount; i++) bones.AddRange(BoneArrayBuilder(root.GetChild(i)));
			return bones.ToArray();
		}

		/// <summary>
		/// A piece's armature is its first direct child that carries no renderer.
		/// </summary>
		public static Transform GetArmature(GameObject piece)
		{
			for (int i = 0; i < piece.transform.childCount; i++)
			{
				var child = piece.transform.GetChild(i);
				if (!child.gameObject.GetComponent<Renderer>()) return child;
			}
			return null;
		}
	}
}
