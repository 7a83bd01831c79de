/*
 * Holds one record of the stream: a DATA block with a value array whose element 0 is the
 * timestamp, or a MARK block holding only text. The constructor used decides which.
 */
using System;

namespace drarono.data
{

	/**
	  Stores related data
	*/
	public class Datablock
	{
		public static int DATA = 1;
		public static int MARK = 2;

		private int type;

		private System.String markText;
		private float timeStamp;
		private float[] vals;



		public Datablock( float[] _vals )
		{
			vals = _vals;
			type = DATA;
		}



		public int getType()
		{
			return type;
		}



		public Datablock( System.String _text )
		{
			markText = _text;
			type = MARK;
		}



		/// <summary>
		/// Only DATA blocks have vals, so on a MARK block this dereferences null and throws.
		/// </summary>
		public float getTimestamp()
		{
			return vals[0];
		}



		public void setTimestamp( float val )
		{
			vals[0] = val;
		}



		public float[] getValues()
		{
			return vals;
		}



		public System.String getMarkText()
		{
			return markText;
		}


	} // class
} // namespace
