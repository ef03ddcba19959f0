using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// Attachable subclass for recognized words. All of its logic is inherited.
	/// </summary>
	public class WordBehaviour : WordAbstractBehaviour
    {
    }
}
