namespace PrireBex {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.Contracts;

    using Microsoft.Xna.Framework.Content;

    #endregion

    /// <summary>
    ///     Helper class to work with multiple <c>ContentManager</c>s.
    /// </summary>
    public class ResourceManager : IDisposable {
        #region Instance Variables

        /// <summary>
        ///     Dictionary matching <c>ContentManager</c>s with their intended uses.
        /// </summary>
        private Dictionary<ResourcePool, ContentManager> ContentManagers;

        /// <summary>
        ///     <c>IServiceProvider</c>, useful for loading <c>ContentManager</c>s.
        /// </summary>
        private IServiceProvider GameServices;
        #endregion

        #region Instance Properties

        /// <summary>
        ///     Root content path.
        /// </summary>
        public String ContentPath { get; private set; }
        #endregion

        #region Instance Constructors

        /// <summary>
        ///     Constructs a new <c>ResourceManager</c> with the given root content path and services.
        /// </summary>
        /// <param name="rootContentPath">Root content path.</param>
        /// <param name="services">Game services used to load content managers.</param>
        public ResourceManager(String rootContentPath, IServiceProvider services) {
            ContentManagers = new Dictionary<ResourcePool, ContentManager>();
            ContentPath = rootContentPath;
            GameServices = services;

            // Add the necessary content managers.
            ContentManagers.Add(ResourcePool.Menu, new ContentManager(services, rootContentPath));
            ContentManagers.Add(ResourcePool.Level, new ContentManager(services, rootContentPath));
            ContentManagers.Add(ResourcePool.Shared, new ContentManager(services, rootContentPath));
            ContentManagers.Add(ResourcePool.Game, new ContentManager(services, rootContentPath));
            ContentManagers.Add(ResourcePool.Audio, new ContentManager(services, rootContentPath));
            ContentManagers.Add(ResourcePool.Temporary, new ContentManager(services, rootContentPath));
        }
        #endregion

        #region Instance Methods

        /// <summary>
        ///     Loads a resource of the given type at the given path, within the given <c>ContentManager</c>.
        /// </summary>
        /// <typeparam name="T">Type of resource to load.</typeparam>
        /// <param name="pool">Pool used to load the resource.</param>
        /// <param name="path">Path of the resource.</param>
        /// <returns>Instance of the loaded resource.</returns>
        public T Load<T>(ResourcePool pool, String path) {
            Contract.Requires(path != null);
            lock (ContentManagers[pool]) {
                return ContentManagers[pool].Load<T>(path);
            }
        }

        /// <summary>
        ///     Unloads the contents of the given resource pool...
        /// </summary>
        /// <param name="pool">Pool to unload.</param>
        public void Unload(ResourcePool pool) {
            lock (ContentManagers[pool]) {
                ContentManagers[pool].Unload();
            }
        }

        public void Dispose() {
            foreach (ResourcePool i in ContentManagers.Keys) {
                lock (ContentManagers[i]) {
                    ContentManagers[i].Unload();
                    ContentManagers[i].Dispose();
                }
            }
        }
        #endregion
    }
}
