/*
 * Turns RAM module records into the library's module information type, one manufacturer and
 * part-number pair per module.
 */
using Norrano.ULightingEffects.Devices;
using System.Collections.Generic;

namespace LedLib2
{
	internal static class LedConverter
	{
		public static void To(List<RamModuleInfo> sourceInfo, ref List<UleRamModuleInformation> destinationInfo)
		{
			// A null destination is ignored; otherwise it is cleared first, so it ends up with one
			// entry per source item, or none for an empty source.
			if (destinationInfo == null)
			{
				return;
			}
			if (destinationInfo.Count > 0)
			{
				destinationInfo.Clear();
			}
			if (sourceInfo.Count == 0)
			{
				return;
			}
			for (int i = 0; i < sourceInfo.Count; i++)
			{
				destinationInfo.Add(new UleRamModuleInformation(sourceInfo[i].mManufacture, sourceInfo[i].mPartNumber));
			}
		}
	}
}
