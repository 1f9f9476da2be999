using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Ice.Resources
{
    /// <summary>
    /// This class acts as a bridge to Ice dll without refering to it.
    /// When we try to use the Ice.Lib assembly, the application will fail because
    /// there is no Ice dll in the client (only on the server)
    /// </summary>
    internal class SatelliteResourceManagerLoader<StrClass> where StrClass : class
    {
        private MethodInfo _clientSatelliteRmLoader;
        private bool _loadedDefaultClientResourceManager;

        private CultureInfo _currentCulture;
        private ResourceManager _currentManager;

        internal Func<MethodInfo> RMLoader
        {
            set { _rmLoader = value; }
        }

        private Func<MethodInfo> _rmLoader = LormevexResourceLoader;

        public ResourceManager GetUiResourceManager(CultureInfo culture)
        {
            try
            {
                // Null or invariant culture uses the plain ResourceManager of StrClass.
                if (culture == null || culture.Equals(CultureInfo.InvariantCulture))
                {
                    UseDefaultResourceManager();
                    return _currentManager;
                }

                // The reflection lookup runs at most once, even when it finds nothing.
                if (_clientSatelliteRmLoader == null && !_loadedDefaultClientResourceManager)
                    GetResourceManagerMethod();
                
                GetResourceManager(culture);
            }
            catch(Exception)
            {
                UseDefaultResourceManager();
            }
            return _currentManager;
        }

        private ResourceManager GetResourceManager(CultureInfo culture)
        {
            if (_clientSatelliteRmLoader == null)
            {
                UseDefaultResourceManager();
                return _currentManager;
            }
            
            // need to invoke the method
            if (!culture.Equals(_currentCulture))
            {
                _currentCulture = culture;
                // The arguments follow the signature searched for in LormevexResourceLoader: assembly,
                // string, culture; the string is passed as null.
                object o = _clientSatelliteRmLoader.Invoke(null, new object[] { typeof(StrClass).Assembly, null, culture } );
                _currentManager = (ResourceManager)o;
            }
            return _currentManager;
        }

        private void UseDefaultResourceManager()
        {
            // Don't try to load _currentManager every time
            // if you are using the default resource manager
            // _currentCulture should be null at this moment
            if (_currentManager != null && _currentCulture == null)
                return;

            _currentManager = new ResourceManager(typeof(StrClass));
            // Clearing the culture forces the next satellite request to load again instead of
            // reusing the default manager.
            _currentCulture = null;
        }
        
        private void GetResourceManagerMethod()
        {
            _loadedDefaultClientResourceManager = true;
            _clientSatelliteRmLoader = _rmLoader();
        }

        private static MethodInfo LormevexResourceLoader()
        {
            var asmIceLib = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => a.FullName.StartsWith("Ice.Lib.LormevexResourceLib,", StringComparison.OrdinalIgnoreCase));

            if (asmIceLib != null)
            {
                // GetType returns null if the type is absent, and then GetMethod throws; the
                // caller's catch turns that into the default manager.
                Type type = asmIceLib.GetType("Ice.Lib.Resources.LormevexResourceManager", false);
                var constructor = type.GetMethod("GetResourceManager",
                    new[] {typeof (Assembly), typeof(string), typeof(CultureInfo) });
                return constructor;
            }
            return null;
        }
    }
}
