/*
 * Platform-dependent settings: PlatformSettings is the per-app singleton set up first by
 * ApplicationBase; OSPlatformDependentValue holds one value per platform and converts to the value
 * of the platform the app runs on.
 */
using UnityEngine;

namespace Cyvezo.Common.Platform
{
    public abstract class PlatformSettings : Singleton<PlatformSettings>
    {
    }

    public class OSPlatformDependentValue<T>
    {
        public T PC { get; set; }
        public T Mac { get; set; }
        public T Android { get; set; }
        public T iOS { get; set; }

        public T Value
        {
            get
            {
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: return Android;
                    case RuntimePlatform.IPhonePlayer: return iOS;
                    case RuntimePlatform.OSXPlayer:
                    case RuntimePlatform.OSXEditor: return Mac;
                    default: return PC;
                }
            }
        }

        public static implicit operator T(OSPlatformDependentValue<T> value)
        {
            return value.Value;
        }
    }
}
