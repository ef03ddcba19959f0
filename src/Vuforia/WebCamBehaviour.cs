/*
 * Empty concrete subclass; all behaviour comes from WebCamAbstractBehaviour.
 */
using UnityEngine;

namespace Vuforia
{
	public class WebCamBehaviour : WebCamAbstractBehaviour
	{
    }
}
