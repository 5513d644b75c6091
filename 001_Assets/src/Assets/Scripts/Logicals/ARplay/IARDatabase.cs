/*
 * Looks up art asset and screen names by trackable name, and returns ARRes.
 */
using Cyvezo.ARFramework.Model;

namespace Assets.Scripts.Logicals.ARplay
{
	public interface IARDatabase
	{
		string GetArtAssetName(string trackableName);
		string GetScreenName(string trackableName);
		ARRes GetRes();
	}
}
