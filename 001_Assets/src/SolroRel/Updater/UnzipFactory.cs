/*
 * Default unzip factory: ".zip" files (any letter case) are unpacked with SharpZipLib into the
 * target folder, keeping the archive's folder layout.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace SolroRel.Updater
{
    public class UnzipFactory : IUnzipFactory
    {
        public bool NeedUnzip(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && fileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase);
        }

        public IUnzipper Create(string name)
        {
            return new ZipUnzipper(name);
        }

        private class ZipUnzipper : IUnzipper
        {
            public ZipUnzipper(string name)
            {
                Name = name;
            }

            public string Name { get; private set; }

            public void Unzip(string fileName, string targetDir)
            {
                Directory.CreateDirectory(targetDir);
                using (var zip = new ZipFile(fileName))
                {
                    foreach (ZipEntry entry in zip)
                    {
                        string path = Path.Combine(targetDir, entry.Name.Replace('\\', '/'));
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(path);
                            continue;
                        }
                        if (!entry.IsFile)
                        {
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        using (var input = zip.GetInputStream(entry))
                        using (var output = File.Create(path))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
            }
        }
    }
}
