/*
 * Empty concrete subclass; all behaviour comes from ObjectTargetAbstractBehaviour.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vuforia
{
	public class ObjectTargetBehaviour : ObjectTargetAbstractBehaviour
	{
    }
}
