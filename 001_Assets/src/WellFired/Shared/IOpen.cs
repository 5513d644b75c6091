/*
 * Single-method contract for opening the folder that contains a given file path.
 */
using System;

namespace WellFired.Shared
{
	public interface IOpen
	{
		void OpenFolderToDisplayFile(String filePath);
	}	
}
