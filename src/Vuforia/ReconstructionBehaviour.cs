/*
 * Empty concrete subclass; all behaviour comes from ReconstructionAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class ReconstructionBehaviour : ReconstructionAbstractBehaviour
    {
    }
}
