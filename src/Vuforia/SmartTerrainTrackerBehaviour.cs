using UnityEngine;

namespace Vuforia
{
	/// <summary>
	/// Concrete type so the tracker can be added as a component.
	/// </summary>
	public class SmartTerrainTrackerBehaviour : SmartTerrainTrackerAbstractBehaviour
    {
        // This is just a wrapper for SmartTerrainTrackerAbstractBehaviour
    }
}
