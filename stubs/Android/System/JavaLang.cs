// Stand-in for Java.Lang (Object, String, ICharSequence, SecurityException), Android.Runtime.GeneratedEnumAttribute
// and Android.Manifest.Permission (the Android platform is not available here).
using System;

namespace Java.Lang
{
    // The base of every Android object (View, Context, Intent ...). Nothing is native here.
    public class Object : IDisposable
    {
        /// <summary>
        /// Dispose releases nothing in this stub; in Xamarin.Android it releases the object's
        /// reference to its Java peer.
        /// </summary>
        public void Dispose() { GC.SuppressFinalize(this); }
    }

    public interface ICharSequence : IDisposable { }

    // java.lang.String: wraps a .NET string.
    public sealed class String : Object, ICharSequence
    {
        private readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public class SecurityException : global::System.Exception
    {
        public SecurityException(string message) : base(message) { }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android
{
    public static class Manifest
    {
        /// <summary>
        /// Holds only a handful of the permission names that Android defines.
        /// </summary>
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessNotificationPolicy = "android.permission.ACCESS_NOTIFICATION_POLICY";
            public const string Camera = "android.permission.CAMERA";
            public const string ManageDocuments = "android.permission.MANAGE_DOCUMENTS";
            public const string MediaContentControl = "android.permission.MEDIA_CONTENT_CONTROL";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
