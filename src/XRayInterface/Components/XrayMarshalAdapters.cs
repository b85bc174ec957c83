/*
 * Wraps an event handler in a MarshalByRefObject so it can be handed across remoting boundaries by
 * reference. Create returns a new delegate bound to the shim's Complete, which forwards sender and
 * arguments unchanged to the wrapped handler.
 */
using System;

namespace Agilent.SA.InstInterfaces
{
	public class XRayEventShim : MarshalByRefObject
	{
		private EventHandler<XRayEventInfo> _completeEventHandler;

		public XRayEventShim(EventHandler<XRayEventInfo> ev)
		{
			this._completeEventHandler = ev;
		}

		public void Complete(object sender, XRayEventInfo args)
		{
			this._completeEventHandler(sender, args);
		}

		public static EventHandler<XRayEventInfo> Create(EventHandler<XRayEventInfo> ev)
		{
			XRayEventShim shim = new XRayEventShim(ev);
			return new EventHandler<XRayEventInfo>(shim.Complete);
		}
	}

	public class XRayEventShim2 : MarshalByRefObject
	{
		private EventHandler _completeEventHandler;

		public XRayEventShim2(EventHandler ev)
		{
			this._completeEventHandler = ev;
		}

		public void Complete(object sender, EventArgs args)
		{
			this._completeEventHandler(sender, args);
		}

		public static EventHandler Create(EventHandler ev)
		{
			XRayEventShim2 shim = new XRayEventShim2(ev);
			// The returned delegate targets the shim, so the shim stays alive as long as the
			// delegate is held.
			return new EventHandler(shim.Complete);
		}
	}
}
