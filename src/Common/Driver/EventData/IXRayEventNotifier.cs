using System;
using System.Collections.Generic;

namespace Agilent.SA.InstInterfaces {
    /// <summary>
    /// A generic interface definition to send PSA/MXA diagnostic information
    /// between a source (e.g. a driver library) and a listner (e.g. xray UI
    /// 
    /// On a source side:
    ///   StartRecording()
    ///   SendData() for multiple time with a list of data bytes;
    /// On a listner side:
    ///   Playback();
    /// </summary>
    public interface IXRayEventNotifier {
        /// <summary>
        /// Connects to the source (usually a driver library)
        /// Use this one both on a sourece and listner side.
        /// </summary>
        /// <param name="eventHandler">Event sink.  Data byte stream is noticed with this sink
        ///    if this instance is a listner</param>
        /// <returns>returns true if connected</returns>
        bool Connect(EventHandler<XRayEventInfo> eventHandler);

        /// <summary>
        /// Disconnects from the source (can be a file or another process).
        /// </summary>
        void Disconnect();


        // Source side

        /// <summary>
        /// Records XRayEventInfo if this instance is a line source.
        /// Record time stamp, etc.
        /// </summary>
        
        void StartRecording();
        /// <summary>
        /// StopRecording ends the recording that StartRecording began. Byte data is sent in
        /// between: StartSendingByteInfos first, then SendByteInfos as many times as needed, then
        /// FinishSendingAndDoPlayback.
        /// </summary>
        void StopRecording();

        // Setup the trigger
        void StartSendingByteInfos();

        // Sends event info
        void SendByteInfos(byte[] eventInfos);

        // All data is ready. Request sink to pass the merged data to listers as eventArg
        void FinishSendingAndDoPlayback();


        // Lister side

        /// <summary>
        /// Replay XRayEventName[] if this instance is as listner
        /// 
        /// Replaying occurence is same as the method above.
        /// </summary>
        /// <param name="eventInfos"></param>
        void Playback(List<XRayEventInfo> eventInfos);

        /// <summary>
        /// Replay the events, optionally recalling the state.
        /// </summary>
        /// <param name="eventInfos"></param>
        /// <param name="recallState"></param>
        void Playback(List<XRayEventInfo> eventInfos, bool recallState);

        /// <summary>
        /// Aborts ongoing playback
        /// </summary>
        void AbortPlayback();


        // Debug
        void RestartStateMachie();

        // Common
        bool IsServerSideBuffering { get; set; }
        /// <summary>
        /// Chooses Normal or ByteArray recording. Like IsServerSideBuffering, this sits under
        /// Common, so both the source side and the listener side read it.
        /// </summary>
        RecordingMode RecordingMode { get; set; }
    }
}
