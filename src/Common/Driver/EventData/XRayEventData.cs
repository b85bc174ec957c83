/*
 * Gathers fixed name strings into one static class. As consts, their values are compiled into each
 * caller, so changing one needs a rebuild of its users.
 */
namespace Agilent.SA.InstInterfaces
{
	public static class XRayNameStrings
	{
		public const string EVENT_INFO = "EventList";

		public const string RECORDING_PROPERTY = "RecordingProperty";
		public const string MediatorName = "MediatorName";
		public const string FacadeName = "FacadeName";

        public const string LteNumCarriers = "lteNumCarriers";
        public const string NumCarriers = "NumCarriers";
        public const string ComponentCarrier = "ComponentCarrier";
	}
}
