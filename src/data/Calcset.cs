using System;
using System.Collections;
using System.Text;
using drarono.event1;
using drarono.data.Calcroutines;

namespace drarono.data
{

	/**
	 * Central place that holds requested displaydesc items, clearing,
	 * adding, and collecting subsets of their results.
	 */
	public class Calcset : DatasetListener
	{
		// This class follows the singleton pattern.

		/** The singleton instance. */
		private static Calcset instance = null;

		/**
		 * Get the singleton <code>Calcset</code> instance, constructing
		 * it if necessary.
		 *
		 * @return the sole <code>Calcset</code> instance.
		 */
		public static Calcset getInstance()
		{
			// Created on first call. The constructor registers with Dataset, so this first call
			// also subscribes to dataset events.
			if ( instance != null )
				return instance;
			else
				return instance = new Calcset();
		}

		private DisplayDesc[] descs = null;
		private CalcRoutine[] calcs = null;
		private int ecuid = 0;

		/* Data blocks ready for viewing.	Each contains a notice that new data
		 * is available. */
		private ArrayList dataBlocks = new ArrayList();

		private ArrayList cloneList = new ArrayList();
		private ArrayList listenerList = new ArrayList();

		/* Reusable event object. */
		private CalcsetEvent blockEvent;




		/**
		 * Protected constructor for singleton instance.
		 */
		protected Calcset()
		{
			// Starting with empty arrays means callers never see null before a TOC arrives.
			descs = new DisplayDesc[0];
			calcs = new CalcRoutine[0];
			// Create an event object to be reused instead of creating new
			// ones every time we receive data. (We can do this because
			// CalcsetEvent won't be used outside the listeners.)
			blockEvent = new CalcsetEvent( this, (Datablock)null );
			Dataset.getInstance().addDatasetListener( this );
		}




		public bool hasData()
		{
			if ( dataBlocks.Count == 0 ) return false;
			return true;
		}



		/**
		 * Add a listener to receive calculation events.
		 */
		public void addCalcsetListener( CalcsetListener l )
		{
			// cloneList and listenerList always hold the same members, and the Contains check
			// keeps a listener from being added twice.
			if ( !cloneList.Contains( l ) )
			{
				cloneList.Add( l );
				listenerList.Add( l );
			}
		}



		/**
		 * Remove the given listener.
		 */
		public void removeCalcsetListener( CalcsetListener l )
		{
			cloneList.Remove( l );
			listenerList.Remove( l );
		}



		/**
		 * @return The currently configured DisplayDesc[].
		 */
		public DisplayDesc[] getDisplayDescs()
		{
			return descs;
		}



		/**
		 * @param name The name to find.
		 * @return true if the <code>DisplayDesc</code> is in this <code>Calcset</code>.
		 */
		public bool hasDisplayDesc( System.String name )
		{
			return indexOfDisplayDesc( name ) != -1;
		}



		/**
		 * @return the index of the named <code>DisplayDesc</code> in this
		 *         <code>Calcset</code>, or -1 if not found.
		 */
		public int indexOfDisplayDesc( System.String name )
		{
			DisplayDesc[] descs = getDisplayDescs();
			int index = -1;
			// The loop ends at the first match, so a repeated name reports its first index.
			for ( int i = 0; index == -1 && i < descs.Length; i++ )
			{
				if ( descs[i].getName().Equals( name ) )
					index = i;
			}
			return index;
		}



		/**
		 * Add a <code>DisplayDesc</code> to the working set.
		 *
		 * @param name The name of the DisplayDesc to add.
		 */
		public void addDisplayDescByName( System.String name )
		{
			// Adding a name that is already present does nothing.
			if ( hasDisplayDesc( name ) )
				return;
			// adjust the set of desired DisplayDescs
			_addDisplayDescByName( name );
		}



		/**
		 * Protected version of addDisplayDescByName, assuming no
		 * existing working DisplayDesc.
		 */
		protected void _addDisplayDescByName( System.String name )
		{
			DisplayDesc[] descs = getDisplayDescs();
			DisplayDesc desc = DisplayDesc.getDisplayDescByName( ecuid, name );
			// add the x desc
			DisplayDesc[] temp = new DisplayDesc[descs.Length + 1];

			// Existing entries are fetched again by name for the current ecuid instead of being
			// reused.
			for ( int i = 0; i < descs.Length; i++ )
				temp[i] = DisplayDesc.getDisplayDescByName( ecuid, descs[i].getName() );

			temp[descs.Length] = desc;
			setDisplayDescs( temp );
		}



		/**
		 * Remove a DisplayDesc from the working set.
		 *
		 * @param name The name of the DisplayDesc to remove.
		 */
		public void removeDisplayDescByName( System.String name )
		{
			int index = indexOfDisplayDesc( name );
			if ( index == -1 )
				return;
			_removeDisplayDescByIndex( index );
		}



		/**
		 * Protected version of removeDisplayDescByName with index
		 * already located.
		 */
		protected void _removeDisplayDescByIndex( int index )
		{
			DisplayDesc[] descs = getDisplayDescs();
			// remove the x desc
			DisplayDesc[] temp = new DisplayDesc[descs.Length - 1];
			// k advances only for kept entries, so temp is filled with no gap.
			for ( int i = 0, k = 0; i < descs.Length; i++ )
			{
				if ( i != index )
				{
					temp[k++] = DisplayDesc.getDisplayDescByName( ecuid, descs[i].getName() );
				}
			}
			setDisplayDescs( temp );
		}



		/**
		 * Toggle a DisplayDesc in and out of the working set.
		 *
		 * @param name The name of the DisplayDesc to toggle.
		 */
		public void toggleDisplayDescByName( System.String name )
		{
			int index = indexOfDisplayDesc( name );
			if ( index == -1 )
				_addDisplayDescByName( name );
			else
				_removeDisplayDescByIndex( index );
		}




		/**
		 * Set the working <CODE>DisplayDesc</CODE> set of this
		 * Calcset.
		 *
		 * @param _names The names of the DisplayDescs to use.
		 */
		public void setDisplayDescsByName( System.String[] _names )
		{
			setDisplayDescs( getDisplayDescsByName( _names ) );
		}




		public DisplayDesc[] getDisplayDescsByName( System.String[] _names )
		{
			ArrayList v = new ArrayList();
			for ( int i = 0; i < _names.Length; i++ )
			{
				DisplayDesc desc = DisplayDesc.getDisplayDescByName( ecuid, _names[i] );
				// Names that don't resolve for this ecuid are dropped without notice.
				if ( desc != null )
					v.Add( desc );
			}

			DisplayDesc[] temp = new DisplayDesc[v.Count];
			v.CopyTo( temp );
			return temp;
		}




		/**
		 * Set the working <CODE>DisplayDesc</CODE> set of this
		 * Calcset.
		 *
		 * @param _descs The new DisplayDesc[] to use.
		 */
		public void setDisplayDescs( DisplayDesc[] _descs )
		{
			// A null array keeps the current set but still recomputes all blocks and fires the
			// reset events.
			if ( _descs != null )
			{
				freeDescs();
				_setDisplayDescs( _descs, true );
			}
			updateAllDataBlocks();
		}




		public void updateAllDataBlocks()
		{
			// Blocks are recomputed before the events, and DESCS_RESET always precedes DATA_RESET.
			dataBlocks.Clear();
			copyDatasetBlocks();

			fireCalcsetEvent( CalcsetEvent.DESCS_RESET );
			fireCalcsetEvent( CalcsetEvent.DATA_RESET );
		}




		/**
		 * Protected version for use within the class
		 */
		private void _setDisplayDescs( DisplayDesc[] _descs, bool setDefault )
		{
			TOC toc = Dataset.getInstance().getTOCnull();

			// With no TOC both arrays are emptied and the stored default string stays untouched.
			if ( toc == null )
			{
				// not connected yet
				descs = new DisplayDesc[0];
				calcs = new CalcRoutine[0];
			}
			else
			{
				// sort the descs into supported and not
				ArrayList descsV = new ArrayList( _descs.Length );
				ArrayList calcsV = new ArrayList( _descs.Length );
				StringBuilder sb = new StringBuilder();
				for ( int i = 0; i < _descs.Length; i++ )
				{
					// The default string lists every requested name, including those about to be
					// disabled.
					if ( i > 0 ) sb.Append( ',' );
					sb.Append( _descs[i].getName() );

					DisplayDesc desc = new DisplayDesc( _descs[i] );
					CalcRoutine calc = null;

					// Unsupported entries are kept, disabled and given a DummyCalc, so descs and
					// calcs stay index-aligned.
					if ( !_descs[i].canCalculate( toc ) )
					{
						calc = new DummyCalc();
						desc.setEnabled( false );
					}
					else
					{
						calc = desc.getCalcRoutine();
						if ( toc != null )
						{
							calc.setInfo( toc, desc );
							calc.reset();
						}
					}

					descsV.Add( desc );
					calcsV.Add( calc );
				}

				descs = new DisplayDesc[descsV.Count];
				calcs = new CalcRoutine[calcsV.Count];
				descsV.CopyTo( descs );
				calcsV.CopyTo( calcs );
				descsV.Clear();
				calcsV.Clear();


				// make it the default
				if ( setDefault )
					Environment.setDefaultCalcsetString( sb.ToString() );
			}
		}



		private void freeDescs()
		{
			if ( descs == null ) return;
			for ( int i = 0; i < descs.Length; i++ )
			{
				descs[i] = null;
				calcs[i] = null;
			}
			descs = null;
			calcs = null;
		}




		// implements DatasetListener
		// DatasetEvents -> CalcsetEvents
		public void datasetChanged( DatasetEvent evnt )
		{
			switch ( evnt.getID() )
			{
				case 1:
					fireCalcsetEvent( CalcsetEvent.DATA_STARTED );
					break;
				case 2:
					fireCalcsetEvent( CalcsetEvent.DATA_STOPPED );
					break;
				case DatasetEvent.TYPE_FILENAME_CHANGED:
					fireCalcsetEvent( CalcsetEvent.DATA_LOADED );
					break;
				case 4:
					fireCalcsetEvent( CalcsetEvent.DATA_CONTINUED );
					break;
				case DatasetEvent.TYPE_TOC_CHANGED:
					handleTOCReset( evnt );
					break;
				case DatasetEvent.TYPE_DATA_CHANGED:
					handleDataReset( evnt );
					break;
				case DatasetEvent.TYPE_DATA_RECEIVED:
					handleDataReceived( evnt );
					break;
			}
		}




		/**
		 * Calculates user defaults
		 */
		private DisplayDesc[] getDefaultDescs()
		{
			DisplayDesc[] descs = null;
			System.String setNames = Environment.getDefaultCalcsetString();
			// Commas come back as symbol tokens and are skipped, along with empty values, until
			// EOF.
			StringTokenizer tokenizer = new StringTokenizer( setNames );
			tokenizer.SymbolChars = new Char[] { ',' };
			ArrayList v = new ArrayList();
			Token t;
			do
			{
				t = tokenizer.Next();
				if ( t.Kind != TokenKind.Symbol && t.Value != string.Empty )
					v.Add( t.Value );
			}
			while ( t.Kind != TokenKind.EOF );

			String[] names = (String[])v.ToArray( typeof( System.String ) );
			descs = getDisplayDescsByName( names );
			return descs;
		}



		/**
		 * Chooses defaults, called on startup
		 */
		public void useDefaultDescs()
		{
			TOC toc = Dataset.getInstance().getTOCnull();
			// ecuid must be set before getDefaultDescs, because name lookups depend on it.
			if ( toc != null ) ecuid = toc.getECUID();
			DisplayDesc[] defDescs = getDefaultDescs();
			if ( defDescs != null )
			{
				freeDescs();
				_setDisplayDescs( defDescs, false );
			}
		}




		// if the TOC changes, we've got some work to do:
		// - discard old DisplayDescs
		// - free memory
		// - notify CalcsetListeners
		private void handleTOCReset( DatasetEvent evnt )
		{
			TOC toc = Dataset.getInstance().getTOCnull();
			if ( toc != null ) ecuid = toc.getECUID();
			// This replaces descs with the user defaults, so the loop below works on that set.
			useDefaultDescs();

			// replace our current desired DisplayDescs
			// with clones that have the appropriate CalcRoutines
			ArrayList dtmp = new ArrayList();
			ArrayList ctmp = new ArrayList();

			for ( int i = 0; i < descs.Length; i++ )
			{
				if ( toc != null && descs[i].canCalculate( toc ) )
				{
					calcs[i].setInfo( toc, descs[i] );
					calcs[i].reset();
				}
				else
				{
					descs[i].setEnabled( false );
					calcs[i] = new DummyCalc();
				}


				dtmp.Add( descs[i] );
				ctmp.Add( calcs[i] );
			}

			descs = new DisplayDesc[dtmp.Count];
			dtmp.CopyTo( descs );
			calcs = new CalcRoutine[ctmp.Count];
			ctmp.CopyTo( calcs );


			// nobody cares about old data..
			dataBlocks.Clear();


			// let CalcsetListeners know
			fireCalcsetEvent( CalcsetEvent.DESCS_RESET );
		}




		/**
		 * Datasaver told us its cleared the Dataset of old stuff, so
		 * we'll start over with old stuff.
		 */
		private void handleDataReset( DatasetEvent evnt )
		{
			copyDatasetBlocks();
			fireCalcsetEvent( CalcsetEvent.DATASET_RESET );
		}




		/**
		 * Update the distributed CalcRoutines with an interval of new data,
		 * construct a new Datablock from the new calulcated value, store it,
		 * and notify the CalcsetListeners.
		 */
		private void handleDataReceived( DatasetEvent evnt )
		{
			// transform
			Datablock block = convertDatasetBlock( evnt.getDatablock() );
			// store
			dataBlocks.Add( block );
			// notify
			blockEvent.setDatablock( block );
			fireCalcsetChanged( blockEvent );
		}




		/**
		 * populate the multi-dim array of input data
		 * call CalcRoutine reset methods
		 * populate local Datablocks with CalcRoutine results
		 * (startup)
		 */
		private void copyDatasetBlocks()
		{
			// Holding the Dataset lock stops the block list from changing while all values are
			// copied and processed.
			lock ( Dataset.getInstance() )
			{
				ArrayList dset = Dataset.getInstance().getDatablocks();
				int count = dset.Count;
				float[][] allVals = new float[count][];
				for ( int i = 0; i < count; i++ )
				{
					Datablock block = (Datablock)dset[i];
					allVals[i] = (float[])block.getValues();
				}

				dataBlocks.Clear();
				dataBlocks.Capacity = count;

				// Every routine must get the full array before any block is converted, because
				// nextLookAhead reads rows from it.
				for ( int i = 0; i < calcs.Length; i++ ) calcs[i].reset( allVals );
				for ( int i = 0; i < count; i++ )
				{
					Datablock block = (Datablock)dset[i];
					Datablock processed = convertDatasetBlock( block, i );
					dataBlocks.Add( processed );
				}
			}
		}



		/**
		 * Convenience method.
		 */
		private Datablock convertDatasetBlock( Datablock block )
		{
			// -1 selects next on the raw values, for live data with no stored history.
			return convertDatasetBlock( block, -1 );
		}



		/**
		 * Run the CalcRoutines on the given Datablock.
		 * This simply populates an array with calculated values from the
		 * CalcRoutines, which has an element corresponding to each
		 * CalcRoutine (plus 1).  That is, the ith element of
		 * output corresponds to the (i-1)th CalcRoutine.
		 * The first element of output corresponds to the value forwarded
		 * from the input Datablock.  This allows us to use the same index
		 * to look at a chart value that we use for the DisplayDescs list,
		 * and so forth.
		 */
		private Datablock convertDatasetBlock( Datablock block, int index )
		{
			Datablock processed;
			if ( block.getType() == Datablock.DATA )
			{
				float[] vals = new float[calcs.Length + 1];
				float[] raw = block.getValues();
				vals[0] = raw[0];
				for ( int i = 0; i < calcs.Length; i++ )
				{
					// With an index, each routine reads from the array it was reset with rather
					// than from raw.
					if ( index == -1 )
						vals[i + 1] = calcs[i].next( raw );
					else
						vals[i + 1] = calcs[i].nextLookAhead( index );
				}
				processed = new Datablock( vals );
			}
			else
			{
				// passthru mark data
				processed = new Datablock( block.getMarkText() );
			}

			return processed;
		}




		public ArrayList getDatablocks()
		{
			return dataBlocks;
		}




		/**
		 * Notify CalcsetListeners.
		 */
		protected void fireCalcsetEvent( int id )
		{
			// Unlike blockEvent, a new event is created for each notice.
			fireCalcsetChanged( new CalcsetEvent( this, id ) );
		}



		/**
		 * Notify CalcsetListeners.
		 */
		protected void fireCalcsetChanged( CalcsetEvent e )
		{
			// Listeners are called in the order they were added.
			for ( int i = 0; i < listenerList.Count; i++ )
			{
				((CalcsetListener)listenerList[i]).calcsetChanged( e );
			}
		}
	}

	// class
}
// namespace
