/*
 * Empty concrete subclass; all behaviour comes from TextRecoAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class TextRecoBehaviour : TextRecoAbstractBehaviour
    {
    }
}
