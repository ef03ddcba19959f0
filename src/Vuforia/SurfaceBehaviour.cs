/*
 * Empty concrete subclass; all behaviour comes from SurfaceAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
    public class SurfaceBehaviour : SurfaceAbstractBehaviour
    {
	}
}
