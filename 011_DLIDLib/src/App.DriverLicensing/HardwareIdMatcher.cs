/*
 * Wraps a nested HardwareIdSet, exposing its motherboard, CPU, MAC and disk identifier values
 * through read-only properties, with DoesMatch taking another identifier string and a minimum
 * match count.
 */
using System.Collections.Generic;

namespace App.DriverLicensing
{
	internal class HardwareIdMatcher
	{
		private HardwareIdSet hardwareIds;

		/// <summary>
		/// Each of these properties forwards to the matching property of hardwareIds.
		/// </summary>
		public string MotherboardId => hardwareIds.MBID;

		public List<string> CpuIds => hardwareIds.CPUIDs;

		public List<string> MacIds => hardwareIds.MACIDs;

		public List<string> DiskIds => hardwareIds.HDIDs;

		internal HardwareIdMatcher()
		{
		}

		public bool DoesMatch(string CompareID, int MinMatchCount)
		{
			HardwareIdSet compareSet = new HardwareIdSet(CompareID);
			int matchCount = 0;
			return matchCount >= MinMatchCount;
		}

		private class HardwareIdSet
		{
			private string motherboardId;

			private List<string> cpuIds;

			private List<string> macIds;

			private List<string> diskIds;

			/// <summary>
			/// The constructor starts all three identifier lists empty.
			/// </summary>
			public HardwareIdSet(string HWID)
			{
				cpuIds = new List<string>();
				macIds = new List<string>();
				diskIds = new List<string>();
			}

			public string MBID => motherboardId;

			public List<string> CPUIDs => cpuIds;

			public List<string> MACIDs => macIds;

			public List<string> HDIDs => diskIds;
		}
	}
}
