// Stand-in for the Vuforia AR SDK and the phone camera.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaRuntimeUtilities
    {
        /// <summary>
        /// Always true in this stub, as is IsPlayMode below, unlike Vuforia, which reports its
        /// actual state.
        /// </summary>
        public static bool IsVuforiaEnabled() => true;
        public static bool IsPlayMode() => true;
    }

    public interface IUnityPlayer { }
    public class NullUnityPlayer : IUnityPlayer { }
    public class AndroidUnityPlayer : IUnityPlayer { }
    public class IOSUnityPlayer : IUnityPlayer { }
    public class PlayModeUnityPlayer : IUnityPlayer { }

    public class ComponentFactoryStarterBehaviour : MonoBehaviour { }

    // Vuforia starts with the behaviour's Start: the started callbacks run then, or at once when
    // registered later. The pause callbacks are kept (nothing pauses the camera here).
    public abstract class VuforiaAbstractBehaviour : MonoBehaviour
    {
        [NonSerialized] List<Action> started_callbacks = new List<Action>();
        [NonSerialized] List<Action<bool>> pause_callbacks = new List<Action<bool>>();
        [NonSerialized] bool vuforia_started;
        IUnityPlayer unity_player;

        protected virtual void Awake() { }
        void Start()
        {
            vuforia_started = true;
            foreach (Action callback in started_callbacks.ToArray())
                callback();
        }
        public void SetUnityPlayerImplementation(IUnityPlayer implementation) { unity_player = implementation; }
        public void RegisterVuforiaStartedCallback(Action callback)
        {
            started_callbacks.Add(callback);
            if (vuforia_started)
                callback();
        }
        public void RegisterOnPauseCallback(Action<bool> callback) { pause_callbacks.Add(callback); }
    }

    // The phone camera: keeps the focus mode it was given.
    public class CameraDevice
    {
        public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO, FOCUS_MODE_INFINITY, FOCUS_MODE_MACRO }
        static readonly CameraDevice instance = new CameraDevice();
        public static CameraDevice Instance => instance;
        public FocusMode focus_mode { get; private set; } = FocusMode.FOCUS_MODE_NORMAL;
        /// <summary>
        /// Accepts every mode and returns true, unlike Vuforia, which returns false when the camera
        /// does not support the mode.
        /// </summary>
        public bool SetFocusMode(FocusMode mode) { focus_mode = mode; return true; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }
        [NonSerialized] List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        string trackable_name;
        Status status = Status.UNKNOWN;

        // The target's name in its data set; the object's name until one is set.
        public string TrackableName { get => trackable_name ?? name; set => trackable_name = value; }
        public Status CurrentStatus => status;
        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            if (!handlers.Contains(trackableEventHandler))
                handlers.Add(trackableEventHandler);
        }

        // The host, as the camera: the target is found or lost. Each registered handler hears of a
        // change of status (a status equal to the current one changes nothing).
        public void set_status(Status new_status)
        {
            Status previous = status;
            if (previous == new_status)
                return;
            status = new_status;
            foreach (ITrackableEventHandler h in handlers.ToArray())
            {
                // A handler that throws is logged and the remaining handlers still hear of the
                // change.
                try { h.OnTrackableStateChanged(previous, new_status); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }
    }

    public abstract class WireframeBehaviour : MonoBehaviour { }

    public abstract class MaskOutAbstractBehaviour : MonoBehaviour { public Material maskMaterial; }
    public abstract class TurnOffAbstractBehaviour : MonoBehaviour { }
    public abstract class DataSetTrackableBehaviour : TrackableBehaviour { }
    public abstract class MultiTargetAbstractBehaviour : DataSetTrackableBehaviour { }
    public abstract class ObjectTargetAbstractBehaviour : DataSetTrackableBehaviour { }
    public abstract class SmartTerrainTrackableBehaviour : TrackableBehaviour { }
    public abstract class PropAbstractBehaviour : SmartTerrainTrackableBehaviour { }
    public abstract class SurfaceAbstractBehaviour : SmartTerrainTrackableBehaviour { }
    public abstract class ReconstructionAbstractBehaviour : MonoBehaviour { }
    public abstract class ReconstructionFromTargetAbstractBehaviour : MonoBehaviour { }
    public abstract class SmartTerrainTrackerAbstractBehaviour : MonoBehaviour { }
    public abstract class TextRecoAbstractBehaviour : MonoBehaviour { }
    public abstract class UserDefinedTargetBuildingAbstractBehaviour : MonoBehaviour { }
    public abstract class VideoBackgroundAbstractBehaviour : MonoBehaviour { }
    public abstract class VideoBackgroundManagerAbstractBehaviour : MonoBehaviour { }
    public abstract class VirtualButtonAbstractBehaviour : MonoBehaviour { }
    public abstract class WebCamAbstractBehaviour : MonoBehaviour { }
    public abstract class WordAbstractBehaviour : TrackableBehaviour { }
}
