/*
 * Mirrors the tracking state of the TrackableBehaviour on the same object. On DETECTED or TRACKED
 * it enables every renderer, collider and WireframeBehaviour beneath this object; on any other
 * status it disables them. Start registers the handler. After each toggle, the change is passed to
 * the bracelet component on the scene object named "bracelet", together with this transform's
 * index in that component's image_targets array.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// Changed to enable and disable renderer, collider and wireframe, and to hand the card found
    /// or lost on to the bracelet: the card id is this target's index in its image_targets.
    /// </summary>
    public class WireframeTrackableEventHandler : MonoBehaviour,
                                                ITrackableEventHandler
    {
        #region PRIVATE_MEMBERS

        /// <summary>
        /// Set in Start and used for registration and for the trackable's name in both log lines.
        /// </summary>
        private TrackableBehaviour mTrackableBehaviour;

        #endregion // PRIVATE_MEMBERS


        #region MONOBEHAVIOUR_METHODS

        void Start()
        {
            // Unity's bool conversion is false for a missing component, so registration is skipped
            // when no TrackableBehaviour is present.
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        #endregion // MONOBEHAVIOUR_METHODS


        #region PUBLIC_METHODS

        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
		public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // Only these two statuses count as found; every other status value takes the lost
            // path.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                OnTrackingLost();
            }
        }

        #endregion // PUBLIC_METHODS


        #region PRIVATE_METHODS
        private void OnTrackingFound()
        {
            // The true argument includes inactive children, so components under disabled child
            // objects are switched as well.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            WireframeBehaviour[] wireframeBehaviours = GetComponentsInChildren<WireframeBehaviour>(true);

            // Enable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = true;
            }


            // Enable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = true;
            }


            // Enable Wireframe:
            foreach (WireframeBehaviour wireframeBehaviour in wireframeBehaviours)
            {
                wireframeBehaviour.enabled = true;
            }

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
            // The bracelet is looked up by object name on every event. Array.IndexOf returns -1
            // when this transform is not listed in image_targets, and that value is passed on
            // unchanged.
            bracelet b = GameObject.Find("bracelet").GetComponent<bracelet>();
            b.found(System.Array.IndexOf(b.image_targets, transform));
        }


        private void OnTrackingLost()
        {
            // Same search as OnTrackingFound, inactive children included, but every component
            // found is disabled.
            Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
            Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
            WireframeBehaviour[] wireframeBehaviours = GetComponentsInChildren<WireframeBehaviour>(true);

            // Disable rendering:
            foreach (Renderer component in rendererComponents)
            {
                component.enabled = false;
            }


            // Disable colliders:
            foreach (Collider component in colliderComponents)
            {
                component.enabled = false;
            }


            // Disable Wireframe:
            foreach (WireframeBehaviour wireframeBehaviour in wireframeBehaviours)
            {
                wireframeBehaviour.enabled = false;
            }

            Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
            bracelet b = GameObject.Find("bracelet").GetComponent<bracelet>();
            // Uses the same index lookup as OnTrackingFound, so the found and lost calls for one
            // target carry the same id.
            b.lost(System.Array.IndexOf(b.image_targets, transform));
        }

        #endregion // PRIVATE_METHODS
    }
}
