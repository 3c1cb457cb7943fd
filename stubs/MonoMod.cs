// Stand-in for MonoMod.RuntimeDetour, which no registry here serves: Hook and
// HookGen.HookEndpointManager, handing on to Lib.Harmony, which detours the method for real.
// A hook target takes an orig delegate, then self and the arguments; calling orig runs the
// original body. One hook a method, which is all its callers set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using HarmonyLib;

namespace MonoMod.RuntimeDetour
{
	public class Hook
	{
		private readonly MethodBase from;
		private readonly Delegate to;

		public Hook(MethodBase from, MethodInfo to)
		{
			this.from = from;
			this.to = to.CreateDelegate(Expression.GetDelegateType(to.GetParameters().Select(p => p.ParameterType).Append(to.ReturnType).ToArray()));
		}

		public void Apply()
		{
			Detours.Add(from, to);
		}
	}

	internal static class Detours
	{
		private static readonly Harmony harmony = new Harmony("stubs.monomod.runtimedetour");
		private static readonly Dictionary<MethodBase, Delegate> hooks = new Dictionary<MethodBase, Delegate>();

		// Set while orig runs the original, so that the prefix lets that one call through.
		[ThreadStatic]
		private static MethodBase callingOriginal;

		public static void Add(MethodBase method, Delegate hook)
		{
			if (Harmony.GetPatchInfo(method) == null) harmony.Patch(method, new HarmonyMethod(typeof(Detours).GetMethod(nameof(Prefix), BindingFlags.NonPublic | BindingFlags.Static)));
			hooks[method] = hook;
		}

		public static void Remove(MethodBase method, Delegate hook)
		{
			if (hooks.TryGetValue(method, out var added) && added.Equals(hook)) hooks.Remove(method);
		}

		private static bool Prefix(object __instance, object[] __args, MethodBase __originalMethod)
		{
			if (callingOriginal == __originalMethod)
			{
				callingOriginal = null;
				return true;
			}
			if (!hooks.TryGetValue(__originalMethod, out var hook)) return true;

			// orig has the type of the hook's first parameter and hands its arguments to CallOriginal.
			var origType = hook.Method.GetParameters()[0].ParameterType;
			var parameters = origType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
			var call = Expression.Call(typeof(Detours).GetMethod(nameof(CallOriginal), BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(__originalMethod, typeof(MethodBase)), Expression.NewArrayInit(typeof(object), parameters.Select(p => Expression.Convert(p, typeof(object)))));
			var orig = Expression.Lambda(origType, call, parameters).Compile();
			Unwrapped(() => hook.DynamicInvoke(new object[] { orig, __instance }.Concat(__args).ToArray()));
			return false;
		}

		private static void CallOriginal(MethodBase method, object[] selfAndArgs)
		{
			callingOriginal = method;
			Unwrapped(() => method.Invoke(selfAndArgs[0], selfAndArgs.Skip(1).ToArray()));
		}

		// Reflection wraps what a call throws; callers see the exception itself.
		private static void Unwrapped(Action call)
		{
			try
			{
				call();
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}

namespace MonoMod.RuntimeDetour.HookGen
{
	public static class HookEndpointManager
	{
		public static void Add(MethodBase method, Delegate hookDelegate)
		{
			Detours.Add(method, hookDelegate);
		}

		public static void Remove(MethodBase method, Delegate hookDelegate)
		{
			Detours.Remove(method, hookDelegate);
		}
	}
}
