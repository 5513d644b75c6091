/*
 * On start, joins m_path onto the project data path with '/', logs the result, then opens a
 * CsvFile there and disposes it at once.
 */
using Cyvezo.Common;

using SolroRel.Files;
using System.IO;

namespace Assets.Scripts.Test.Framework
{
	class CsvReaderTest: MonoAbstract
	{
		public string m_path;

		protected override void onStart()
		{
			base.onStart();

			var pathName = UnityEngine.Application.dataPath + Path.AltDirectorySeparatorChar + m_path;

			UnityEngine.Debug.Log(pathName);

			using(CsvFile csvFile = new CsvFile(pathName))
			{

			}
		}
	}
}
