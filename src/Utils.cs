using UnityEngine;

namespace RuneFoxMods
{
	public static class Utils
	{
		/// <summary>
		/// The transform itself or its first descendant with that name, searched depth-first;
		/// null when there is none.
		/// </summary>
		public static Transform FindChildInTree(Transform root, string name)
		{
			if (root.name == name) return root;
			for (int i = 0; i < root.childCount; i++)
			{
				var found = FindChildInTree(root.GetChild(i), name);
				if (found != null) return found;
			}
			return null;
		}

		// Instantiate appends "(Clone)" to the copy's name.
		public static string RemoveCloneNaming(string name)
		{
			return name.Replace("(Clone)", "");
		}
	}
}
