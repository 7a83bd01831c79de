using System;
using System.Collections;
namespace drarono.data
{

	/**
	   Base class For calculation containing atoms 
	*/
	public abstract class CalcRoutine : ICloneable
	{

		protected float[][] allVals = null;



		public void reset() 
		{
			// The field is set before doPreloopReset runs, so subclass resets already see the new
			// data (or its absence).
			allVals = null;
			doPreloopReset();
		}



		public void reset( float[][] _allVals )
		{
			allVals = _allVals;
			doPreloopReset();
		}



		/**
		 * In 99.9% of cases, the next routine will use a local variable to store
		 * last value. Turns out, some routines can reference entire ranges of the
		 * downloaded data. For speed, this does not extract or copy the data, rather
		 * it relies on the array handed to reset.
		 */
		public virtual float nextLookAhead( int index ) 
		{
			// Reads straight from the array handed to reset(float[][]); after the no-argument
			// reset this field is null, so call it only once data has been supplied.
			return next( allVals[index] );
		}



		public abstract void setInfo( TOC toc, DisplayDesc desc );


		/**
		 * Clears out any additional stored values within (such that they get reinit
		 * from the newly polled data)
		 */
		protected abstract void doPreloopReset();


		/** @return The updated value given the new data 
		 */
		public abstract float next( float[] vals );


		public virtual int getPreferredMin()
		{
			return Int32.MinValue;
		}

		public virtual  int getPreferredMax()
		{
			return Int32.MaxValue;
		}

		public virtual  int getPreferredPrec()
		{
			return -1;
		}

		public virtual string getUnits()
		{
			return null;
		}

		public virtual bool hasPropertyEditPanels()
		{
			return false;
		}

		public virtual ArrayList getPropertyEditPanels()
		{
			return null;
		}

		public abstract string[] getReqLocs( int ecuid );


		public object Clone()
		{
			// MemberwiseClone is shallow: the clone shares the same allVals array as the original.
			return this.MemberwiseClone();
		}
	}
}
