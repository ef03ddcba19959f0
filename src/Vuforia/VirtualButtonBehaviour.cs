/*
 * Empty concrete subclass; all behaviour comes from VirtualButtonAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class VirtualButtonBehaviour : VirtualButtonAbstractBehaviour
    {
    }
}
