/*
 * Empty concrete subclass; all behaviour comes from PropAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class PropBehaviour : PropAbstractBehaviour
    {
	}
}
