/*
 * Migrates a string option map from one client version to another.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Sys
{
	public interface IClientOptionVersionUpdater
	{
		void Update(int fromVersion, int toVersion, Dictionary<string, string> options);
	}
}
