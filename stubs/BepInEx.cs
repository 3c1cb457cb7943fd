// Stand-in for the BepInEx 5 loader, which can't be had here: the plug-in attribute, the plug-in
// base class with its Logger, and a log source that writes each line to the console.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.Name = Name;
		}

		public string Name { get; }
	}

	public abstract class BaseUnityPlugin : MonoBehaviour
	{
		protected BaseUnityPlugin()
		{
			Logger = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
		}

		protected Logging.ManualLogSource Logger { get; }
	}
}

namespace BepInEx.Logging
{
	public class ManualLogSource
	{
		private readonly string sourceName;

		public ManualLogSource(string sourceName)
		{
			this.sourceName = sourceName;
		}

		public void LogWarning(object data)
		{
			Log("Warning", data);
		}

		public void LogError(object data)
		{
			Log("Error", data);
		}

		private void Log(string level, object data)
		{
			Console.WriteLine("[" + level + ":" + sourceName + "] " + data);
		}
	}
}
