/*
 * Bit flags for tutorial steps; values combine with bitwise OR, and None is 0.
 */
using System;

namespace Assets.Scripts.Sys.Tutorial
{
	[Flags]
	public enum TutorialProgress
	{
		None = 0,
		ARView_NotFound = 1 << 0,
		ARView_Found = 1 << 1,
		ARView_Photo = 1 << 2,
	}
}
