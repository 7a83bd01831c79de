namespace drarono.data.Calcroutines
{
	public class RunningAverage
	{
		internal float initial;
		internal float total;
		
		//Tracks the next entry in arr such that if is at length, it resets to 0.
		internal int index;
		internal int depth;
		internal float floatDepth;
		
		//Holds the 'n' verisions of the forst most channel.
		internal float[] vals;
		
		//Detects when we have a full array.
		internal bool haveFull;
		
		public RunningAverage(int _depth)
		{
			depth = _depth;
			floatDepth = depth;
			initial = 0;
			vals = new float[_depth];
		}
		
		public RunningAverage(int _depth, float _initial)
		{
			depth = _depth;
			floatDepth = depth;
			initial = _initial;
			vals = new float[_depth];
			reset();
		}
		
		public virtual void  reset()
		{
			index = 0;
			haveFull = false;
			total = 0;
		}
		
		public virtual float next(float val)
		{
			float ret = initial;
			
			// Subtract the value being overwritten so total stays the sum of the window.
			if (haveFull)
				total -= vals[index];
			
			vals[index] = val;
			total += val;
			index = (index + 1) % depth;
			
			// Returns initial until a full window has been seen; with depth 3, calls 1-3 return
			// initial and call 4 first returns the mean of the last three.
			if (haveFull)
				ret = total / floatDepth;
			else if (index == 0)
				haveFull = true;
			
			return ret;
		}
	}
}
