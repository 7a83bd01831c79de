using System;

using drarono.ecucomm;
using drarono.data;

namespace drarono
{
	/// <summary>
	/// Push the entire ECU cache to the ECU. This is a 'hidden' feature that currently is
	/// available only through a hacked build. It does not do a test to see if values are
	/// valid!
	/// </summary>
	internal class PushAllThread : drarono.CommandThread
	{
		/// <summary>
		/// The whole cache goes out in this one call, and the result is always true.
		/// </summary>
		public override bool doGet(){ drarono.data.Environment.getECU().pushAllCache(); return true; }
		/// <summary>
		/// The remaining overrides do nothing; this command has no UI, data or loop stage.
		/// </summary>
		public override void doUIupdate(){}
		public override void pushData(){}
		public override bool getData(){ return true; }
		public override void Looping(){}
	}
}
