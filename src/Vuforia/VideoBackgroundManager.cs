/*
 * Lazy singleton accessor: the first read of Instance searches the scene for a
 * VideoBackgroundManager and caches it, and later reads return the cache.
 */
using UnityEngine;

namespace Vuforia
{
    public class VideoBackgroundManager : VideoBackgroundManagerAbstractBehaviour
    {
        private static VideoBackgroundManager mInstance = null;
        public static VideoBackgroundManager Instance
        {
            get
            {
                // Unity's null check also treats a destroyed object as null, so the search runs
                // again after destruction or when none was found.
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<VideoBackgroundManager>();
                }
                return mInstance;
            }
        }
    }
}
