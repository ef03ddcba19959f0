/*
 * Empty concrete subclass; all behaviour comes from MultiTargetAbstractBehaviour.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Vuforia
{
	public class MultiTargetBehaviour : MultiTargetAbstractBehaviour 
	{
	}
}
