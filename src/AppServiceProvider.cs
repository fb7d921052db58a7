using System;
using System.Collections.Generic;

namespace WPChessWell {
    /// <summary>
    /// The services the app hands to XNA, such as the IGraphicsDeviceService that ContentManager
    /// and SpriteBatch need.
    /// </summary>
    public class AppServiceProvider : IServiceProvider {
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type serviceType, object service) {
            services.Add(serviceType, service);
        }

        public object GetService(Type serviceType) {
            object service;
            services.TryGetValue(serviceType, out service);
            return service;
        }
    } // class AppServiceProvider
} // namespace WPChessWell

namespace WPChessWell.Resources {
    /// <summary>
    /// The app's resources; App.cs imports this namespace and reads nothing from it.
    /// </summary>
    class AppResources {
    }
} // namespace WPChessWell.Resources
