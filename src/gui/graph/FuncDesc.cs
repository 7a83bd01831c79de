namespace drarono.gui.graph
{
	/// <summary>
	///  Describes a function for plotting on a graph.  Extend this class to add specific
	///  descriptors for any function.
	/// </summary>
	public class FuncDesc
	{
		internal int ind;
		/// <summary>
		/// Defaults give a 0 to 1 range at zero decimals, shown until Displayed is cleared. Min,
		/// Max and Prec can only be set and are not checked against each other.
		/// </summary>
		internal float min = 0.0f;
		internal float max = 1.0f;
		internal int prec = 0;

		internal bool displayed = true;

		/// <summary>
		///  Builds this description.
		/// </summary>
		public FuncDesc(int _ind)
		{
			ind = _ind;
		}

		/// <summary>
		/// Sets the min value of the function
		/// </summary>
		public virtual float Min
		{
			set
			{
				min = value;
			}
		}

		/// <summary>
		/// Sets the max value of the function
		/// </summary>
		public virtual float Max
		{
			set
			{
				max = value;
			}
		}

		/// <summary>
		/// Sets the precision of the function when printing
		/// </summary>
		public virtual int Prec
		{
			set
			{
				prec = value;
			}
		}

		/// <summary>
		///  Determines if this function is being displayed.
		/// </summary>
		public virtual bool Displayed
		{
			get
			{
				return displayed;
			}
			set
			{
				displayed = value;
			}
		}
	}
}
