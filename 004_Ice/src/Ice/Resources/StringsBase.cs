using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using Ice.Lib;

namespace Ice.Resources
{
    /// <summary>
    /// Provides localized strings for a resource class, through the registered
    /// string manager when one is present and through satellite resources otherwise.
    /// </summary>
    public class StringsBase<StrClass> where StrClass: class
    {
        /// <summary>
        /// Gets or sets culture.
        /// </summary>
        private static CultureInfo _culture;

        private static IResourceStringManager _stringsManager;
        //This is not really intended to be a singleton
        //However, since it can be initiated every time a string is needed
        //at runtime a performance control was needed.
        //This member ensures to sign up the item in the ResourceStringManager (if there is one present)
        //only once per execution (it is not thread safe if is used in thread manner, but it is not likely to be used this way) 
        private static bool _loadedDefaultStringsManager = false;
        /// <summary>
        /// Set once the class's ResourceManager has been registered with the strings manager, so
        /// registration happens only once. It is not reset when
        /// ResourcesStringsManager is assigned again, so a manager set later is never registered.
        /// </summary>
        private static bool _registered = false;

        /// <summary>
        /// The assembly name of StrClass; it is the key under which strings are registered and
        /// looked up.
        /// </summary>
        private static readonly string _programID;

        private static readonly SatelliteResourceManagerLoader<StrClass> _satResourceMan = new SatelliteResourceManagerLoader<StrClass>();

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static IResourceStringManager ResourcesStringsManager
        {
            get { return _stringsManager; }
            set { _stringsManager = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                ResourceManager var = null;
                if (_stringsManager != null)
                {
                    if (!_registered)
                    {
                        _registered = true;
                        _stringsManager.Register(new ResourceManager(typeof(StrClass)), _programID);
                    }
                    var = _stringsManager.GetResourceManager(_programID);
                }
                else
                {
                    var = GetUiResourceManager();
                }

                return var;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return _culture; }
            set { _culture = value; }
        }
        
        /// <summary>
        /// Gets the string with the given id, formatted with the given arguments.
        /// </summary>
        public static string GetString(string id, params object[] args)
        {
            string str;
            if (_stringsManager != null)
            {
                if (!_registered)
                {
                    _registered = true;
                    // Registration is not locked, so two threads that arrive first can both
                    // register.
                    _stringsManager.Register(new ResourceManager(typeof(StrClass)), _programID);
                }
                str = _stringsManager.GetString(id, _programID);
            }
            else
            {
                // A null Culture here means the current UI culture of the ResourceManager.
                str = ResourceManager.GetString(id, Culture);
            }

            // Strings are formatted only when arguments are given, so a text holding braces but
            // given no arguments is returned without change.
            if (!string.IsNullOrEmpty(str) && args.Length > 0)
            {
                // A null Culture falls back to the current culture for formatting.
                str = string.Format(Culture, str, args);
            }

            return str;
        }

        static StringsBase()
        {
            _programID = typeof(StrClass).Assembly.GetName().Name;
            // Runs once for each StrClass, because every generic instantiation has its own static
            // fields.
            CheckForIResourcesStringManager();
        }

        /// <summary>
        /// Loads the default strings manager once, if none has been set.
        /// </summary>
        private static void CheckForIResourcesStringManager()
        {
            if (_stringsManager == null && !_loadedDefaultStringsManager)
            {
                _loadedDefaultStringsManager = true;   // even if the strings manager is null, I don't expect the IceResourceStringManager assembly to appear during execution.
                _stringsManager = IceResourceStringManagerLoader.GetICEResourcesStringManager();
            }
        }

        private static ResourceManager GetUiResourceManager()
        {
            CultureInfo ci = _culture ?? CultureInfo.CurrentUICulture;
            // The loader keeps mutable cache state, so calls to it are serialized on the loader
            // instance.
            lock (_satResourceMan)
            {
                return _satResourceMan.GetUiResourceManager(ci);
            }
        }
    }

    internal class IceResourceStringManagerLoader
    {
        private static IResourceStringManager _iceStringsManager;
        private static bool _loadedIceStringsManager;

        /// <summary>
        /// Loads the server's strings manager by reflection when running in the server process.
        /// </summary>
        internal static IResourceStringManager GetICEResourcesStringManager()
        {
            if (!_loadedIceStringsManager)
            {
                // Set before loading, so a failed or empty lookup is not tried again.
                _loadedIceStringsManager = true;

                // The server manager is looked for only inside the server process; elsewhere the
                // result stays null and satellite resources are used.
                if (IceDbHostInfo.DbHost.IsServerProcess)
                {
                    var asmIce = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => a.FullName.StartsWith("Brironix.Ice,", StringComparison.OrdinalIgnoreCase)).FirstOrDefault();

                    if (asmIce != null)
                    {
                        Type type = asmIce.GetType("Ice.Resources.ResourceStringManager", false);
                        if (type != null)
                        {
                            // An instance that does not implement IResourceStringManager gives
                            // null rather than throwing.
                            _iceStringsManager = Activator.CreateInstance(type) as IResourceStringManager;
                        }
                    }
                }
            }
            return _iceStringsManager;
        }
    }
}
