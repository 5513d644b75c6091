// The Cyvezo.Common rules that the whole app rests on: singletons, the main-thread hub, application
// focus and reset, listener equality, file reading and config files.
using System;
using System.IO;
using System.Threading.Tasks;
using Cyvezo.Common;
using Cyvezo.Common.Files;
using Cyvezo.Common.Platform;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    public class FrameworkTests
    {
        class Counter : Singleton<Counter>
        {
            public int inits, paramInits, uninits;
            protected override void OnInit() { inits++; }
            protected override void OnInit(object param) { paramInits++; }
            protected override void OnUnInit() { uninits++; }
        }

        class Hub : MainThread { }

        class App : ApplicationBase
        {
            public App() : base(ApplicationMode.INTERNAL, 1) { }
            protected override PlatformSettings CreatePlatformSettings() { return new Settings(); }
            protected override Cyvezo.Common.Localization CreateLocalization() { return new Cyvezo.Common.Localization(); }
            protected override IStringSource CreateStringSource() { return null; }
        }

        class Settings : PlatformSettings { }

        [Fact]
        public void SingletonLifeCycleAndErrorPaths()
        {
            using (new EngineScope())
            {
                var a = Counter.Instance;
                Assert.Same(a, Counter.Instance);
                Assert.Equal(1, a.inits);
                Assert.Throws<System.Reflection.TargetInvocationException>(() => Activator.CreateInstance(typeof(Counter), true));

                a.UnInit();                       // not inited: refused
                Assert.Equal(0, a.uninits);
                a.Init(); a.Init();               // the second Init is refused
                Assert.Equal(1, a.paramInits);

                Counter.DestroyInstance();        // un-inits an inited instance
                Assert.Equal(1, a.uninits);
                Assert.False(Counter.HasInstance);
                Assert.NotSame(a, Counter.Instance);
                Counter.DestroyInstance();
            }
        }

        [Fact]
        public void MainThreadRunsWorkFromOtherThreadsAndScheduledCallbacks()
        {
            using (new EngineScope())
            {
                var hub = new GameObject("hub").AddComponent<Hub>();
                Assert.Same(hub, MainThread.Instance);
                int mainThreadId = Environment.CurrentManagedThreadId, ranOn = -1;
                Task.Run(() => hub.Invoke(() => ranOn = Environment.CurrentManagedThreadId)).Wait();
                Assert.Equal(-1, ranOn);          // queued, not run on the calling thread
                EngineHost.Step();
                Assert.Equal(mainThreadId, ranOn);

                int fired = 0;
                ScheduledCallback cb = ud => fired++;
                Assert.True(hub.SchedulCallback(1f, false, cb));
                Assert.False(hub.SchedulCallback(1f, false, cb));   // same callback and data: refused
                EngineHost.Run(20);
                Assert.Equal(0, fired);
                EngineHost.Run(15);
                Assert.Equal(1, fired);
                Assert.True(hub.SchedulCallback(1f, true, cb, "x"));
                Assert.False(hub.CancelScheduledCallback(cb));       // other user data
                Assert.True(hub.CancelScheduledCallback(cb, "x"));
                EngineHost.Run(40);
                Assert.Equal(1, fired);
            }
        }

        [Fact]
        public void ApplicationFocusListenersAndResetWindow()
        {
            using (new EngineScope())
            {
                new GameObject("hub").AddComponent<Hub>();
                var app = new App();
                app.Init();
                var calls = 0;
                ApplicationBase.FocusChangedCallback cb = (focused, ud) => calls++;
                Assert.True(app.AddFocusChangedListener(cb));
                Assert.False(app.AddFocusChangedListener(cb));
                EngineHost.Focus(false);
                EngineHost.Focus(false);                             // no change: no call
                Assert.Equal(1, calls);
                Assert.True(app.RemoveFocusChangedListener(cb));

                EngineHost.Run(2);
                Assert.False(app.ResetOnErrorIfNecessary());         // no resume yet
                bool reset = false;
                app.OnResetting += () => reset = true;
                EngineHost.Pause(true);
                EngineHost.Pause(false);
                Assert.True(app.ResetOnErrorIfNecessary());          // an error just after resume
                EngineHost.Run(2);
                Assert.True(reset);
                Assert.False(app.ResetOnErrorIfNecessary());         // only once a resume
                ApplicationBase.DestroyInstance();
                Strings.DestroyInstance();
                PlatformSettings.DestroyInstance();
            }
        }

        [Fact]
        public void EventListenersAreEqualByCallbackAndUserData()
        {
            Action a = () => { };
            var data = new object();
            Assert.Equal(new EventListener<Action>(a, data), new EventListener<Action>(a, data));
            Assert.Equal(new EventListener<Action>(a, data).GetHashCode(), new EventListener<Action>(a, data).GetHashCode());
            Assert.NotEqual(new EventListener<Action>(a, data), new EventListener<Action>(a, new object()));
            Assert.NotEqual(new EventListener<Action>(a, null), new EventListener<Action>(() => { }, null));
        }

        [Fact]
        public void FileReaderReadsAFileAndReportsAMissingOne()
        {
            using (var scope = new EngineScope())
            {
                Directory.CreateDirectory(scope.Dir);
                var path = Path.Combine(scope.Dir, "a.bytes");
                File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
                byte[] got = null; object ud = null;
                FileReader.Read(path, (r, ok, u) => { got = ok ? r.Bytes : null; ud = u; }, "data");
                Assert.Equal(new byte[] { 1, 2, 3 }, got);
                Assert.Equal("data", ud);

                bool? success = null;
                FileReader.Read(Path.Combine(scope.Dir, "missing"), (r, ok, u) => success = ok);
                Assert.False(success);
            }
        }

        [Fact]
        public void ConfigFileReadsSectionsAndFallsBackToDefaults()
        {
            using (var scope = new EngineScope())
            {
                Directory.CreateDirectory(scope.Dir);
                var path = Path.Combine(scope.Dir, "client.config");
                File.WriteAllText(path, "; comment\ntop = 1\n[Server]\nHttpRpcDomain = http://127.0.0.1:1/\n[Log]\nMinLevel=Warning\n");
                var file = new ConfigFile(path);
                bool loaded = false;
                file.LightLoad(path, (f, ok) => loaded = ok);
                Assert.True(loaded);
                Assert.Equal("http://127.0.0.1:1/", file.Get("Server.HttpRpcDomain", ""));
                Assert.Equal("1", file.Get("top", ""));
                Assert.Equal("none", file.Get("Server.CDN", "none"));
                Assert.Equal(3, file.GetLines().Count);
                Assert.Equal("Log", file.GetLines()[2].m_sectionName);

                var missing = new ConfigFile(path + ".x");
                missing.LightLoad(path + ".x", (f, ok) => loaded = ok);
                Assert.False(loaded);
                Assert.Equal("d", missing.Get("Server.HttpRpcDomain", "d"));
            }
        }
    }
}
