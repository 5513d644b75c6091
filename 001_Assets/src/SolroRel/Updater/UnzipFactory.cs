/*
 * Default unzip factory: ".zip" files (any letter case) are unpacked with SharpZipLib into the
 * target folder, keeping the archive's folder layout. An entry whose path would leave the target
 * folder stops the unzip with an exception.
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
                string root = Path.GetFullPath(targetDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(root);
                using (var zip = new ZipFile(fileName))
                {
                    foreach (ZipEntry entry in zip)
                    {
                        string path = Path.GetFullPath(Path.Combine(root, entry.Name.Replace('\\', '/')));
                        if (!path.StartsWith(root, StringComparison.Ordinal) && path + Path.DirectorySeparatorChar != root)
                        {
                            throw new IOException(string.Format("压缩包中的路径不合法:zip={0},entry={1}", fileName, entry.Name));
                        }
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
