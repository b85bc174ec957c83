using System;

namespace Agilent.SA.InstInterfaces {
    /// <summary>
    /// A structure that stores SG setup
    /// </summary>
    [Serializable]
    public struct SgSetup
    {
        /// <summary>
        /// Gets/sets the SG model number
        /// </summary>
        public string ModelNo { get; set; }

        /// <summary>
        /// Gets/sets the SG SW version
        /// </summary>
        public string SwRevision { get; set; }

        /// <summary>
        /// List of SG options
        /// </summary>
        public string[] Option { get; set; }

        /// <summary>
        /// SG state file in byte
        /// </summary>
        public byte[] StateFile { get; set; }

        /// <summary>
        /// ARB file name
        /// </summary>
        public string ArbName { get; set; }

        /// <summary>
        /// ARB file path
        /// </summary>
        public string ArbPath { get; set; }

        /// <summary>
        /// Arb file in byte
        /// </summary>
        public byte[] ArbFile { get; set; }

        /// <summary>
        /// Time stamp of when the arb file was generated
        /// </summary>
        public System.DateTime DateTime { get; set; }

        /// <summary>
        /// Arb file description text
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// These are the values of IXRayEventNotifier.RecordingMode. Normal is first, so it is the
    /// default of an unset field. Reordering changes that default and each member's numeric value.
    /// </summary>
    public enum RecordingMode {
        Normal,
        ByteArray,
    }
}
