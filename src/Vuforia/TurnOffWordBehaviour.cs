using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// This behaviour destroys the child text mesh and the renderer on awake to optimize game performance
	/// </summary>
	public class TurnOffWordBehaviour : MonoBehaviour 
	{
        #region MONOBEHAVIOUR_METHODS

        /// <summary>
        /// This method is called when loading the script
        /// </summary>
        void Awake()
        {
            // Optimization for Vuforia and non-Vuforia usage:
            // -> if Vuforia is enabled, remove the mesh renderer and the text child
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                // inside the TurnOffWordBehaviour we remove the mesh renderer
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                // Destroy takes effect at the end of the frame, so the renderer still exists for
                // the rest of this Awake.
                Destroy(meshRenderer);
                
                // we also remove the child text mesh (if any)
                // that way we improve game performance drastically
                Transform childTransform = gameObject.transform.FindChild("Text");
                // FindChild matches only a direct child named exactly "Text". Deeper descendants
                // are not searched, and a missing child is skipped.
                if (childTransform != null)
                {
                    Destroy(childTransform.gameObject);
                } 
            }
        }
        #endregion // MONOBEHAVIOUR_METHODS
    }
}
