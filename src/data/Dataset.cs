using System;
using System.Collections;
using System.IO;
using drarono.ecucomm;
using drarono.event1;
namespace drarono.data
{
	/// <summary>
	/// Description of Dataset.
	/// </summary>
	public class Dataset : ECUCmdInputStreamListener, ECUListener
	{
		private static Dataset instance			= null;
		private static int PRE_ZERO_WAIT		= 0;
		private static int ZERO_WAIT			= 1;
		private static int WRITE_DATA			= 2;
		private static int BlockBuffSize		= 50;
	    private int writeState					= PRE_ZERO_WAIT;
	    private bool dumpAll					= false;
	    private bool thresholdHit				= false;
	    private float maxSpeed					= 0;
	    private int blocksLessThanMaxSpeed		= 0;
	    private Datablock[] blockBuff			= null;
	    private int blockBuffStartInd			= 0;
	    private int blockBuffStopInd			= 0;
	    private CalcRoutine captureSpeedCalc	= null;
		private static int LATEST_VERSION_IND	= 6;
	    private static int magicNum				= 270731304;
	    private static int DATABLOCK_TAG		= 85;
	    private static int MARK_TAG				= 170;
	    private int versionInd					= LATEST_VERSION_IND;
	    private Stream captureOS				= null;
	    private BinaryWriter captureOSS			= null;
	    private int sourceSerialNum				= 65535;
	    private int sourceECUID					= 0;
	    private bool hasBeenRPMSmoothed			= false;
	    private bool hasBeenRPMNormalized		= false;
	    private bool hasBeenTimeNormalized 		= false;
	    private string filename					= null;
	    private string name;
	    private string comment;
	    private long createTime;
	    private TOC toc							= null;
	    private ECULocation[] toclocs			= null;
	    private bool haveECUTOC					= false;
	    private TOC baseTOC						= null;
	    private TOC extraTOC					= null;
	    private ArrayList dataBlocks			= new ArrayList();
	    private int lastBlockClock				= 0;
	    private float totalBlockTime			= 0;
	    private DatasetEvent blockEvent;
	    private bool firstBlock;
	    private ArrayList cloneList				= new ArrayList();	// for synchronized insert/remove
	    private ArrayList listenerList		    = new ArrayList(); 	// for iteration
	    public static Dataset getInstance()
	    {
	    	if( instance != null )
	    		return instance;

	    	return instance = new Dataset();
	    }

	    public void addDatasetListener(DatasetListener l)
	    {
	    	// The cloneList check makes sure a listener is added only once, and both lists are
	    	// kept in step. Events fire in the order listeners were added.
	    	if( !cloneList.Contains(l) )
	    	{
	    		cloneList.Add(l);
	    		listenerList.Add(l);
	    	}
	    }

	    public void removeDatasetListener(DatasetListener l)
	    {
	    	cloneList.Remove(l);
	    	listenerList.Remove(l);
	    }

	    /** get this Dataset's TOC.  The first time this is called
	    after a new data source is assigned, the ECU will be read
	    for its TOC and will be probed to set up the TOC.
	    @return this Dataset's TOC */
	    public TOC getTOC()
	    {
	    	lock( this ) {
		    	if( toc == null )
		    		readECUTOC();
		    	return toc;
		    }
	    }

	    /** Get the TOC that was read from the ECU.  If a TOC has not
	    been loaded from disk since the last time we connected to
	    an ECU, the ECU will be read for its TOC and probed to generate a TOC.
	    @return a TOC generated from what was read from the ECU. */
	    public TOC getECUTOC()
	    {
	    	lock( this ) {
		    	if( toc == null || !haveECUTOC )
		    		readECUTOC();
		    	return toc;
	    	}
	    }

	    /** Get the toc without reading the ECU if it isn't set.
	    @return toc, which may be null. */
	    public TOC getTOCnull()
	    {
	    	return toc;
	    }

		/** get a TOC for the ECU's base TOC.  The table addreses are fetched from the ECU.
	    @return a TOC of the ECU's base table. */
		public TOC getECUBaseTOC()
		{
	    	lock( this ) {
				ECU ecu = Environment.getECU();
				ArrayList tableAddrs = ecu.getBase();
				return genTOC(ecu.getECUID(true), tableAddrs, false, false);
			}
		}

		/** get a TOC for the ECU's extra TOC.  The table addreses are fetched from the ECU.
	    @return a TOC of the ECU's extra table. */
		public TOC getECUExtraTOC()
		{
	    	lock( this ) {
				ECU ecu = Environment.getECU();
				ArrayList tableAddrs = ecu.getTable();
				return genTOC(ecu.getECUID(true), tableAddrs, false, false);
			}
		}

		/** Set an extra TOC.
		@param tmpBaseTOC	TOC to use for the base.
		@param tmpExtraTOC	TOC to use for the extra. */
	    public void setECUExtraTOC(TOC tmpBaseTOC, TOC tmpExtraTOC)
	    {
	    	lock( this ) {
				// write a clean extra to the ECU
				TOC stripTOC = new TOC(tmpExtraTOC);
				stripTOC.stripToReal();
				ArrayList tableAddrs = createAddrsFromTOC(stripTOC);
				ECU ecu = Environment.getECU();
				ecu.setTable(tableAddrs);
				// If no TOC was read from the ECU, or data is present, the current toc is left
				// alone and only marked stale, so the next getECUTOC reads the ECU again.
				// Otherwise toc is rebuilt from the given base and the new extra addresses.
				if( !haveECUTOC || hasData() ) {	// is extraTOC
					haveECUTOC = false;			// now set
				} else {
					ArrayList baseAddrs = createAddrsFromTOC(tmpBaseTOC);
					setNewTOC(tmpExtraTOC.getECUID(), baseAddrs, tableAddrs, false, true );
				}
			}
	    }

	    /** Get the serial number of the ECU on which this Dataset
	    was generated.
	    @return the ECU's serial number */
	    public int getSourceSerialNum()
	    {
			return sourceSerialNum;
	    }

	    /** Get the ECU ID of the ECU on which this Dataset was generated.
	    @return the ECU's ID */
	    public int getSourceECUID()
	    {
			return sourceECUID;
	    }

	    /** Does this Dataset have datablocks? */
	    public bool hasData()
	    {
	    	if( dataBlocks.Count == 0 )
	    		return false;
	    	return true;
	    }

	    /** Get the total time of this Dataset.
	    the total time is equal to the duration from the target
	    datablock's timestamp to the last datablock's timestamp.
	    @return the total time, in ms, from the start of
	    the first datablock to the end of the last datablock. */
	    private float getTotalTime()
	    {
	    	return totalBlockTime;
	    }

	    /** Get a copy of the vector of datablocks.
	    @return the vector of datablocks */
	    public ArrayList getDatablocks()
	    {
	    	return dataBlocks;
	    }

	    public void removeDatablocks(int startX, int stopX)
	    {
	    	_removeDatablocks(startX, stopX);
	    	fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
	    }

	    /// <summary>
	    /// Removes startX..stopX inclusive by deleting at startX repeatedly, with stopX -1 meaning
	    /// through the end. A startX past the end removes nothing.
	    /// </summary>
	    private void _removeDatablocks(int startX, int stopX)
	    {
			ArrayList datablocks = getDatablocks();
			if( stopX == -1 )	// if we select 'All', we get 0 to -1!!!
				stopX = datablocks.Count - 1;
			if( startX < datablocks.Count ) {
				for(int i=startX; i <= stopX; i++)
					datablocks.RemoveAt(startX);
			}
			// I say a camera close-up on [the] damn timestamps would be nice.
			if( startX == 0 ) {
				// When the head is cut, timestamps are rebased so the first is 0, as normalizeTime
				// needs. For example, 100, 150, 200 become 0, 50, 100.
				float firstTime = 0;
				bool haveFirstTime = false;
				for(int i=0; i < datablocks.Count; i++) {
					Datablock block = (Datablock)datablocks[i];
					if( !haveFirstTime ) {
						firstTime = block.getTimestamp();
						haveFirstTime = true;
					}
					block.setTimestamp(block.getTimestamp() - firstTime);
				}
			}
	    }

	    /** Save the current filedata to the current
	    filename. Filename must not be null. */
	    public void save()
	    {
	    	lock( this ) {
	    		saveAs( getFilename() );
			}
	    }

		/** Save the datablocks to a file.
	    @param _filename the file to save the Dataset to */
	    public void saveAs(string _filename)
	    {
	    	lock( this ) {
				FileStream fos = new FileStream(_filename, FileMode.Create);
				BinaryWriter oss = new BinaryWriter(fos);
				try {
					writeHeader(oss);
					writeData(oss);
				}
				finally {
					oss.Close();
					fos.Close();
				}
		    	setFilename(_filename);
			}
	    }

	    /** Load a Dataset from a file.
	    @param _filename the file to load the Dataset from */
	    public void load(string _filename)
	    {
	    	lock( this ) {
				FileStream fis = new FileStream(_filename, FileMode.Open);
				BinaryReader iss = new BinaryReader(fis);
				try {
					clearDatablocks();
					ECU ecu = Environment.getECU();
					ecu.resetLoadedData();
					readHeader(iss);
					readData(iss);
				}
				finally {
					fis.Close();
					iss.Close();
				}

		    	setFilename(_filename);
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
	    	}
	    }

	    /** Write the header of the Dataset, which currently
	    consists of the ECU TOC. */
	    protected void writeHeader(BinaryWriter os)
	    {
	    	// Header layout, all big-endian: magic, version, serial, ECU ID, name, comment,
	    	// createTime as a double, TOC, datalog props, a reserved int count, then the ECU raw
	    	// tables. readHeader must read in this same order.
	    	lock( this ) {
				os.Write(ConvertEndianInt(magicNum));
				os.Write(ConvertEndianInt(versionInd));
				os.Write(ConvertEndianInt(sourceSerialNum));
				// An ECU ID of 0 is replaced before writing, with the value readHeader assumes for
				// files too old to hold an ID.
				if( sourceECUID == 0 )
					sourceECUID = Environment.ECUID_DSM_2G;
				os.Write(ConvertEndianInt(sourceECUID));
				WriteUTF(name, os);
				WriteUTF(comment, os);
				os.Write(ConvertEndianDouble(createTime));

				// write the TOC
				writeTOC(os);

				CalcProps.writeDatalogProps(os);

				// leave room for the thing to come!
				os.Write(0);	// int for count.

				// write the raw tables.
				ECU ecu = Environment.getECU();
				ecu.writeData(os);
			}
	    }

	    protected void readHeader(BinaryReader reader)
	    {
	    	lock( this ) {
				int magicTest = ConvertEndianInt(reader.ReadInt32());
				if( magicTest != magicNum ) {
					throw new Exception("Not a DSMLink data file!");
				}
				int fileVers = ConvertEndianInt(reader.ReadInt32());
				if( fileVers > LATEST_VERSION_IND ) {
					throw new Exception("Unsupported file version!");
				}
				versionInd = fileVers;

				ECU ecu = Environment.getECU();
				// Fields depend on the file version: serial from 3, raw tables from 4, ECU ID from
				// 5, datalog props from 6. Files newer than LATEST_VERSION_IND were refused above.
				if( versionInd > 2 )
					sourceSerialNum = ConvertEndianInt( reader.ReadInt32() );
				if( versionInd > 4 )
					sourceECUID = ConvertEndianInt( reader.ReadInt32() );
				else
					sourceECUID = Environment.ECUID_DSM_2G;
				name = readUTF(reader);
				comment = readUTF(reader);
				createTime = (long)ConvertEndianDouble(reader.ReadDouble());

				readTOC(sourceECUID, reader);

				// datalog props, any non-zero versions had this written for real.
				if( versionInd > 5 )
					CalcProps.loadDatalogProps(reader);
				else
					CalcProps.resetLoadedData();

				// The reserved count is read only to keep the stream position in step with
				// writeHeader.
				int emptyAreaSize = ConvertEndianInt(reader.ReadInt32());

				// raw table data
				if( versionInd > 3 ) {
					ecu.readData(reader);
				}
			}
	    }

	    /// <summary>
	    /// Matches readData: a tag, then each value of the block, time first.
	    /// </summary>
	    protected void writeData(BinaryWriter os)
	    {
	    	lock( this ) {
				IEnumerator e = dataBlocks.GetEnumerator();
				while( e.MoveNext() ) {
					float[] vals = ((Datablock)e.Current).getValues();
					os.Write(ConvertEndianInt(DATABLOCK_TAG));
					for(int idx=0; idx < vals.Length; idx++) {
						os.Write(ConvertEndianFloat(vals[idx]));
					}
				}
			}
	    }

	    /// <summary>
	    /// Reads records until the stream ends. The end-of-stream exception is what leaves the
	    /// loop, so reaching the catch is the normal exit. Each record is a tag, which is not
	    /// checked, then numVals+1 values with time first. Version 1 stored doubles.
	    /// </summary>
	    protected void readData(BinaryReader reader)
	    {
	    	lock( this ) {
				try {
					int numVals = toc.getVals().Length;
					float oldTime = 123;
					while (true) {
						float[] vals = new float[numVals+1];
						int tag = ConvertEndianInt(reader.ReadInt32());
						for(int idx=0; idx < vals.Length; idx++) {
							if( versionInd == 1 )
								vals[idx] = (float)ConvertEndianDouble(reader.ReadDouble());
							else
								vals[idx] = ConvertEndianFloat(reader.ReadSingle());
						}

						// A record with the same time as the one before it is dropped.
						if( vals[0] == oldTime ) {
							continue;
						}

						oldTime = vals[0];

						Datablock dblock = new Datablock(vals);
						dataBlocks.Add(dblock);
					}
				}
				catch(Exception _ex)
				{
				}
				// After a load the version is set to the latest, so a later save writes the
				// current layout.
				versionInd = LATEST_VERSION_IND;
	    	}
	    }

	    /** Start capturing datablocks into a file.
	    @param _filename	the file to start capturing to,
	                        can be null to only capture in memory. */
	    public void startCapture(string _filename)
	    {
	    	lock( this ) {
				ECU ecu = Environment.getECU();
				clearDatablocks();	// blocks of an earlier TOC do not fit the ECU's
				// The ECU TOC is read again unless it is current, because stream frames are parsed
				// against toc and toclocs.
				if( toc == null || !haveECUTOC )
					readECUTOC();

				_startCaptureOS(_filename);
				if( !ecu.isStreaming() )
					ecu.setStreamState(true);
				fireDatasetEvent(1);
			}
	    }

	    /** This is kinda a hack, but hear me out.  You start a capture.
	    It fails in various ways, and you keep trying.  There is an empty
	    capture file from the very first attempt that gets confused,
	    so it just appends to the same file over and over.  This method
	    retains the header for the capture start, wipes out the data written
	    and starts all over.  It's not as bad as you might think. */
	    private void _startCaptureOS(string _filename)
	    {
   	    	// resetKeepTOC clears the filename, so it is set again afterwards. FileMode.Create
   	    	// truncates, so a retried capture rewrites the file from a new header.
   	    	lock( this ) {
				resetKeepTOC(); // resets filename as well
				setFilename(_filename);
				if( captureOS != null )
					captureOS.Close();	// an earlier capture's file that no stop closed
				captureOS = null;

				dumpAll = true;
				if( _filename != null ) {
					captureOS = new FileStream(_filename, FileMode.Create);
					BinaryWriter oss = new BinaryWriter(captureOS);
					captureOSS = oss;
					writeHeader(oss);

					// Autoframe state is set up only when writing a file. Without a file, dumpAll
					// stays true and every block is kept.
					if( Environment.getAutoframeOnCapture() ) {
						dumpAll = false;
						writeState = PRE_ZERO_WAIT;
						thresholdHit = false;
						if( blockBuff == null )
							blockBuff = new Datablock[BlockBuffSize];
						for(int i=0; i < BlockBuffSize; i++)
							blockBuff[i] = null;
						blockBuffStartInd = 0;
						blockBuffStopInd = 0;
						maxSpeed = 0;
						blocksLessThanMaxSpeed = 0;
						captureSpeedCalc = getSpeedCalcRoutine();
						// The speed calc keeps state, so it is reset before it sees the first
						// block.
						captureSpeedCalc.reset();
					}
				}
			}
	    }

		/** Are we currently capturing?
		@return true for we are, false for we're not */
		public bool isCapture()
		{
			return captureOS != null;
		}

		/** Stop the data capture, if one is running. */
		public void stopCapture()
		{
			lock( this ) {
				try
				{
					ECU ecu = Environment.getECU();
					if( ecu.isStreaming() ) {
						ecu.setStreamState(false);
					}
				}
				finally {
					// The file is closed in finally, so it is released even if stopping the stream
					// throws. Captures under 5 blocks are deleted from disk and cleared from
					// memory.
					if( captureOS != null ) {
							captureOS.Close();
							captureOS = null;

							if( getDatablocks().Count < 5 ) {
								FileInfo file = new FileInfo(getFilename());
								try {
									file.Delete();
								}
								catch {
								}
								clearDatablocks();
							}
					}
					fireDatasetEvent(2);
					fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
				}
			}
		}

		/** Remove uninteresting datablocks, decided
		solely on the basis of vehicle speed. */
		public void autoFrame()
		{
			// Keeps the span from the last stop (speed under 0.1) before the fastest point that
			// follows any stop, with 20 blocks of margin on each side. Throws if the car never
			// moves after a stop.
			CalcRoutine srCalc = getSpeedCalcRoutine();
			float speed = 0;
			int highIdx = 0;
			int lowIdx = 0;
			int zeroIdx = 0;
			bool zeroFound = false;
			bool haveMaxSpeed = false;
			lock( this ) {
				srCalc = getSpeedCalcRoutine();
				speed = 0;
				highIdx = 0;
				lowIdx = 0;
				zeroIdx = 0;
				zeroFound = false;
				haveMaxSpeed = false;
				ArrayList datablocks = getDatablocks();
				srCalc.reset();
				for(int i=0; i < datablocks.Count; i++) {
					float tmpSpeed = srCalc.next( ((Datablock)datablocks[i]).getValues() );
					if( tmpSpeed < 0.1f ) {
						zeroIdx = i;
						zeroFound = true;
					}
					else if( zeroFound && tmpSpeed >= speed ) {
						// Because the test is >=, a later equal peak replaces an earlier one.
						haveMaxSpeed = true;
						lowIdx = zeroIdx;
						highIdx = i;
						speed = tmpSpeed;
					}
				}
				if( !haveMaxSpeed ) {
					throw new Exception("Inappropriate data for autoframe operation.");
				}
				// extend the data a bit
				lowIdx = lowIdx - 20;
				if( lowIdx > 0 ) {
					_removeDatablocks(0, lowIdx);
					// Removing 0..lowIdx drops lowIdx+1 blocks, so the peak index moves down by
					// that much. Stop at 50 and peak at 300 give lowIdx 30; 31 blocks go, the peak
					// lands at 269, and the cut starts at 289.
					highIdx = highIdx - lowIdx - 1;
				}
				highIdx = highIdx + 20;
				// The trailing cut is skipped when the margin reaches past the end.
				if( highIdx < datablocks.Count-1 && highIdx > 0 )
					_removeDatablocks(highIdx, -1);	// -1 if remove 'all'
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		/** Smooth out the RPM signal so that there aren't any big
		jumps, up or down.  If, for instance, there's rpm readings
		of 100, 200, 500, 400, it WILL NOT smooth out the signal. */
		public void smoothRPM()
		{
			lock( this ) {
				int mprIndex = toc.indexOf("RawMPR");
				if( mprIndex == -1 )
					throw new Exception("Internal error: no RawMPR index");
				int vpwCnt = 0;
				bool foundVPW = false;
				float mpr = float.MaxValue;
				int maxNeedVpw = 0;
				ArrayList datablocks = getDatablocks();
				float[] hold = new float[datablocks.Count];
				for(int i=0; i < datablocks.Count; i++)
					hold[i] = ((Datablock)datablocks[i]).getValues()[mprIndex];

				bool worked = false;
				try {
					for(int i=0; i < datablocks.Count; i++) {
						float[] vals = ((Datablock)datablocks[i]).getValues();
						float tmpMpr = vals[mprIndex];
						// RawMPR normally falls from block to block, and a value that fails to
						// fall starts a flat run. At the next drop the run is replaced by a
						// straight line. For example, 1000, 1000, 1000, 940 becomes 1000, 980,
						// 960, 940.
						if( tmpMpr >= mpr ) {
							foundVPW = true;
							maxNeedVpw++;
							// More than 4 such blocks in a row throws.
							if( maxNeedVpw > 4 )
								throw new Exception("Too much variation in RPM signal");
						} else {
							if( foundVPW ) {
								float delta = (tmpMpr-mpr)/(i-vpwCnt);
								float newRPM = mpr + delta;
								for(int j=vpwCnt+1; j < i; j++, newRPM += delta) {
									float[] setVals = ((Datablock)datablocks[j]).getValues();
									setVals[mprIndex] = newRPM;
								}
								foundVPW = false;
							}
							vpwCnt = i;
							mpr = tmpMpr;
							maxNeedVpw = 0;
						}
					}
				}
				catch( Exception _ex ) {
					// On failure every value is restored from hold before the exception leaves, so
					// the dataset is unchanged.
					worked = true;
					throw new Exception(_ex.ToString());
				}
				finally {
					// put it back as it was, if it fails.
					if( worked ) {
						for(int i=0; i < datablocks.Count; i++)
							((Datablock)datablocks[i]).getValues()[mprIndex] = hold[i];
					}
				}
				hasBeenRPMSmoothed = true;
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		/** Normalize the time, introducing points as necessary.  Requires that the first
		time is equal to 0. */
		public void normalizeTime()
		{
			lock( this ) {
				float[] lastDb = null;
				ArrayList datablocks = getDatablocks();
				ArrayList newBlocks = new ArrayList();
				float curTime = 0;
				for(int i=0; i < datablocks.Count; ) {
					float[] vals = ((Datablock)datablocks[i]).getValues();
					// Builds a block every 50,000 time units from 0. An exact match is kept. An
					// earlier block only becomes the left side. A gap gets a block interpolated
					// between the left side and the next block. The first block's time must be 0
					// or less, so a left side exists before any interpolation.
					if( vals[0] == curTime ) {
						newBlocks.Add(new Datablock(vals));
						curTime += 50000;	// 50ms = 50,000uS.
						lastDb = vals;
						i++;
					}
					else if( vals[0] < curTime ) {
						lastDb = vals;
						i++;
					}
					else {
						newBlocks.Add(new Datablock(interpolate(lastDb, vals, 0, curTime)));
						curTime += 50000;
					}
				}
				// swap the two arrays.
				datablocks.Clear();
				for(int i=0; i < newBlocks.Count; i++)
					datablocks.Add(newBlocks[i]);
				newBlocks.Clear();
				hasBeenTimeNormalized = true;
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		/** Normalize the RPM, introducing points as necessary.  Assumes that the RPM
		signal is linear during floating periods.  Makes heavy use of interpolation
		to accomplish this.  The RPM signal is migrated onto a scale from
		the first RPM value, decrementing by 8 until it goes negative. */
		public void normalizeRPM()
		{
			lock( this ) {
				if( !isRPMSmooth() )
					smoothRPM();

				float[] lastDb = null;
				ArrayList datablocks = getDatablocks();
				ArrayList newBlocks = new ArrayList();
				int rpmIndex = toc.indexOf("RawMPR");
				if( rpmIndex == -1 )
					throw new Exception("Internal error: no RawMPR index");
				float curMPR = -1;
				int datablockInd = 0;
				while( datablockInd < datablocks.Count ) {
					float[] vals = ((Datablock)datablocks[datablockInd]).getValues();
					if( curMPR < 0 ) {
						// curMPR hits 0 at the first RPM value
						int tmpMPR = (int)(3750000f/vals[rpmIndex]);
						tmpMPR = tmpMPR/8+1;
						tmpMPR = tmpMPR*8;
						curMPR = tmpMPR;
					}
					float curRPM = 3750000f/curMPR;
					if( vals[rpmIndex] == curRPM ) {
						newBlocks.Add(new Datablock(vals));
						// Each step adds 8 to MPR, so the RPM grid falls. Blocks above the grid
						// RPM only become the left side.
						curMPR = curMPR + 8;
						lastDb = vals;
						datablockInd++;
					}
					else if( vals[rpmIndex] > curRPM ) {
						lastDb = vals;
						datablockInd++;
					}
					else {
						newBlocks.Add(new Datablock(interpolate(lastDb, vals, rpmIndex, curRPM)));
						curMPR = curMPR + 8f;
					}
				}
				// swap the two arrays.
				datablocks.Clear();
				for(datablockInd=0; datablockInd < newBlocks.Count; datablockInd++)
					datablocks.Add(newBlocks[datablockInd]);
				newBlocks.Clear();
				hasBeenRPMNormalized = true;
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		/** Given a left-hand value, and a right-hand value, with an index set
		within, and a Y value between leftVals and RightVals, generate a new
		set of values for a mid X value that will be between leftVals and rightVals. */
		private float[] interpolate(float[] leftVals, float[] rightVals, int index, float midVal)
		{
			// Interpolates every column linearly by where midVal sits between the two values at
			// index. Left 0, right 100 and mid 25 give ratio 0.25, so each value becomes left +
			// 0.25 * (right - left).
			float ratio = (midVal-leftVals[index])/(rightVals[index]-leftVals[index]);
			float[] newVals = new float[leftVals.Length];
			for(int i=0; i < newVals.Length; i++) {
				newVals[i] = ratio*(rightVals[i]-leftVals[i])+leftVals[i];
			}
			return newVals;
		}

		/** get the CalcRoutine for the VSS of this car. */
		private CalcRoutine getSpeedCalcRoutine()
		{
			lock( this ) {
				TOC toc = getTOC();
				DisplayDesc desc = DisplayDesc.getDisplayDescByName(toc.getECUID(), "Speed");
				if( desc == null )
					throw new Exception("Internal error: No 'Speed' desc!");
				desc = new DisplayDesc(desc);
				CalcRoutine speedCalc = desc.getCalcRoutine();
				speedCalc.setInfo(toc, desc);
				return speedCalc;
			}
		}

		/** get the CalcRoutine for the RPM of the ECU. */
		private CalcRoutine getRPMCalcRoutine()
		{
			TOC toc = getTOC();
			DisplayDesc desc = DisplayDesc.getDisplayDescByName(toc.getECUID(), "RPM");
			if( desc == null )
				throw new Exception("Internal error: No 'RPM' desc!");
			desc = new DisplayDesc(desc);
			CalcRoutine rpmCalc = desc.getCalcRoutine();
			rpmCalc.setInfo(toc, desc);
			return rpmCalc;
		}

		/** Reset the Dataset to initial values, except for the comments, and time.
		Keep the extra and base TOC the same.  Also reset the ECU to load defaults,
		from the Environment, for both base and extra TOCs. */
		private void resetKeepTOC()
		{
			lock( this ) {
				setFilename(null);
				name = "unknown";
				versionInd = LATEST_VERSION_IND;
				comment = Environment.getDefaultComment();
				createTime = System.DateTime.Now.Ticks - 621355968000000000L;
				// Ticks count 100 ns, so dividing by 1000 stores createTime in units of 100 µs.
				createTime = createTime/1000;
				firstBlock = true;
				clearDatablocks();
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		/** Reset the Dataset to initial values, except for the comments, and time. */
		public void reset()
		{
			lock( this ) {
				toc = null;
				haveECUTOC = false;
				fireDatasetEvent(DatasetEvent.TYPE_TOC_CHANGED);
				resetKeepTOC();
				ECU ecu = Environment.getECU();
				ecu.resetLoadedData();
				CalcProps.resetLoadedData();
			}
		}

		private void setFilename(string newName)
		{
			lock( this ) {
				filename = newName;
				fireDatasetEvent(DatasetEvent.TYPE_FILENAME_CHANGED);
			}
		}

		private void clearDatablocks()
		{
			lock( this ) {
				dataBlocks.Clear();
				hasBeenRPMSmoothed = false;
				hasBeenRPMNormalized = false;
				hasBeenTimeNormalized = false;
			}
		}

		public bool isRPMSmooth()
		{
			return hasBeenRPMSmoothed;
		}

		public bool isRPMNormalized()
		{
			return hasBeenRPMNormalized;
		}

		public bool isTimeNormalized()
		{
			return hasBeenTimeNormalized;
		}

		/** Read the base and extra tables from the ECU and build the TOC from them. */
		public void readECUTOC()
		{
			lock( this ) {
				ECU ecu = Environment.getECU();
				ArrayList baseTableAddrs = ecu.getBase();
				ArrayList extraTableAddrs = ecu.getTable();
				sourceSerialNum = ecu.getSerialNum(true);
				sourceECUID = ecu.getECUID(true);
				setNewTOC(ecu.getECUID(true), baseTableAddrs, extraTableAddrs, false, true);
				haveECUTOC = true;
			}
		}

		/** Write the TOC out, as a header to the file. */
		private void writeTOC(BinaryWriter os)
		{
			lock( this ) {
				string[] vals = toc.getVals();
				os.Write(ConvertEndianInt(vals.Length));
				for(int i=0; i < vals.Length; i++)
					WriteUTF(vals[i], os);
			}
		}

		/** Read the TOC from the file, and set it to the SerGood ECU. */
		private void readTOC(int ecuid, BinaryReader reader)
		{
			lock( this ) {
				int numVals = ConvertEndianInt(reader.ReadInt32());
				string[] tmp = new string[numVals];
				ArrayList baseVals = new ArrayList();
				for(int i=0; i < tmp.Length; i++) {
					tmp[i] = readUTF(reader);
					baseVals.Add(tmp[i]);
				}
				ArrayList tmp2 = new ArrayList();
				// A file's TOC holds names, so they all go in as base, with an empty extra.
				setNewTOC(ecuid, baseVals, tmp2, true, false);
				haveECUTOC = false; // we really haven't read the ECU state!  This is significant!
			}
		}

		private ArrayList createAddrsFromTOC(TOC toc)
		{
			lock( this ) {
				string[] names = toc.getVals();
				int e = toc.getECUID();
				ArrayList arr = new ArrayList();
				for(int i=0; i < names.Length; i++) {
					ECULocation loc = ECUMap.getLocByName(e,names[i]);
					arr.Add(loc.getAddress());
				}
				return arr;
			}
		}

		public void forceNewTOC(TOC newTOC)
		{
			setNewTOC(newTOC.getECUID(), newTOC.getValsVector(), new ArrayList(), true, false);
		}

		/** Determine the TOC.  If history is available for a given TOC, use it.
		Any unknown addresses use crude heuristic analysis to determine their size
		and name.
		@param baseTableAddrs	ECU's base table addresses.
		@param extraTableAddrs	ECU's extra table addresses. */
		private void setNewTOC(int ecuid, ArrayList baseTableAddrs, ArrayList extraTableAddrs, bool addrsAreNames, bool doAliasLookup)
		{
			lock( this ) {
				////////////////////////////////////////////
				// we'll try to save what we know about each name, and ignore what we can't figure from
				// our database.  this could cause a problem with size mismatch.
				ArrayList allTableAddrs = new ArrayList();
				// Base entries come first, then extra. toc names and toclocs share indexes, and
				// gotStreamData reads field widths from toclocs in this order.
				ArrayList allTableAddrLocs = new ArrayList();
				resolveAddrs(ecuid, baseTableAddrs, allTableAddrs, allTableAddrLocs, addrsAreNames, doAliasLookup);
				resolveAddrs(ecuid, extraTableAddrs, allTableAddrs, allTableAddrLocs, addrsAreNames, doAliasLookup);
				string[] alltab = new string[allTableAddrs.Count];
				allTableAddrs.CopyTo(alltab);
				toc = new TOC( ecuid, alltab );
				toclocs = new ECULocation[allTableAddrLocs.Count];
				allTableAddrLocs.CopyTo(toclocs);
				fireDatasetEvent(DatasetEvent.TYPE_TOC_CHANGED);
				// aliases could change the values!
				fireDatasetEvent(DatasetEvent.TYPE_DATA_CHANGED);
			}
		}

		private static TOC genTOC(int ecuid, ArrayList tableAddrs, bool addrsAreNames, bool doAliasLookup)
		{
			ArrayList allTableAddrs = new ArrayList();
			resolveAddrs(ecuid, tableAddrs, allTableAddrs, null, addrsAreNames, doAliasLookup);
			string[] alltab = new string[allTableAddrs.Count];
			allTableAddrs.CopyTo(alltab);
			TOC toc = new TOC( ecuid, alltab );
			return toc;
		}

		private static void resolveAddrs(int ecuid, ArrayList addrs, ArrayList addrNames, ArrayList addrLocs, bool addrsAreNames, bool doAliasLookup)
		{
			for(int i=0; i < addrs.Count; i++) {
				ECULocation loc = null;
				if( addrsAreNames ) {
					loc = ECUMap.getLocByName(ecuid, (string)addrs[i]);
				}
				else {
					// Addresses may arrive as boxed ints or as strings; both go through ToString
					// and Convert.ToInt32.
					loc = ECUMap.getLocByAddr(ecuid, Convert.ToInt32(addrs[i].ToString()));
					if( doAliasLookup ) {
						// With alias lookup the location is replaced by its last alias, and that
						// alias's name goes into the TOC.
						loc = ECUMap.getLastAlias(loc);
					}
				}
				if( addrLocs != null )
					addrLocs.Add( loc );
				addrNames.Add(loc.getName());
			}
		}

		private Dataset()
		{
			// reset() runs before blockEvent exists and before any listener is added, so its
			// events reach nobody.
			reset();
			blockEvent = new DatasetEvent(this, null);
			Environment.getECU().EcuChangedEvnt +=new ECU.ECUHandler(ecuChanged);
		}
		/////////////////////////
		// ECUListener
		/** ECUChanged(id) handles generic connect/disconnect/reset events.
	    There's an EcuChangedEvnt that you need to add / remove on instead  */
		public void ecuChanged(ECUEvent e)
		{
			// Stream frames are taken only while a source is connected.
			if( e.getID() == ECUEvent.TYPE_DATASOURCE_CONNECTED )
				Environment.getECU().addCmdInputListener(this);
			else if( e.getID() == ECUEvent.TYPE_DATASOURCE_DISCONNECTED )
				Environment.getECU().removeCmdInputListener(this);
			else if( e.getID() == ECUEvent.TYPE_DATASOURCE_RESET ) {
				// we readECUTOC it once we need it.  the reset takes a long time!
				haveECUTOC = false;
			}
			else if( e.getID() == ECUEvent.TYPE_TOC_RELOAD ) {
				ECU ecu = Environment.getECU();
				// Failures here are ignored, which keeps the previous serial and ID.
				try {
					sourceSerialNum = ecu.getSerialNum(true);
					sourceECUID = ecu.getECUID(true);
					Environment.setLastConnectedSerialNum(sourceSerialNum);
				}
				catch( Exception _ex ) {
				}
			}
		}
	/////////////////////////////////////////////////////////
	// ECUCmdInputStreamListener
		public void  gotECUCmd(ECUCmd cmd) {}

		/// <summary>
		/// Parses one stream frame. A 16-bit big-endian clock sits at off and off+1, and one field
		/// per TOC entry follows from off+2. Each field is one byte, or two bytes big-endian, as
		/// toclocs says. Field i goes to vals[i+1], and vals[0] holds the running time.
		/// </summary>
		public void gotStreamData(int[] buf, int off, int len)
		{
			// ignore the ecu stuff if we're loading data and are not also capturing
			if( captureOS == null && hasData() && filename != null )
	    		return;

			int numVals = toc.getVals().Length;
	 		float[] vals = new float[numVals+1];
	 		int idx = 0;
	 		int bufIdx = off+2;
	 		while( idx < numVals ) {
	 			if( toclocs[idx].getWidth() == 1 )
	 				vals[idx+1] = buf[bufIdx];
	 			else {
	 				vals[idx+1] = buf[bufIdx]*256f+buf[bufIdx+1];
	 				bufIdx++;
	 			}
	 			idx++;
	 			bufIdx++;
	 		}
	 		int clockVal = buf[off]*256 + buf[off+1];
	 		// resetKeepTOC sets firstBlock, so each new capture starts its time at 0.
	 		if( firstBlock ) {
				lastBlockClock = clockVal;
				totalBlockTime = 0;
				firstBlock = false;
	 		}
	 		// The clock wraps at 65536, so a smaller reading means it rolled over. With last 65530
	 		// and now 4, this adds (65536-65530+4)*4 = 40.
	 		if( clockVal >= lastBlockClock )
	 			totalBlockTime += (clockVal-lastBlockClock)*4;
	 		else
	 			totalBlockTime += (65536-lastBlockClock+clockVal)*4;
			lastBlockClock = clockVal;
	 		vals[0] = totalBlockTime;
	    	Datablock block = new Datablock(vals);
	    	// With no capture file, or with autoframe off, every block is kept. Otherwise a state
	    	// machine decides. PRE_ZERO_WAIT drops blocks until the speed falls under 0.1.
	    	// ZERO_WAIT keeps the latest blocks in a ring until the car moves. WRITE_DATA keeps
	    	// everything.
	    	if( dumpAll || captureOS == null ) {
	    		dumpCapturedBlock(block);
	    		return;
	    	}
	    	float curSpeed = captureSpeedCalc.next(block.getValues());
	    	if( writeState == PRE_ZERO_WAIT ) {
	    		if( curSpeed < 0.1f )
	    			writeState = ZERO_WAIT;
	    	} else if( writeState == ZERO_WAIT ) {
	    		// prepare data that may need to be written
	      		blockBuffStopInd = (blockBuffStopInd+1)%BlockBuffSize;
	        	// When the ring is full the oldest slot is dropped, so at most BlockBuffSize
	        	// blocks from just before the car moved are kept. Slots never filled stay null and
	        	// are skipped below.
	        	if( blockBuffStopInd == blockBuffStartInd ) {
	        		blockBuffStartInd = (blockBuffStartInd+1)%BlockBuffSize;
	        	}
	        	blockBuff[blockBuffStopInd] = block;
	        	// see if there's any action
	      		if( curSpeed > 0.1f ) {
	      			// Flushes the ring oldest first. The stop slot holds the current block; the
	      			// loop condition excludes it, so it is written after the loop.
	      			for(int i=blockBuffStartInd; i != blockBuffStopInd; i = (i+1)%BlockBuffSize) {
	      				if( blockBuff[i] != null )
	      					dumpCapturedBlock(blockBuff[i]);
	      			}
	      			if( blockBuff[blockBuffStopInd] != null )
	      				dumpCapturedBlock(blockBuff[blockBuffStopInd]);

	      			writeState = WRITE_DATA;
	      		}
	      	} else if( writeState == WRITE_DATA ) {
	      		dumpCapturedBlock(block);
	      		if( !thresholdHit && curSpeed > 50 )
	      			thresholdHit = true;
		    	if( curSpeed > maxSpeed ) {
		    		maxSpeed = curSpeed;
		    		blocksLessThanMaxSpeed = 0;
		    	}
		    	else
		    		blocksLessThanMaxSpeed++;
	      		// A run counts only once the speed has passed 50. After that, 201 blocks in a row
	      		// without a new maximum end the capture and trim it with autoFrame. Their failures
	      		// are swallowed because this runs inside the stream callback.
	      		if( thresholdHit && blocksLessThanMaxSpeed > 200 ) {
	      			try {
	      				stopCapture();
	      			}
	      			catch {}
	      			try {
	      				autoFrame();
	      			}
	      			catch {}
	      		} else if( !thresholdHit && curSpeed < 0.1f ) {
	      			// A run that stopped before reaching 50 is thrown away. The file is recreated
	      			// empty with a fresh header and the state goes back to waiting.
	      			try {
		      			// hose stuff, just frame it.
						// close the existing, writereset it.
		      			captureOS.Close();
		      			captureOSS.Close();
		      			captureOS = null;
		      			_startCaptureOS(filename);
		      		}
		      		catch {
						Console.WriteLine("Reset capture file failed: ");
		      		}
		      		writeState = PRE_ZERO_WAIT;
		      	}
	     	} else {
				Console.WriteLine("Invalid state!");
	      	}
		}	// gotStreamData

		/// <summary>
		/// Writes the block to the capture file, if there is one, as a tag followed by big-endian
		/// floats. The block is always appended in memory. A write failure is only logged, so
		/// memory and file can differ.
		/// </summary>
		private void dumpCapturedBlock(Datablock block)
		{
			BinaryWriter oss;
			Stream __oss = captureOS;
			if (captureOS != null)
				oss = new BinaryWriter(captureOS);
			else
				oss = null;
			if( __oss != null ) {
				float[] vals = block.getValues();
				try {
					oss.Write(ConvertEndianInt(DATABLOCK_TAG));
					for(int i=0; i < vals.Length; i++)
						oss.Write(ConvertEndianFloat(vals[i]));
				}
				catch {
					Console.WriteLine("Failed to write capture data: ");
				}
			}
			dataBlocks.Add(block);
			// blockEvent is one shared instance reused for every block, so a listener must not
			// keep it after datasetChanged returns.
			blockEvent.setDatablock(block);
			fireDatasetChanged(blockEvent);
			return;
		}
		//   ECUCmdInputStreamListener
		/////////////////////////////////////////////////////////

		/** Get the filename that this Dataset is associated with.
		@return the Dataset's filename */
	    public string getFilename()
	    {
			return filename;
	    }

	    /** Get the Comment of this Dataset.
	    @return the Dataset's comment */
	    public string getComment()
	    {
			return comment;
	    }

	    /** Set the Comment of this Dataset.
	    @param _text the comments */
	    public void setComment(string _text)
	    {
			comment = _text;
	    }

	    /** Get the Create Time of this Dataset.
	    @return the Dataset's create time */
	    public long getCreateTime()
	    {
			return createTime;
	    }

	    /** Set the Create Time of this Dataset.
	    @param _time the Create time */
	    public void setCreateTime(long _time)
	    {
			createTime = _time;
	    }

		protected void fireDatasetEvent(int id )
		{
			fireDatasetChanged(new DatasetEvent(this, id));
		}

		protected void fireDatasetChanged(DatasetEvent e)
		{
			// fire them, start from 0.
			for (int i = 0; i < listenerList.Count; i++) {
				((DatasetListener)listenerList[i]).datasetChanged(e);
			}
		}

		/** This is brutally ugly. */
		public static int ConvertEndianInt(int read)
		{
			// Reverses the four bytes, so 0x01020304 becomes 0x04030201. The swap undoes itself,
			// so the same call serves both reading and writing the big-endian file.
			byte[] source = BitConverter.GetBytes(read);
			// swap the rest too, this looks like it might be an honest hack!
			byte temp = source[0];
			byte temp2 = source[1];
			source[0] = source[3];
			source[1] = source[2];
			source[2] = temp2;
			source[3] = temp;
			return BitConverter.ToInt32(source, 0);
		}

		/** This is brutally ugly. */
		public static float ConvertEndianFloat(float read)
		{
			byte[] source = BitConverter.GetBytes(read);
			// swap the rest too, this looks like it might be an honest hack!
			byte temp = source[0];
			byte temp2 = source[1];
			source[0] = source[3];
			source[1] = source[2];
			source[2] = temp2;
			source[3] = temp;
			return BitConverter.ToSingle(source, 0);
		}

		/** This is brutally ugly. */
		public static double ConvertEndianDouble(double read)
		{
			// The same byte reversal over eight bytes, for doubles.
			byte[] src = BitConverter.GetBytes(read);
			// swap the rest too, this looks like it might be an honest hack!
			byte temp0 = src[0];
			byte temp1 = src[1];
			byte temp2 = src[2];
			byte temp3 = src[3];
			src[0] = src[7];
			src[1] = src[6];
			src[2] = src[5];
			src[3] = src[4];
			src[4] = temp3;
			src[5] = temp2;
			src[6] = temp1;
			src[7] = temp0;
			return BitConverter.ToDouble(src, 0);
		}
		/** Writes a string to the specified DataOutput using UTF-8 encoding in a machine-independent manner.
	    First, two bytes are written to out as if by the writeShort method giving the number of bytes to follow.
	    This value is the number of bytes actually written out, not the length of the string. Following the length,
	    each character of the string is output, in sequence, using the UTF-8 encoding for the character.
	    @param s   a string to be written.
	    @param out destination to write to */
		public static void WriteUTF(string input, BinaryWriter bw)
		{
			// The length prefix is the encoded byte count, two bytes big-endian, not the character
			// count. U+0000 takes the two-byte form, as readUTF expects. For example, U+00E9 is
			// written as C3 A9 with prefix 2.
			int len = input.Length;
			int sutflen = 0;
			char[] utfCharArray = input.ToCharArray();

			for(int i = 0; i < len; i++)
			{
				char c = utfCharArray[i];
				if (c >= 0x0001 && c <= 0x007F)
				{
					sutflen++;
				}
				else if (c > 0x07FF)
				{
					sutflen += 3;
				}
				else
				{
					sutflen += 2;
				}
			}

			bw.Write((byte)((sutflen >> 8) & 0xFF));
			bw.Write((byte)((sutflen >> 0) & 0xFF));

			int count = 0;
			for(int i = 0; i < len; i++)
			{
				char c = utfCharArray[i];
				if (c >= 0x0001 && c <= 0x007F)
				{
					// BinaryWriter writes a char through its encoding, UTF-8 by default, which is
					// one byte for this range.
					bw.Write(c);
				}
				else if (c > 0x07FF)
				{
					bw.Write((byte)(0xE0 | ((c >> 12) & 0x0F)));
					bw.Write((byte)(0x80 | ((c >>  6) & 0x3F)));
					bw.Write((byte)(0x80 | ((c >>  0) & 0x3F)));
					count += 2;
				}
				else
				{
					bw.Write((byte)(0xC0 | ((c >>  6) & 0x1F)));
					bw.Write((byte)(0x80 | ((c >>  0) & 0x3F)));
					count += 1;
				}
			}
			count += len + 2;
		}

		/** Read two bytes as a big-endian unsigned short.

		This is a helper function used by readUTF */
		public static int readUnsignedShort(BinaryReader br)
		{
			int ch1 = br.ReadByte();
			int ch2 = br.ReadByte();
			if ((ch1 | ch2) < 0)
				throw new EndOfStreamException();
			// Big-endian: bytes 0x01 then 0x02 give 258.
			return (ch1 << 8) + (ch2 << 0);
		}

		/** Reads in a string from the specified data input stream. The
		string has been encoded using a modified UTF-8 format.
		<p>
		The first two bytes are read as if by
		<code>readUnsignedShort</code>. This value gives the number of
		following bytes that are in the encoded string, not
		the length of the resulting string. The following bytes
		are then interpreted as bytes encoding characters in
		the UTF-8 format and are converted into characters.
	    This method blocks until all the bytes are read,
		the end of the stream is detected, or an exception is thrown.

	    @param      in   a data input stream.
	    @return     a Unicode string. */
		public static string readUTF(BinaryReader br)
		{
			int utflen = readUnsignedShort(br);
			// utflen bytes decode to at most utflen chars, so the array is large enough. The
			// result is trimmed to chararr_count.
			char[] chararr = new char[utflen];

			int c, char2, char3;
			int count = 0;
			int chararr_count=0;

			while (count < utflen)
			{
				c = br.ReadByte();

				switch(c >> 4)
				{
					case 0:
					case 1:
					case 2:
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					/* 0xxxxxxx*/
						count += 1;
						chararr[chararr_count++] = (char)c;
						break;
					case 12:
					case 13:
					/* 110x xxxx   10xx xxxx*/
						count += 2;
						if (count > utflen)
							throw new Exception(" Read utf size error");
						char2 = br.ReadByte();
						if ((char2 & 0xC0) != 0x80)
							throw new Exception(" Error in read UTF");
						chararr[chararr_count++]=(char)(((c & 0x1F) << 6) |
											(char2 & 0x3F));
						break;
					case 14:
						/* 1110 xxxx  10xx xxxx  10xx xxxx */
						count += 3;
						if (count > utflen)
							throw new Exception(" Case 14 in read utf");
						char2 = br.ReadByte();
						char3 = br.ReadByte();
						if (((char2 & 0xC0) != 0x80) || ((char3 & 0xC0) != 0x80))
							throw new Exception("Case 14 value no good readutf");
						chararr[chararr_count++]=(char)(((c     & 0x0F) << 12) |
												((char2 & 0x3F) << 6)  |
												((char3 & 0x3F) << 0));
						break;
					// Four-byte leads and stray continuation bytes are rejected, so only chars up
					// to U+FFFF round-trip.
					default:
					/* 10xx xxxx,  1111 xxxx */
					throw new Exception(" Default exception in read");
				}
			}
			// The number of chars produced may be less than utflen
			return new string(chararr, 0, chararr_count);
		}
	}
}
