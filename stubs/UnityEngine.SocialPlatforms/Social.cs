// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms).
// Nobody signs in: Authenticate reports failure and the local user stays unauthenticated.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active;
        public static ILocalUser localUser = new LocalUser();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
    }

    class LocalUser : ILocalUser
    {
        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }

        public bool authenticated { get { return false; } }
        public string userName { get { return ""; } }
    }
}
