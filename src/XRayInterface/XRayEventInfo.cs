using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters;
using System.Security.Permissions;
using System.Diagnostics;
namespace Agilent.SA.InstInterfaces
{
	/// <summary>
	/// Base msgdata class. XRay uses it to transfer event information
	/// </summary>
	[Serializable()]
	public abstract class XRayEventInfo : EventArgs, ICloneable
	{
		/// <summary>
		/// event name
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// event timestamp
		/// </summary>
		public DateTime DateTime
		{
			get;
			private set;
		}

		/// <summary>
		/// The Clone overrides in this file pass this table on, so clones share it with the
		/// original.
		/// </summary>
		public Dictionary<string, object> InfoTable
		{
			get;
			private set;
		}

		/// <summary>
		/// construct function
		/// </summary>
		/// <param name="name">event name</param>
		/// <param name="infoTable"></param>
		public XRayEventInfo(string name, Dictionary<string, object> infoTable)
		{
			this.Name = name;
			this.InfoTable = infoTable;
			// This is set at construction in local time. Clones built through the constructors get
			// the time of cloning, not the original event time.
			this.DateTime = System.DateTime.Now;
		}

		/// <summary>
		/// Clone data
		/// </summary>
		/// <returns>Cloned undo value</returns>
		public virtual object Clone()
		{
			// The base returns null, and each derived type supplies its own copy.
			return null;
		}

		/// <summary>
		/// This starts from a shallow copy, then replaces strings, arrays and nested Hashtables
		/// with copies. Other reference values stay shared with the original, and null values are
		/// kept as they are.
		/// </summary>
		public static Hashtable GetCloneHashtable(Hashtable original)
		{
			if (original == null)
				return null;

			Hashtable clone = (Hashtable)original.Clone();
			foreach (DictionaryEntry o in original)
			{
				object value = GetCloneObject(o.Value);
				if (value != null) clone[o.Key] = value;
			}
			return clone;
		}

		static object GetCloneObject(object original)
		{
			object clone = null;
			if (original is string)
			{
				// string.Copy gives a distinct instance rather than the shared reference.
				clone = string.Copy(original as string);
			}
			else if (original is Array)
			{
				clone = GetCloneArray(original as Array);
			}
			else if (original is Hashtable)
			{
				// recursively clone Hashtable (Hashtable may contain Hashtable as a child)
				clone = GetCloneHashtable(original as Hashtable);
			}
			return clone;
		}

		static Array GetCloneArray(Array original)
		{
			// Array.Clone is shallow. Elements that are strings, arrays or Hashtables are then
			// copied recursively, and other elements stay shared.
			Array clone = (Array)original.Clone();
			int len = original.Length;
			Debug.Assert(len == clone.Length, "Loss of data length while cloning");
			if (len > 0)
			{
				for (int i = 0; i < len; i++)
				{
					object value = GetCloneObject(original.GetValue(i));
					if (value != null) clone.SetValue(value, i);
				}
			}
			return clone;
		}
	}

	[Serializable()]
	public class StateEventInfo : XRayEventInfo
	{
		/// <summary>
		/// state machine state when event occurs
		/// </summary>
		public StateMachineState StateMachineState
		{
			get;
			private set;
		}

		/// <summary>
		/// State table that contains all state info
		/// </summary>
		public Hashtable States
		{
			get;
			set;
		}

		/// <summary>
		/// construct function
		/// </summary>
		/// <param name="stateMachineState">state machine state when event occurs</param>
		/// <param name="infoTable"></param>
		/// <param name="states">State table that contains all state info</param>
		public StateEventInfo(StateMachineState stateMachineState, Dictionary<string, object> infoTable, Hashtable states)
			: base(stateMachineState.ToString(), infoTable)
		{
			this.StateMachineState = stateMachineState;
			this.States = states;
		}

		/// <summary>
		/// Clone data
		/// </summary>
		/// <returns>Cloned undo value</returns>
		public override object Clone()
		{
			// States is copied by GetCloneHashtable, while InfoTable is shared. Name is rebuilt
			// from StateMachineState.ToString().
			return new StateEventInfo(this.StateMachineState, this.InfoTable, GetCloneHashtable(this.States));
		}
	}

	/// <summary>
	/// Event type class for physics event transfer
	/// </summary>
	[Serializable()]
	public class PhysicsEventInfo : XRayEventInfo
	{
		/// <summary>
		/// physics state when event occurs
		/// </summary>
		public PhysicsState PhysicsState
		{
			get;
			private set;
		}

		/// <summary>
		/// transfer minmum time info
		/// </summary>
		public byte[] ResultArgs
		{
			get;
			private set;
		}

		/// <summary>
		/// raw data 1
		/// </summary>
		public Array RawData1 { get; set; }

		/// <summary>
		/// raw data 2
		/// </summary>
		public Array RawData2 { get; set; }

		/// <summary>
		/// raw data 3
		/// </summary>
		public Array RawData3 { get; set; }

		/// <summary>
		/// action id
		/// </summary>
		public Guid ID { get; set; }

		/// <summary>
		/// construct function
		/// </summary>
		/// <param name="physicsState">physics state when event occurs</param>
		/// <param name="resultArgs">physics result args when event occurs</param> 
		/// <param name="name">event name</param> 
		/// <param name="infoTable"></param>
		public PhysicsEventInfo(string name, Dictionary<string, object> infoTable,
			PhysicsState physicsState, byte[] resultArgs)
			: base(name, infoTable)
		{
			this.PhysicsState = physicsState;
			this.ResultArgs = resultArgs;
		}

		/// <summary>
		/// Clone data
		/// </summary>
		/// <returns>Cloned undo value</returns>
		public override object Clone()
		{
			PhysicsEventInfo eInfo = new PhysicsEventInfo(this.Name, this.InfoTable,
				this.PhysicsState, this.ResultArgs);

			// Each raw array is copied shallowly. ResultArgs and InfoTable stay shared with the
			// original.
			if (RawData1 != null) eInfo.RawData1 = (Array)RawData1.Clone();
			if (RawData2 != null) eInfo.RawData2 = (Array)RawData2.Clone();
			if (RawData3 != null) eInfo.RawData3 = (Array)RawData3.Clone();
			eInfo.ID = ID;
			return eInfo;
		}
	}

	/// <summary>
	/// Event type class for recording user interaction
	/// </summary>
	[Serializable()]
	public class UserEventInfo : XRayEventInfo
	{
		/// <summary>
		/// construct function
		/// </summary>
		/// <param name="name">event name</param> 
		/// <param name="infoTable"></param>
		public UserEventInfo(string name, Dictionary<string, object> infoTable)
			: base(name, infoTable)
		{
		}

		/// <summary>
		/// Clone data
		/// </summary>
		/// <returns>Cloned undo value</returns>
		public override object Clone()
		{
			// The new event shares InfoTable with the original.
			return new UserEventInfo(this.Name, this.InfoTable);
		}
	}

	[Serializable()]
	public class BebopEventInfo : XRayEventInfo
	{
		/// <summary>
		/// bebop state
		/// </summary>
		public BebopState BebopState
		{
			get;
			private set;
		}

		public Dictionary<string, object> AdditionalInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// construct function
		/// </summary>
		/// <param name="name">event name</param>
		/// <param name="infoTable"></param>
		public BebopEventInfo(string name, Dictionary<string, object> infoTable, BebopState state, Dictionary<string, object> additionalInfo)
			: base(name, infoTable)
		{
			this.BebopState = state;
			this.AdditionalInfo = additionalInfo;
		}

		/// <summary>
		/// Clone data
		/// </summary>
		/// <returns>Cloned undo value</returns>
		public override object Clone()
		{
			// InfoTable and AdditionalInfo are both shared, not copied.
			return new BebopEventInfo(this.Name, this.InfoTable, this.BebopState, this.AdditionalInfo);
		}
	}
}
