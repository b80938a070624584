/*
 * Abstract base that holds the parent module, a list of registered cameras and a RenderScene
 * callback taking a camera; subclasses supply RenderScreen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PrireBex.Game;

namespace PrireBex.Drawing
{    
    /* base class for render managers */
    public abstract class RenderManager
    {
        #region Constructor

        public RenderManager(GameModule pe)
        {
            ParentModule = pe;
            ActiveCameras = new List<Camera>();
        }

        #endregion

        #region Camera Registration

        /// <summary>
        /// Null is rejected, but duplicates are not checked, so a camera registered twice appears
        /// twice in the list.
        /// </summary>
        public void RegisterCamera(Camera c)
        {
            if(c == null)
                throw new Exception("Cannot register a null camera!");

            ActiveCameras.Add(c);
        }

        /// <summary>
        /// Removes only the first matching entry; a camera that was never registered is ignored.
        /// </summary>
        public void UnRegisterCamera(Camera c)
        {
            ActiveCameras.Remove(c);
        }

        #endregion
        #region Draw

        public delegate void RenderSceneDelegate(Camera c);

        public RenderSceneDelegate RenderScene;


        public abstract void RenderScreen();

        #endregion

        #region Properties

        public GameModule ParentModule { get; protected set; }
        
        public List<Camera> ActiveCameras { get; protected set; }
        /// <summary>
        /// Set separately from ActiveCameras; nothing here requires it to be one of the registered
        /// cameras.
        /// </summary>
        public Camera ActiveCamera { get; set; }

        #endregion
    }
}
