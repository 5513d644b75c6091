// Stand-in of the game server and its CDN: the packages. A package is a folder of the data folder
// that holds a resinfo.bytes (`app/` for the app, `products/<code>/` for a product). Its first CSV
// row `version,resVersion` answers `version/check` / `product/checkVersion`. The CDN serves, for a
// package folder `<dir>/`: `<dir>/<name>.zip` (the whole folder as ONE zip, resinfo.bytes at its
// root, made on demand and cached until a file of the folder changes), `<dir>/file_list.bytes`
// (one row `<name>.zip,<md5 of the zip>`; a hand-written `file_list.bytes` in the folder is served
// instead and kept out of the zip), and any other file of the data folder as it is.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public sealed class Packages
    {
        public const string ResInfoName = "resinfo.bytes";
        public const string FileListName = "file_list.bytes";

        private readonly string m_data;
        private readonly Dictionary<string, (string stamp, byte[] zip)> m_zips = new();

        public Packages(string data) { m_data = data; }

        public static string Md5(byte[] bytes) => Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(bytes));

        /// <summary>Row 0 of `<dir>/resinfo.bytes`: false when the file is missing or unreadable.</summary>
        public static bool ReadResInfo(string dir, out string version, out int resVersion)
        {
            version = null;
            resVersion = 0;
            string path = Path.Combine(dir, ResInfoName);
            if (!File.Exists(path)) return false;
            string first = File.ReadAllLines(path, Encoding.UTF8).FirstOrDefault(l => l.Trim().Length > 0);
            string[] cells = first?.Split(',');
            if (cells == null || cells.Length < 2 || !int.TryParse(cells[1].Trim(), out resVersion)) return false;
            version = cells[0].Trim();
            return true;
        }

        /// <summary>
        /// Version check of the package folder `rel` (CDN-relative, e.g. `app` or `products/1001`):
        /// UPDATE (1) when the client's resVersion is below the folder's, else NOT_CHANGE (0).
        /// </summary>
        public JObject Check(string rel, NameValueCollection p)
        {
            string dir = Path.Combine(m_data, rel);
            if (!ReadResInfo(dir, out string version, out int serverRes))
                return Rpcs.Answer(1, $"no package '{rel}' (no readable {ResInfoName})");
            if (!int.TryParse(p["resVersion"], out int clientRes))
                return Rpcs.Answer(1, "resVersion missing or not a number");
            bool update = clientRes < serverRes;
            string uri = "", md5 = "";
            if (update)
            {
                uri = rel + "/" + FileListName;
                md5 = Md5(FileList(dir));
            }
            return Rpcs.Answer(0, update ? "UPDATE" : "NOT_CHANGE", new JObject
            {
                ["statusCode"] = update ? 1 : 0,
                ["serverVersion"] = version,
                ["serverResVersion"] = serverRes,
                ["serverVersionDescription"] = $"{rel} {version} res {serverRes}",
                ["serverResInfoFileUri"] = uri,
                ["serverResInfoFileMd5"] = md5,
            });
        }

        /// <summary>The file at CDN path `rel` (below /cdn/), or null.</summary>
        public byte[] GetCdnFile(string rel)
        {
            string full = Path.GetFullPath(Path.Combine(m_data, rel));
            if (!full.StartsWith(m_data + Path.DirectorySeparatorChar, StringComparison.Ordinal)) return null;
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (dir == m_data && name.StartsWith(Rpcs.UsersFileName, StringComparison.Ordinal)) return null; // runtime state, not CDN content
            if (dir != m_data && File.Exists(Path.Combine(dir, ResInfoName)))
            {
                if (name == FileListName) return FileList(dir);
                if (name == Path.GetFileName(dir) + ".zip") return Zip(dir);
            }
            return File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        private byte[] FileList(string dir)
        {
            string own = Path.Combine(dir, FileListName);
            if (File.Exists(own)) return File.ReadAllBytes(own);
            return Encoding.UTF8.GetBytes($"{Path.GetFileName(dir)}.zip,{Md5(Zip(dir))}\n");
        }

        /// <summary>The files of the package folder (paths relative to it, `/`-separated, sorted).</summary>
        private static List<string> PackageFiles(string dir) =>
            Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/'))
                .Where(r => r != FileListName)
                .OrderBy(r => r, StringComparer.Ordinal).ToList();

        private byte[] Zip(string dir)
        {
            lock (m_zips)
            {
                List<string> files = PackageFiles(dir);
                string stamp = string.Join("\n", files.Select(r =>
                {
                    var info = new FileInfo(Path.Combine(dir, r));
                    return $"{r}|{info.Length}|{info.LastWriteTimeUtc.Ticks}";
                }));
                if (m_zips.TryGetValue(dir, out var cached) && cached.stamp == stamp) return cached.zip;

                var mem = new MemoryStream();
                using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
                {
                    foreach (string r in files)
                    {
                        string path = Path.Combine(dir, r);
                        ZipArchiveEntry entry = zip.CreateEntry(r, CompressionLevel.Optimal);
                        DateTime time = File.GetLastWriteTime(path);
                        entry.LastWriteTime = time.Year < 1980 ? new DateTime(1980, 1, 1) : time;
                        using Stream to = entry.Open();
                        using FileStream from = File.OpenRead(path);
                        from.CopyTo(to);
                    }
                }
                byte[] bytes = mem.ToArray();
                m_zips[dir] = (stamp, bytes);
                Console.WriteLine($"  zipped {Path.GetRelativePath(m_data, dir).Replace('\\', '/')}: {files.Count} files, {bytes.Length} bytes, md5 {Md5(bytes)}");
                return bytes;
            }
        }
    }
}
