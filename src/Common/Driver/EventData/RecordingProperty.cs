using System;

namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// A set of properties belonging to a recording
	/// </summary>
	[Serializable]
	public class RecordingProperty :	ICloneable
	{
		/// <summary>
		/// Gets/sets the host name at recording time
		/// </summary>
		public string HostName { get; private set; }

		/// <summary>
		/// Gets/sets the timestamp at recording
		/// </summary>
		public DateTime Recorded { get; private set; }

        /// <summary>
        /// Gets/sets the timestamp at saving
        /// </summary>
        public DateTime Saved { get; set; }

        /// <summary>
        /// Gets if server side bufferring
        /// </summary>
        public bool UseServerSideBuffer { get; private set; }

        /// <summary>
        /// If any data is changes since last save, this bit is set.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// User description.
        /// </summary>
        public string Description { get; set; }

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="recorded"></param>
        public RecordingProperty (string hostName, DateTime recorded, bool useServerSideBuffer)
		{
			this.HostName = hostName;
			this.Recorded = recorded;
            this.UseServerSideBuffer = useServerSideBuffer;
            // Saved stays at DateTime.MinValue until a save sets it. Dirty starts true, so a new
            // recording counts as unsaved.
            Saved = DateTime.MinValue;
            Dirty = true;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="recorded"></param>
        RecordingProperty(string hostName, DateTime recorded,
            bool useServerSideBuffer, DateTime saved, bool dirty)
        {
            // Clone is the only caller. This constructor keeps the given Saved and Dirty values,
            // where the public one would reset them.
            this.HostName = hostName;
            this.Recorded = recorded;
            this.UseServerSideBuffer = useServerSideBuffer;
            this.Saved = saved;
            this.Dirty = dirty;
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // Every member is a string, DateTime or bool, so this shallow copy leaves nothing
            // shared that could change. Description is not a constructor argument, so the
            // initializer copies it.
            return new RecordingProperty(HostName, Recorded, UseServerSideBuffer, Saved, Dirty) { Description = Description };
		}

		#endregion
	}
}
