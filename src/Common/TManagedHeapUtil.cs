/*
 * Logs memory figures in megabytes around a piece of work. StartGCProfiler stores the managed heap
 * size as a baseline. StopGCProfiler logs the new size and its change from that baseline, each
 * time alongside the Mono heap and used sizes.
 */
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
			// GetTotalMemory(false) reads the size without forcing a collection. Dividing by 1024
			// twice turns bytes into MB, so 52428800 bytes logs as 50.
			TManagedHeapUtil.gcMem = GC.GetTotalMemory(false) / 1024f / 1024f;
			float heapSize = TManagedHeapUtil.MonoSize(true);
			float usedSize = TManagedHeapUtil.MonoSize(false);
			Debug.Log("[" + profiler + "][StartGCProfiler]memory: " + TManagedHeapUtil.gcMem + "MB; heapSize: " + heapSize + "MB; usedSize: " + usedSize + "MB");
		}

		public static void StopGCProfiler(string profiler)
		{
			// The delta is measured against the last Start call, or against 0 if Start has not
			// run.
			float totalMemory = GC.GetTotalMemory(false) / 1024f / 1024f;
			float heapSize = TManagedHeapUtil.MonoSize(true);
			float usedSize = TManagedHeapUtil.MonoSize(false);
			Debug.Log(string.Concat(new object[]
			{
				"[",
				profiler,
				"][StopGCProfiler]total: ",
				totalMemory,
				"MB; deltaMemory: ",
				totalMemory - TManagedHeapUtil.gcMem,
				"MB; heapSize: ",
				heapSize,
				"MB; usedSize: ",
				usedSize,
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
