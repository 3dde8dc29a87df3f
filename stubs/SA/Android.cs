// Stand-in for Stan's Assets Android Native (SA.Android and its App, Content, Content.Pm, Manifest,
// SupportV4.App, Utilities and Widget namespaces): the plugin's settings, the package manager and the
// runtime permissions of a phone that has the ANT Radio Service and the ANT+ Plugins Service installed.
using System;
using System.Collections.Generic;
using SA.Android.App;
using SA.Android.Content.Pm;
using SA.Android.Manifest;
using SA.Android.Vending.Billing;
using SA.Foundation.Patterns;
using UnityEngine;

namespace SA.Android
{
    /// <summary>The plugin's settings asset; the game declares its store products here before connecting to billing.</summary>
    public class AN_Settings : SA_ScriptableSingleton<AN_Settings>
    {
        public List<AN_Product> InAppProducts = new List<AN_Product>();
        public bool Licensing;
        public string RSAPublicKey = "";
        public bool Vending;
    }
}

namespace SA.Android.Content
{
    /// <summary>Namespace of the plugin's Android content classes; the scripts only import it.</summary>
    internal static class ContentNamespace { }
}

namespace SA.Android.Widget
{
    /// <summary>Namespace of the plugin's Android widgets; the scripts only import it.</summary>
    internal static class WidgetNamespace { }
}

namespace SA.Android.Manifest
{
    /// <summary>Android manifest permissions.</summary>
    public enum AMM_ManifestPermission
    {
        ACCESS_COARSE_LOCATION,
        ACCESS_FINE_LOCATION
    }
}

namespace SA.Android.Content.Pm
{
    /// <summary>What the package manager knows of an installed package.</summary>
    public class AN_PackageInfo
    {
        readonly string m_PackageName;

        internal AN_PackageInfo(string packageName)
        {
            m_PackageName = packageName;
        }

        public override string ToString() { return "AN_PackageInfo(" + m_PackageName + ")"; }
    }

    /// <summary>The phone's package manager: the ANT Radio Service and the ANT+ Plugins Service are installed, nothing else the game asks for.</summary>
    public class AN_PackageManager
    {
        /// <summary>Permission states, with Android's values.</summary>
        public enum PermissionState
        {
            Denied = -1,
            Granted = 0
        }

        public const int GET_ACTIVITIES = 1;

        static readonly string[] s_Installed =
        {
            "com.dsi.ant.service.socket",   // ANT Radio Service
            "com.dsi.ant.plugins.antplus"   // ANT+ Plugins Service
        };

        static readonly HashSet<string> s_Removed = new HashSet<string>();

        static AN_PackageManager() { Engine.AddResetHook(s_Removed.Clear); }

        internal AN_PackageManager()
        {
        }

        /// <summary>Stand-in only: a test's phone lacks that package until the engine is reset.</summary>
        public static void UninstallForTest(string packageName) { s_Removed.Add(packageName); }

        /// <summary>The package's info if it is installed, else null (Android throws NameNotFoundException; the plugin answers null).</summary>
        public AN_PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (Array.IndexOf(s_Installed, packageName) >= 0 && !s_Removed.Contains(packageName))
            {
                return new AN_PackageInfo(packageName);
            }
            return null;
        }
    }
}

namespace SA.Android.App
{
    /// <summary>The game's Android activity.</summary>
    public class AN_MainActivity
    {
        static readonly AN_MainActivity s_Instance = new AN_MainActivity();
        readonly AN_PackageManager m_PackageManager = new AN_PackageManager();

        AN_MainActivity()
        {
        }

        public static AN_MainActivity Instance { get { return s_Instance; } }

        public AN_PackageManager GetPackageManager() { return m_PackageManager; }
    }

    /// <summary>The answer for one requested permission.</summary>
    public class AN_PermissionsRequestResponce
    {
        readonly AMM_ManifestPermission m_Permission;
        readonly AN_PackageManager.PermissionState m_GrantResult;

        internal AN_PermissionsRequestResponce(AMM_ManifestPermission permission, AN_PackageManager.PermissionState grantResult)
        {
            m_Permission = permission;
            m_GrantResult = grantResult;
        }

        public AMM_ManifestPermission Permission { get { return m_Permission; } }

        public AN_PackageManager.PermissionState GrantResult { get { return m_GrantResult; } }
    }

    /// <summary>The answers of a permissions request, one per requested permission.</summary>
    public class AN_PermissionsRequestResult
    {
        readonly List<AN_PermissionsRequestResponce> m_GrantResults = new List<AN_PermissionsRequestResponce>();

        internal AN_PermissionsRequestResult()
        {
        }

        public List<AN_PermissionsRequestResponce> GrantResults { get { return m_GrantResults; } }
    }
}

namespace SA.Android.SupportV4.App
{
    /// <summary>
    /// Runtime permissions. A permission is denied until the game requests it; the player then grants it
    /// (the request's callback runs at once with the grants). Fine location, once granted, also covers
    /// coarse location, as on Android.
    /// </summary>
    public static class AN_ActivityCompat
    {
        static readonly HashSet<AMM_ManifestPermission> s_Granted = new HashSet<AMM_ManifestPermission>();

        static AN_ActivityCompat()
        {
            Engine.AddResetHook(ResetState);
        }

        static void ResetState()
        {
            s_Granted.Clear();
        }

        public static AN_PackageManager.PermissionState CheckSelfPermission(AMM_ManifestPermission permission)
        {
            bool granted = s_Granted.Contains(permission)
                || (permission == AMM_ManifestPermission.ACCESS_COARSE_LOCATION && s_Granted.Contains(AMM_ManifestPermission.ACCESS_FINE_LOCATION));
            return granted ? AN_PackageManager.PermissionState.Granted : AN_PackageManager.PermissionState.Denied;
        }

        public static void RequestPermissions(AMM_ManifestPermission[] permissions, Action<AN_PermissionsRequestResult> callback)
        {
            AN_PermissionsRequestResult result = new AN_PermissionsRequestResult();
            if (permissions != null)
            {
                foreach (AMM_ManifestPermission permission in permissions)
                {
                    s_Granted.Add(permission);
                    Debug.Log("Android: permission " + Name(permission) + " requested and granted by the player");
                    result.GrantResults.Add(new AN_PermissionsRequestResponce(permission, AN_PackageManager.PermissionState.Granted));
                }
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        static string Name(AMM_ManifestPermission permission)
        {
            return permission == AMM_ManifestPermission.ACCESS_FINE_LOCATION ? "ACCESS_FINE_LOCATION" : "ACCESS_COARSE_LOCATION";
        }
    }
}

namespace SA.Android.Utilities
{
    /// <summary>The plugin's logger: each message is one Debug.Log line.</summary>
    public static class AN_Logger
    {
        public static void Log(object message)
        {
            Debug.Log(message);
        }
    }
}
