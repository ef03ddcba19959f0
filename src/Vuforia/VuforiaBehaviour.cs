using UnityEngine;

namespace Vuforia
{
    public class VuforiaBehaviour : VuforiaAbstractBehaviour
    {
        #region PRIVATE_MEMBERS

        private static VuforiaBehaviour mVuforiaBehaviour = null;
        #endregion //PRIVATE_MEMBERS

        #region MONOBEHAVIOUR_METHODS

        /// <summary>
        /// The platform player is set before base.Awake runs. Android and iOS are checked ahead of
        /// play mode, and any other platform keeps NullUnityPlayer.
        /// </summary>
        protected override void Awake()
        {
            // Create default null player:
            IUnityPlayer unityPlayer = new NullUnityPlayer();
            
            // Initialize the appropriate player for the current platform
            if (Application.platform == RuntimePlatform.Android)
            {
                unityPlayer = new AndroidUnityPlayer();
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                unityPlayer = new IOSUnityPlayer();
            }
            else if (VuforiaRuntimeUtilities.IsPlayMode())
            {
                unityPlayer = new PlayModeUnityPlayer();
            }

            SetUnityPlayerImplementation(unityPlayer);

            // Adding a hidden behaviour to the Vuforia game object as a work-around to ensure
            // that the Awake method of the VuforiaBehaviour is always executed first, so we
            // need to add this component in code rather than manually within the editor:
            gameObject.AddComponent<ComponentFactoryStarterBehaviour>();

            base.Awake();
        }

        #endregion
		
        #region PROPERTIES
		
		/// <summary>
		/// Cached scene lookup, searched again whenever the cache is null. Returns null when no
		/// VuforiaBehaviour exists.
		/// </summary>
		public static VuforiaBehaviour Instance
        {
            get
            {
                if (mVuforiaBehaviour == null)
                {
                    mVuforiaBehaviour = FindObjectOfType<VuforiaBehaviour>();
                }
                return mVuforiaBehaviour;
            }
        }		

        #endregion
    }
}
