/*
 * Holds one bundle's names, hash, export type and dependency names, plus a flag and an array of
 * linked bundle records.
 */
using Cyvezo.Common;

namespace SolroRel.ABSystem
{
	/// <summary>
	/// AssetBundleData
	/// </summary>
	public class AssetBundleData
	{
		public string name;

		public string shortName;

		public string fullName;

		public string hash;

		public AssetBundleExportType compositeType;

		public string[] dependencies;

        public bool isAnalyzed = false;

        public AssetBundleData[] dependList;
	}
}
