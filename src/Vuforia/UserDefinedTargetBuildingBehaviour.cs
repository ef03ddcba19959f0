/*
 * Empty concrete subclass; all behaviour comes from UserDefinedTargetBuildingAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class UserDefinedTargetBuildingBehaviour : UserDefinedTargetBuildingAbstractBehaviour
    {
	}
}
