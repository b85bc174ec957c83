/*
 * Checks the Clone methods of the event-info classes, the ToString text of the managed vector
 * types and their list, the two shim factories that turn a lambda into an event handler, and
 * RecordingProperty's starting values and Clone. Each test builds its objects directly and asserts
 * only on their public members, with no files involved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Agilent.SA.InstInterfaces;
using Xunit;

namespace XRayInterface.Tests
{
	public class EventAndVectorTests
	{
		[Fact]
		public void StateEventClone_DeepCopiesStates()
		{
			var inner = new Hashtable { { "name", "a" } };
			var shared = new object();
			var states = new Hashtable { { "inner", inner }, { "array", new[] { "x", "y" } }, { "other", shared } };
			var info = new Dictionary<string, object>();
			var original = new StateEventInfo(StateMachineState.OnSetup, info, states);

			// The changes made after cloning show how deep the copy goes. The nested Hashtable and
			// the array are copied, and the key added later is absent. A plain object and the info
			// dictionary stay shared by reference.
			var clone = (StateEventInfo)original.Clone();
			inner["name"] = "b";
			((string[])states["array"])[0] = "z";
			states["added"] = 1;

			Assert.Equal(StateMachineState.OnSetup, clone.StateMachineState);
			Assert.Equal("OnSetup", clone.Name);
			Assert.Same(info, clone.InfoTable);
			Assert.Equal("a", ((Hashtable)clone.States["inner"])["name"]);
			Assert.Equal(new[] { "x", "y" }, (string[])clone.States["array"]);
			Assert.False(clone.States.ContainsKey("added"));
			Assert.Same(shared, clone.States["other"]);
			// GetCloneHashtable returns null when given null.
			Assert.Null(XRayEventInfo.GetCloneHashtable(null));
		}

		[Fact]
		public void OtherEventClones_KeepTheirFields()
		{
			var info = new Dictionary<string, object>();
			var additional = new Dictionary<string, object>();
			var physics = new PhysicsEventInfo("p", info, PhysicsState.NewData, new byte[] { 1 })
			{
				RawData1 = new[] { 1.0 },
				RawData3 = new[] { 3 },
				ID = Guid.NewGuid()
			};

			var physicsClone = (PhysicsEventInfo)physics.Clone();
			var user = (UserEventInfo)new UserEventInfo("u", info).Clone();
			var bebop = (BebopEventInfo)new BebopEventInfo("b", info, BebopState.StartGo, additional).Clone();

			Assert.Equal("p", physicsClone.Name);
			Assert.Same(info, physicsClone.InfoTable);
			Assert.Equal(PhysicsState.NewData, physicsClone.PhysicsState);
			// The physics clone shares ResultArgs but copies RawData1 into a new array with equal
			// contents. RawData2 stays null because it was never set.
			Assert.Same(physics.ResultArgs, physicsClone.ResultArgs);
			Assert.Equal(physics.ID, physicsClone.ID);
			Assert.NotSame(physics.RawData1, physicsClone.RawData1);
			Assert.Equal(physics.RawData1, physicsClone.RawData1);
			Assert.Null(physicsClone.RawData2);
			Assert.Equal(physics.RawData3, physicsClone.RawData3);
			Assert.Equal("u", user.Name);
			Assert.Same(info, user.InfoTable);
			Assert.Equal("b", bebop.Name);
			Assert.Equal(BebopState.StartGo, bebop.BebopState);
			Assert.Same(additional, bebop.AdditionalInfo);
		}

		[Fact]
		public void ToString_DescribesListsAndVectors()
		{
			var vector = new XrayManagedVector<float[]>(new float[4], 4, 1, "real");
			var list = new XRayBebopVectorList();
			Assert.Equal("Empty", list.ToString());
			list.Add(vector);
			// An entry with null data still counts toward the list's ManagedVector[2] text.
			list.Add(new XrayManagedVector<float[]>(null, 0, 0, "complex"));

			Assert.Equal("ManagedVector[2]", list.ToString());
			// Data appears as element type and length, such as Single[4], or as null.
			Assert.Equal("ManagedVector,Data:Single[4],Length:4,DataStartIndex:1,Type:real", vector.ToString());
			Assert.Equal("ManagedVector,Data:null,Length:0,DataStartIndex:0,Type:complex", list[1].ToString());
			Assert.Equal("ManagedBitVector,Data:Boolean[8],Length:2,CodeWordLength:4",
				new XrayManagedBitVector<bool[]>(new bool[8], 2, 4).ToString());
			Assert.Equal("Managed2DVector,Data:Double[6],Length:6,Cols:3,DataStartIndex:0,Rows:2,Text:real",
				new XrayManaged2DVector<double[]>(new double[6], 6, 3, 0, 2, "real").ToString());
			Assert.Same(vector.Data, vector.InnerData);
		}

		[Fact]
		public void Shims_ForwardSenderAndArguments()
		{
			var args = new UserEventInfo("u", null);
			object seen = null, seen2 = null;
			// Each handler is invoked at once, and the sender and args must reach the lambda
			// unchanged.
			XRayEventShim.Create((s, e) => seen = Tuple.Create(s, e))(this, args);
			XRayEventShim2.Create((s, e) => seen2 = Tuple.Create(s, e))(this, args);

			Assert.Equal(Tuple.Create<object, XRayEventInfo>(this, args), seen);
			Assert.Equal(Tuple.Create<object, EventArgs>(this, args), seen2);
		}

		[Fact]
		public void RecordingProperty_StartsDirtyAndClonesAllItKeeps()
		{
			var recorded = new DateTime(2026, 12, 1, 8, 30, 0);
			var property = new RecordingProperty("bench", recorded, true);
			// A new property starts Dirty, with Saved at DateTime.MinValue until it is set.
			Assert.True(property.Dirty);
			Assert.Equal(DateTime.MinValue, property.Saved);

			property.Saved = recorded.AddHours(1);
			property.Dirty = false;
			property.Description = "bench run";
			// Clone must also carry the values set after construction: Saved, Dirty and
			// Description.
			var clone = (RecordingProperty)property.Clone();

			Assert.NotSame(property, clone);
			Assert.Equal("bench", clone.HostName);
			Assert.Equal(recorded, clone.Recorded);
			Assert.True(clone.UseServerSideBuffer);
			Assert.Equal(property.Saved, clone.Saved);
			Assert.False(clone.Dirty);
			Assert.Equal("bench run", clone.Description);
		}
	}
}
