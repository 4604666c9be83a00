using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Assets.Scripts.Common
{
	public class TManagedHeapUtil
	{
		[DllImport("mono.dll")]
		public static extern long mono_gc_get_used_size();

		[DllImport("mono.dll")]
		public static extern long mono_gc_get_heap_size();

		public static void StartGCProfiler(string profiler)
		{
			TManagedHeapUtil.gcMem = GC.GetTotalMemory(false) / 1024f / 1024f;
			float num = TManagedHeapUtil.MonoSize(true);
			float num2 = TManagedHeapUtil.MonoSize(false);
			Debug.Log("[" + profiler + "][StartGCProfiler]memory: " + TManagedHeapUtil.gcMem + "MB; heapSize: " + num + "MB; usedSize: " + num2 + "MB");
		}

		public static void StopGCProfiler(string profiler)
		{
			float num = GC.GetTotalMemory(false) / 1024f / 1024f;
			float num2 = TManagedHeapUtil.MonoSize(true);
			float num3 = TManagedHeapUtil.MonoSize(false);
			Debug.Log(string.Concat(new object[]
			{
				"[",
				profiler,
				"][StopGCProfiler]total: ",
				num,
				"MB; deltaMemory: ",
				num - TManagedHeapUtil.gcMem,
				"MB; heapSize: ",
				num2,
				"MB; usedSize: ",
				num3,
				"MB"
			}));
		}

		private static float gcMem = 0;

		// mono.dll exists only under the Mono runtime: elsewhere (IL2CPP, other runtimes) the sizes read 0 instead of throwing.
		private static float MonoSize(bool heap)
		{
			try { return (heap ? mono_gc_get_heap_size() : mono_gc_get_used_size()) / 1024f / 1024f; }
			catch (Exception) { return 0f; }
		}
	}
}
