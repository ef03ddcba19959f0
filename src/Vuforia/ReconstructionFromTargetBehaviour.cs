/*
 * Empty concrete subclass; all behaviour comes from ReconstructionFromTargetAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class ReconstructionFromTargetBehaviour : ReconstructionFromTargetAbstractBehaviour
    {
    }
}
