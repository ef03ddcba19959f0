using UnityEngine;

namespace Vuforia
{
	public class TurnOffBehaviour : TurnOffAbstractBehaviour 
	{
        #region MONOBEHAVIOUR_METHODS

        /// <summary>
        /// This runs in Awake, so both components are removed before any frame is drawn. Outside
        /// Vuforia, the mesh stays visible.
        /// </summary>
        private void Awake()
        {
            // Optimization for Vuforia and non-Vuforia usage:
            // -> if Vuforia is enabled, remove the mesh renderer and mesh filter
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                Destroy(meshRenderer);
                MeshFilter meshFilter = GetComponent<MeshFilter>();
                Destroy(meshFilter);
            }
        }
        #endregion // MONOBEHAVIOUR_METHODS
    }
}
