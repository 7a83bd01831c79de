using System;
namespace drarono.data.Calcroutines
{
	
	public class RawCalc:CalcRoutine
	{
		internal int ecuids = 0;
		internal System.String[] reqLocs = new System.String[1];
		internal int myIndx;
		
		//Holds the names of the data to sample.Initiallized in the constructor.
		//Do not change in any other method or the code may break.

		public RawCalc(System.String _addrName)
		{
			reqLocs[0] = _addrName;
		}
		
		public override void  setInfo(TOC toc, DisplayDesc desc)
		{
			myIndx = toc.indexOf(desc.getName());
			if (myIndx == - 1)
			{
				System.Console.WriteLine(desc.getName() + " not present!");
				myIndx = 0;
			}
		}
		
		protected override void  doPreloopReset()
		{
		}
		
		public override float next(float[] vals)
		{
			return vals[myIndx];
		}
		
		public override System.String[] getReqLocs(int ecuid)
		{
			// Returns null unless every bit of the requested ecuid was added through addECUID.
			// While ecuids is still 0, only ecuid 0 gets the locations.
			if ((ecuids & ecuid) != ecuid)
				return null;
			
			return reqLocs;
		}
		
		public virtual void  addECUID(int id)
		{
			ecuids |= id;
		}
	}
}
