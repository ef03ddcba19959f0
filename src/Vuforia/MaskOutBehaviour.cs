/*
 * When Vuforia is enabled, Start replaces every material slot of this object's renderer with
 * maskMaterial; otherwise the renderer is left as it is.
 */
using UnityEngine;

namespace Vuforia
{
	public class MaskOutBehaviour : MaskOutAbstractBehaviour 
	{
        #region MONOBEHAVIOUR_METHODS

        private void Start()
        {
            if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
            {
                Renderer renderer = GetComponent<Renderer>();
                int numMaterials = renderer.materials.Length;
                if (numMaterials == 1)
                {
                    renderer.sharedMaterial = maskMaterial;
                }
                else
                {
                    // The new array has one entry per slot, so a renderer with three slots gets
                    // maskMaterial three times.
                    Material[] materials = new Material[numMaterials];
                    for (int i = 0; i < numMaterials; ++i)
                    {
                        materials[i] = maskMaterial;
                    }
                    renderer.sharedMaterials = materials;
                }
            }
        }
        #endregion // MONOBEHAVIOUR_METHODS
    }
}
