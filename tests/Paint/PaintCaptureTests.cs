// The colour record of card to paint (PaintRecorder): captures saved as jpg + color_record.bytes and read
// back by a new recorder (as the game does at its next start), and its error paths.
using System.IO;
using Cyvezo.ARFramework.Paint;
using UnityEngine;
using Xunit;

namespace Tests.Paint
{
    public class PaintCaptureTests
    {
        static Texture2D Solid(Color c)
        {
            var tex = new Texture2D(64, 48, TextureFormat.RGB24, false);
            var pixels = new Color[64 * 48];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        static PaintRecorder Recorder(string dir)
        {
            var rec = new PaintRecorder("color_record.bytes", dir);
            rec.Init();
            return rec;
        }

        static Texture2D Texture(PaintRecorder rec, string name)
        {
            Texture2D got = null; bool called = false;
            Assert.True(rec.GetTexture(name, t => { got = t; called = true; }));
            Assert.True(EngineScope.RunUntil(() => called), "texture callback");
            return got;
        }

        [Fact]
        public void SavedCapturesComeBackInANewRecorderAndASecondCaptureOfATargetOverwritesItsOwnJpg()
        {
            using (var scope = new EngineScope())
            {
                string dir = Path.Combine(scope.Dir, "record");
                var rec = Recorder(dir);
                Assert.False(rec.HasRecord("paint_fish"));
                Assert.False(rec.GetTexture("paint_fish", t => { }));
                var mvp = Matrix4x4.TRS(new Vector3(3, -2, 400), Quaternion.Euler(-70, 0, 0), new Vector3(200, 150, 1));
                Assert.True(rec.Save("paint_fish", Solid(new Color(1, 0, 0)), new Vector2(1, 0.75f), Matrix4x4.identity));
                string jpg = rec.GetRecord("paint_fish").texturePath;
                Assert.True(rec.Save("paint_fish", Solid(new Color(0, 0, 1)), new Vector2(0.5f, 1), mvp));
                Assert.True(rec.Save("paint_bird", Solid(new Color(0, 1, 0)), Vector2.one, Matrix4x4.identity));
                Assert.Equal(3, Directory.GetFiles(dir).Length);                   // color_record.bytes and one jpg a target
                Assert.True(File.Exists(Path.Combine(dir, jpg)));

                var again = Recorder(dir);
                var r = again.GetRecord("paint_fish");
                Assert.Equal((jpg, new Vector2(0.5f, 1), mvp), (r.texturePath, r.scale, r.mvpMatrix));
                Assert.True(again.HasRecord("paint_bird"));
                var tex = Texture(again, "paint_fish");
                Assert.Equal((64, 48), (tex.width, tex.height));
                Color32 c = tex.GetPixel(32, 24);
                Assert.True(c.b > 200 && c.r < 50 && c.g < 50, c.ToString());
            }
        }

        [Fact]
        public void AReadPaintingIsKeptForTheNextReadAndASecondSaveReplacesIt()
        {
            using (var scope = new EngineScope())
            {
                var rec = Recorder(Path.Combine(scope.Dir, "record"));
                Assert.True(rec.Save("paint_fish", Solid(new Color(1, 0, 0)), Vector2.one, Matrix4x4.identity));
                var red = Texture(rec, "paint_fish");
                Assert.Same(red, Texture(rec, "paint_fish"));
                Assert.True(rec.Save("paint_fish", Solid(new Color(0, 0, 1)), Vector2.one, Matrix4x4.identity));
                Color32 c = Texture(rec, "paint_fish").GetPixel(32, 24);
                Assert.True(c.b > 200 && c.r < 50 && c.g < 50, c.ToString());
            }
        }

        [Fact]
        public void BrokenRecordsLoadAsNoneOrTheFirstOfANameAMissingJpgGivesNoTextureAndAFailedWriteAddsNoRecord()
        {
            using (var scope = new EngineScope())
            {
                string dir = Path.Combine(scope.Dir, "record"), file = Path.Combine(dir, "color_record.bytes");
                Directory.CreateDirectory(dir);
                File.WriteAllText(file, "[{\"trackableName\":\"paint_fish\",\"texturePath\":\"gone.jpg\"},{\"trackableName\":\"paint_fish\",\"texturePath\":\"second.jpg\"}]");
                var rec = Recorder(dir);
                Assert.Equal("gone.jpg", rec.GetRecord("paint_fish").texturePath);
                Assert.Null(Texture(rec, "paint_fish"));

                File.WriteAllText(file, "[{\"trackableName\":");
                Assert.False(Recorder(dir).HasRecord("paint_fish"));

                var blocked = Recorder(file);                                        // its folder is a file: the jpg cannot be written
                Assert.False(blocked.Save("paint_fish", Solid(new Color(1, 0, 0)), Vector2.one, Matrix4x4.identity));
                Assert.False(blocked.HasRecord("paint_fish"));
            }
        }
    }
}
