/*
 * Manages one engine controller link, over a serial port or a localhost TCP socket, and keeps a
 * local copy of each tuning table the controller can read and write. setOnline opens the link and
 * sends the version command. It turns the reply into a capability bit set and a memory address per
 * table. Every getter and setter then checks those bits, goes through getLocs or setLocs, and
 * converts between raw bytes and signed or scaled values. Reads and writes share per-table cache
 * fields, which a loaded file takes over: while loadedData is set, reads return the file's tables
 * and writes still reach the controller but leave the cache alone. load and saveAs move the
 * caches, cache mask, controller ID and serial number to and from a binary file, most methods lock
 * the instance, and state changes are announced through EcuChangedEvnt.
 */
namespace drarono.ecucomm
{
	using System;
	using System.IO;
	using Socket = System.Net.Sockets.TcpClient;
	using System.IO.Ports;
	using System.Runtime.CompilerServices;
	using System.Threading;
	using drarono.data;
	using drarono.event1;
	using ArrayList = System.Collections.ArrayList;
	using Environment = drarono.data.Environment;
	using NotSupportedException = drarono.data.NotSupportedException;
	
	/// <summary>
	/// The instance holds live controller state, which closePorts clears, and loaded-file state,
	/// which only resetLoadedData and readData change.
	/// </summary>
	public class ECU:ECUOnlineInterface
	{
		/// <summary>
		/// Cleared by fetchAll and set again by resetLoadedData; together with the auto-cache
		/// setting it decides whether setOnline reads every table, so a full read runs once per
		/// data-source reset.
		/// </summary>
		private bool doFetch;

		/// <summary>
		/// Reports the link state without trying to connect, unlike most getters here, which call
		/// setOnline(true).
		/// </summary>
		public bool isOnline()
		{
			return isOpen();
		}

    
		/// <summary>
		/// Each capability has a one-bit mask, ORed into capabilities, and a small ID that the
		/// controller lists in its version reply; setOnline maps ID to mask, e.g. ID 6 sets bit
		/// 0x20 for MAF compensation V1. V1 and V2 of one table share one address field and one
		/// cache.
		/// </summary>
		public const int NULL_CAPABILITY_MASK = 0x00000000;
		
		public const int FUEL_TABLE_V1_CAPABILITY_MASK = 0x00000001;
		public const int FUEL_TABLE_V1_CAPABILITY_ID = 1;
		
		public const int IGN_TABLE_V1_CAPABILITY_MASK = 0x00000002;
		public const int IGN_TABLE_V1_CAPABILITY_ID = 2;
		
		public const int FAN_CONTROL_V1_CAPABILITY_MASK = 0x00000004;
		public const int FAN_CONTROL_V1_CAPABILITY_ID = 3;
		
		public const int RPM_CONTROL_V1_CAPABILITY_MASK = 0x00000008;
		public const int RPM_CONTROL_V1_CAPABILITY_ID = 4;
		
		public const int MISC_TOOLS_V1_CAPABILITY_MASK = 0x00000010;
		public const int MISC_TOOLS_V1_CAPABILITY_ID = 5;
		
		public const int MAF_COMP_V1_CAPABILITY_MASK = 0x00000020;
		public const int MAF_COMP_V1_CAPABILITY_ID = 6;
		
		public const int ALS_V1_CAPABILITY_MASK = 0x00000040;
		public const int ALS_V1_CAPABILITY_ID = 7;
	
		public const int RPM_CONTROL_V2_CAPABILITY_MASK = 0x00000080;
		public const int RPM_CONTROL_V2_CAPABILITY_ID = 8;
		
		public const int SPEED_DENSITY_V1_CAPABILITY_MASK = 0x00000100;
		public const int SPEED_DENSITY_V1_CAPABILITY_ID = 9;
		
		public const int DASH_V1_CAPABILITY_MASK = 0x00000200;
		public const int DASH_V1_CAPABILITY_ID = 10;
	
		public const int TPS_V1_CAPABILITY_MASK = 0x00000400;
		public const int TPS_V1_CAPABILITY_ID = 11;
	
		public const int MISC_BITS_V1_CAPABILITY_MASK = 0x00000800;
		public const int MISC_BITS_V1_CAPABILITY_ID = 12;
		
		public const int KNOCK_V1_CAPABILITY_MASK = 0x00001000;
		public const int KNOCK_V1_CAPABILITY_ID = 13;
	
		public const int N2O_V1_CAPABILITY_MASK = 0x00002000;
		public const int N2O_V1_CAPABILITY_ID = 14;
		
		public const int MAF_COMP_V2_CAPABILITY_MASK = 0x00004000;
		public const int MAF_COMP_V2_CAPABILITY_ID = 15;
		
		public const int MISC_BITS_V2_CAPABILITY_MASK = 0x00008000;
		public const int MISC_BITS_V2_CAPABILITY_ID = 16;
		
		public const int MISC_TOOLS_V2_CAPABILITY_MASK = 0x00010000;
		public const int MISC_TOOLS_V2_CAPABILITY_ID = 17;
		
		public const int N2O_V2_CAPABILITY_MASK = 0x00020000;
		public const int N2O_V2_CAPABILITY_ID = 18;
		
		/// <summary>
		/// Marks an unknown serial number; serialNum and loaded_serialNum hold it whenever no
		/// controller or file has supplied one.
		/// </summary>
		public const int NULL_SERIAL_NUM = 0xFFFF;
	
		//For Misc Control Mask
		public const int EVAP_SOLENOID_MISC_MASK = 0x01;
		public const int FUEL_PUMP_MISC_MASK = 0x02;
		public const int FPR_SOLENOID_MISC_MASK = 0x04;
		public const int EGR_SOLENOID_MISC_MASK = 0x08;
		public const int WG_SOLENOID_MISC_MASK = 0x20;
		
		public const int DTC_EVAP_EGR_MDP_MASK = 0x01;
		public const int DTC_O2_CAT_MASK = 0x02;
		public const int DTC_MISFIRE_MASK = 0x04;
		public const int DTC_FUELTRIM_MASK = 0x08;
		public const int DTC_TRANS_MASK = 0x10;
		public const int DTC_CLOSED_LOOP_MASK = 0x20;
		public const int DTC_IDLE_MASK = 0x40;
		
		public const int DTC_EGR_V2_MASK = 0x01;
		public const int DTC_O2_V2_MASK = 0x02;
		public const int DTC_TPS_V2_MASK = 0x04;
		public const int DTC_VSS_V2_MASK = 0x08;
		public const int DTC_KNOCK_V2_MASK = 0x10;
		public const int DTC_FUEL_PUMP_V2_MASK = 0x20;
		
		/// <summary>
		/// Injector masks do not follow cylinder order: cylinder 2 is bit 0x08 while cylinders 3
		/// and 4 are 0x02 and 0x04.
		/// </summary>
		public const int INJ_CYL_1_MASK = 0x01;
		public const int INJ_CYL_2_MASK = 0x08;
		public const int INJ_CYL_3_MASK = 0x02;
		public const int INJ_CYL_4_MASK = 0x04;
		

		/// <summary>
		/// Handler signature for EcuChangedEvnt; the synchronized attribute makes adding and
		/// removing handlers lock the instance.
		/// </summary>
		public delegate void ECUHandler(ECUEvent e);
		[method: MethodImpl(MethodImplOptions.Synchronized)]
		public event ECUHandler EcuChangedEvnt;
		
		/// <summary>
		/// Wraps an ECUEvent ID in a new event with this instance as source and raises it on the
		/// calling thread, so handlers run inside whatever lock the caller holds.
		/// </summary>
		protected internal virtual void  fireECUEvent(int id)
		{
			OnEcuChangedEvnt(new ECUEvent(this, id));
		}
		
		/// <summary>
		/// The null check matters because the constructor fires an event before anyone can
		/// subscribe, and invoking a null delegate throws.
		/// </summary>
		protected void OnEcuChangedEvnt(ECUEvent e)
		{
			if (EcuChangedEvnt != null)
				EcuChangedEvnt(e);
		}
		
		/// <summary>
		/// Format version written after the magic number in saved files.
		/// </summary>
		protected internal int versionInd;
		protected internal static int LATEST_VERSION_IND = 1;
    
		/// <summary>
		/// First int of every saved file; _readData rejects any file whose first int differs.
		/// </summary>
		protected internal static int magicNum = 85132295;
    
		/// <summary>
		/// Live controller values, filled from the version reply and reset on disconnect.
		/// </summary>
		protected internal int capabilities;
		protected internal int ecuID;
		protected internal int serialNum;
	
		/// <summary>
		/// Values read from a loaded file; used in place of the live ones while loadedData is true.
		/// </summary>
		protected internal int loaded_versionInd;
		protected internal int loaded_capabilities;
		protected internal int loaded_ecuID;
		protected internal int loaded_serialNum;
		
		public int getSerialNum()
		{
			// Prefers the loaded file's serial number and connects only when no file is loaded.
			return getSerialNum(false);;
		}
	
		/// <summary>
		/// Serial link, used when the port setting is not a number; the socket is used when it is.
		/// </summary>
		public SerialPort port = null;
		protected internal Socket socket = null;
		
		public void  setOnline(bool val)
		{
			// The lock is re-entrant, so the nested setOnline calls made from fetchAll and the
			// getters don't block on it.
			lock (this)
			{
				setOnline(val, true);
			}
		} 
		
		
		/// <summary>
		/// Static, so it refers to the most recently started reader thread across every instance.
		/// </summary>
		public static Thread readthread = null;
		
		/// <summary>
		/// Per-table caches: null means not read yet. A read or write that fails leaves null, so
		/// the next access goes to the controller again. While a file is loaded they hold the
		/// file's tables instead.
		/// </summary>
		protected internal int[] cachedIgnAdvTable = null;
		protected internal int[] cachedFuelTable = null;
		protected internal int[] cachedMAFCompTable = null;
		protected internal int[] cachedSDTable = null;
		/// <summary>
		/// -1 marks no cached value, since a real control byte is 0 to 255.
		/// </summary>
		protected internal int cachedFanBits = - 1;
		protected internal int[] cachedRPMTable = null;
		protected internal int[] cachedTPSTable = null;
		protected internal int[] cachedKnockTable = null;
		protected internal int[] cachedN2OTable = null;
		protected internal int[] cachedALSTable = null;
		protected internal int[] cachedDashTable = null;
		protected internal int[] cachedMiscTools = null;

		/// <summary>
		/// True after load read a file with cache data. It switches reads to the file's values and
		/// stops caches being overwritten.
		/// </summary>
		protected internal bool loadedData = false;

		internal ArrayList cloneList = null;
		
		/// <summary>
		/// Controller memory addresses per table, -1 until the version reply assigns them.
		/// </summary>
		protected internal int ignAdvTblAddr = - 1;
		protected internal int fuelTblAddr = - 1;
		protected internal int fanCtlAddr = - 1;
		protected internal int rpmTblAddr = - 1;
		protected internal int miscToolsAddr = - 1;
		protected internal int mafCompTblAddr = - 1;
		protected internal int alsTblAddr = - 1;
		protected internal int sdTblAddr = - 1;
		protected internal int tempTblAddr = - 1;
		protected internal int dashTblAddr = - 1;
		protected internal int tpsTblAddr = - 1;
		protected internal int knockTblAddr = - 1;
		protected internal int n2oTblAddr = - 1;
		
		/// <summary>
		/// Command input and output streams over the open link; startReadThread creates them
		/// together and closePorts clears them.
		/// </summary>
		protected internal ECUCmdInputStream eis = null;
		protected internal ECUCmdOutputStream eos = null;

		public bool isLoadedData()
		{
			return loadedData;
		}

		/// <summary>
		/// Sets defaults, then resets loaded data, which fires TYPE_DATASOURCE_RESET before any
		/// handler can be attached, and then resets the live capabilities.
		/// </summary>
		public ECU()
		{
			InitBlock();
			resetLoadedData();
			resetECUCapabilities();
		}
		
		internal ArrayList listenerList = null;
		
		/// <summary>
		/// Opens or closes the link and returns the output stream, which is null when closed.
		/// Opening parses the version reply into capabilities and addresses and may read every
		/// table; any failure after the link opens closes it again and rethrows. When the link is
		/// already open it only checks whether a full read is pending.
		/// </summary>
		public virtual ECUCmdOutputStream setOnline(bool val, bool doAutoCache)
		{
			lock (this)
			{
				// Also gates the check after the open block; while this is false neither path
				// calls fetchAll.
				bool fetch = ((Environment.getAutoECUCache()) && (loadedData == false)); //only fetch if configured and no loaded file
			
			
				if (val)
				{
					if (!isOpen())
					{
						// A numeric setting such as "5000" selects a localhost TCP socket;
						// anything else, such as "COM3", fails the integer parse and is used as a
						// serial port name.
						String commport = Environment.get_PortID();
						if (commport.Length == 0)
							throw new System.IO.IOException("Unable to find a valid CommPort");
						
                   
						//open comm
						int portNum = -1;
						try
						{
							portNum = System.Int32.Parse(commport);
						}
						catch (System.FormatException e)
						{
							portNum = -1;
						}
						if (portNum != -1)
							openSocket(portNum);
						else
						{
							openCommPort(commport);
						}
						
						// Stays false unless the whole setup succeeds, so the finally block closes
						// the link on any exception and no half-open connection keeps stale
						// capabilities.
						bool cleanClose = false;
						try
						{
							//get version info
							ECUCmd outStr = new ECUCmd(8);
						
							// Up to three attempts, each failure followed by a random pause of 0
							// to 2000 ms; exceptions in these attempts are swallowed.
							bool success = false;
							int count = 0;
							while ((success == false) && (count < 3))
							{
								try
								{
									outStr = eos.writeCmd(outStr, false);
									success = true;
								}
								catch (System.Exception e)
								{
									try
									{
										//sleep and then retry
										double sleepTime = ((new System.Random()).NextDouble() * 2000);
										Thread.Sleep(System.Convert.ToInt16(sleepTime));
									}
									catch (System.Exception e2)
									{
									}
								}
								count++; //don't want to keep retrying forever - would be too annoy the user
							}
							// After three failures one more attempt runs outside any catch, so its
							// exception reaches the caller and triggers the finally close.
							if (!success)
								outStr = eos.writeCmd(outStr, false); //retry one last time -- will result in an exception if fails
						
							if (outStr == null)
								throw new System.IO.IOException("No response received from setup");
						    
							// Reply layout: byte 0 is the controller ID, bytes 1 and 2 are the
							// serial number high byte first, and each later byte is a capability
							// ID.
							int length = outStr.getLength();
							if (length < 3)
								throw new System.IO.IOException("Invalid response received from setup");
						
							ecuID = outStr.getData(0);
							// Example: bytes 0x01 and 0x2C give 1 * 256 + 44 = 300.
							serialNum = (outStr.getData(1) * 256) + outStr.getData(2);
						
							// Each capability byte claims the next address from the controller's
							// option start. A reply listing IDs 1, 2, 6 puts the fuel table at
							// start, ignition at start + 1 and MAF at start + 2; unlisted IDs also
							// consume an address.
							int curAddr = ECUMap.getOptLocStart(ecuID);
							for (int i = 3; i < length; i++, curAddr++)
							{
								switch (outStr.getData(i))
								{
									
									case FUEL_TABLE_V1_CAPABILITY_ID: 
										capabilities |= FUEL_TABLE_V1_CAPABILITY_MASK;
										fuelTblAddr = curAddr;
										break;
									
									case IGN_TABLE_V1_CAPABILITY_ID: 
										capabilities |= IGN_TABLE_V1_CAPABILITY_MASK;
										ignAdvTblAddr = curAddr;
										break;
									
									case FAN_CONTROL_V1_CAPABILITY_ID: 
										capabilities |= FAN_CONTROL_V1_CAPABILITY_MASK;
										fanCtlAddr = curAddr;
										break;
									
									case RPM_CONTROL_V1_CAPABILITY_ID: 
										capabilities |= RPM_CONTROL_V1_CAPABILITY_MASK;
										rpmTblAddr = curAddr;
										break;
									
									// V1 and V2 of a table write the same address field; if a
									// reply lists both, the later one decides the address while
									// both bits stay set.
									case RPM_CONTROL_V2_CAPABILITY_ID: 
										capabilities |= RPM_CONTROL_V2_CAPABILITY_MASK;
										rpmTblAddr = curAddr;
										break;
									
									case MISC_TOOLS_V1_CAPABILITY_ID: 
										capabilities |= MISC_TOOLS_V1_CAPABILITY_MASK;
										miscToolsAddr = curAddr;
										break;
									
									case MISC_TOOLS_V2_CAPABILITY_ID: 
										capabilities |= MISC_TOOLS_V2_CAPABILITY_MASK;
										miscToolsAddr = curAddr;
										break;
									
									case MAF_COMP_V1_CAPABILITY_ID: 
										capabilities |= MAF_COMP_V1_CAPABILITY_MASK;
										mafCompTblAddr = curAddr;
										break;
									
									case MAF_COMP_V2_CAPABILITY_ID: 
										capabilities |= MAF_COMP_V2_CAPABILITY_MASK;
										mafCompTblAddr = curAddr;
										break;
									
									case ALS_V1_CAPABILITY_ID: 
										capabilities |= ALS_V1_CAPABILITY_MASK;
										alsTblAddr = curAddr;
										break;
									
									case SPEED_DENSITY_V1_CAPABILITY_ID: 
										capabilities |= SPEED_DENSITY_V1_CAPABILITY_MASK;
										sdTblAddr = curAddr;
										break;
									
									case DASH_V1_CAPABILITY_ID: 
										capabilities |= DASH_V1_CAPABILITY_MASK;
										dashTblAddr = curAddr;
										break;
									
									case TPS_V1_CAPABILITY_ID: 
										capabilities |= TPS_V1_CAPABILITY_MASK;
										tpsTblAddr = curAddr;
										break;
									
									// Fan control and misc bits V1 and V2 all use fanCtlAddr, so
									// they are one byte location, read and written by the fan
									// control methods.
									case MISC_BITS_V1_CAPABILITY_ID: 
										capabilities |= MISC_BITS_V1_CAPABILITY_MASK;
										fanCtlAddr = curAddr;
										break;
									
									case MISC_BITS_V2_CAPABILITY_ID: 
										capabilities |= MISC_BITS_V2_CAPABILITY_MASK;
										fanCtlAddr = curAddr;
										break;
									
									case KNOCK_V1_CAPABILITY_ID: 
										capabilities |= KNOCK_V1_CAPABILITY_MASK;
										knockTblAddr = curAddr;
										break;
									case N2O_V1_CAPABILITY_ID:
										capabilities |= N2O_V1_CAPABILITY_MASK;
										n2oTblAddr = curAddr;
										break;
									case N2O_V2_CAPABILITY_ID:
										capabilities |= N2O_V2_CAPABILITY_MASK;
										n2oTblAddr = curAddr;
										break;
								}
							}
							// Runs inside the try, so a failing table read also closes the link.
							// fetchAll clears doFetch, so the check after this block doesn't
							// repeat the read.
							if (fetch)
								fetchAll();
							cleanClose = true;
						}
						finally
						{
							if (cleanClose == false)
								closePorts();
						}
						// Fired only after a successful open; a failed open instead fires
						// ECU_CLOSED through closePorts.
						fireECUEvent(ECUEvent.ECU_OPEN);
					}
				}
				else if (isOpen())
				{
					closePorts();
				}
			
				// Covers a link that was already open when a data-source reset set doFetch again,
				// e.g. after resetLoadedData.
				if (val && doFetch && fetch)
				{
					fetchAll();
				}
				return eos;
			}
		}
		
		/// <summary>
		/// Reads every table the controller supports into the caches by calling the public getter
		/// for each set capability bit. The mask starts at 1 and shifts left each pass; after bit
		/// 31 the shift yields 0 and ends the loop, so all 32 bits are tested.
		/// </summary>
		public virtual void  fetchAll()
		{
			// Cleared before the reads. Otherwise every nested setOnline(true) from
			// hasECUCapability would see doFetch still set and call fetchAll again, without end.
			doFetch = false;
			setOnline(true); //force open
			int mask = 1;
			while (mask != 0)
			{
				if (!hasECUCapability(mask))
				{
					mask <<= 1;
					continue;
				}
				else
				{
					switch (mask)
					{
						case FUEL_TABLE_V1_CAPABILITY_MASK: 
							getFuelTable();
							break;
						
						case IGN_TABLE_V1_CAPABILITY_MASK: 
							getIgnAdvTable();
							break;
						
						case RPM_CONTROL_V1_CAPABILITY_MASK: 
						case RPM_CONTROL_V2_CAPABILITY_MASK: 
							getRPMTable();
							break;
						
						case MISC_TOOLS_V1_CAPABILITY_MASK: 
						case MISC_TOOLS_V2_CAPABILITY_MASK: 
							getMiscTools();
							break;
						
						case MAF_COMP_V1_CAPABILITY_MASK: 
						case MAF_COMP_V2_CAPABILITY_MASK: 
							getMAFCompTable();
							break;
						
						case ALS_V1_CAPABILITY_MASK: 
							getALSTable();
							break;
						
						case SPEED_DENSITY_V1_CAPABILITY_MASK: 
							getSDTable();
							break;
						
						case DASH_V1_CAPABILITY_MASK: 
							getDashTable();
							break;
						
						case TPS_V1_CAPABILITY_MASK: 
							getTPSTable();
							break;
						
						case FAN_CONTROL_V1_CAPABILITY_MASK: 
						case MISC_BITS_V1_CAPABILITY_MASK: 
						case MISC_BITS_V2_CAPABILITY_MASK: 
							getFanControlBits();
							break;
						
						case KNOCK_V1_CAPABILITY_MASK: 
							getKnockTable();
							break;
						
						case N2O_V1_CAPABILITY_MASK: 
						case N2O_V2_CAPABILITY_MASK: 
							getN2OTable();
							break;
					}
					
					mask <<= 1;
				}
			}
		}
		
		/// <summary>
		/// Stops the input stream's reader before closing it. Even if a close throws, the finally
		/// still nulls the socket and streams, clears live capabilities and fires ECU_CLOSED.
		/// </summary>
		internal virtual void  closePorts()
		{
			try
			{
				if (socket != null)
				{
					socket.Close();
				}
				if (eis != null)
				{
					eis.requestStop();
					eis.close();
				}
				if (eos != null)
					eos.close();
			}
			finally
			{
				socket = null;
				eis = null;
				eos = null;
			
				resetECUCapabilities();
				
				fireECUEvent(ECUEvent.ECU_CLOSED);
			}
		}
		
		/// <summary>
		/// Clears everything learned from the version reply. Cached tables are cleared only when no
		/// file is loaded, because then they hold the file's contents, which must survive a
		/// disconnect.
		/// </summary>
		protected internal virtual void  resetECUCapabilities()
		{
			capabilities = 0;
			ecuID = 0;
			serialNum = NULL_SERIAL_NUM;
			
			if (!loadedData)
				resetCacheTables();
			
			ignAdvTblAddr = - 1;
			fuelTblAddr = - 1;
			fanCtlAddr = - 1;
			rpmTblAddr = - 1;
			miscToolsAddr = - 1;
			mafCompTblAddr = - 1;
			alsTblAddr = - 1;
			sdTblAddr = - 1;
			tempTblAddr = - 1;
			dashTblAddr = - 1;
			tpsTblAddr = - 1;
			knockTblAddr = - 1;
			n2oTblAddr = -1;
		}
		
		protected internal virtual void  resetCacheTables()
		{
			cachedIgnAdvTable = null;
			cachedFuelTable = null;
			cachedMAFCompTable = null;
			cachedSDTable = null;
			cachedFanBits = - 1;
			cachedRPMTable = null;
			cachedTPSTable = null;
			cachedKnockTable = null;
			cachedN2OTable = null;
			cachedALSTable = null;
			cachedDashTable = null;
			cachedMiscTools = null;
		}
		
		/// <summary>
		/// Leaves loaded-file mode. It drops the caches only if they held file data, resets the
		/// loaded_ fields, and sets doFetch so the next setOnline may read all tables again.
		/// </summary>
		public virtual void  resetLoadedData()
		{
			if (isLoadedData())
				resetCacheTables();
			
			loaded_versionInd = LATEST_VERSION_IND;
			loaded_capabilities = 0;
			loaded_ecuID = 0;
			loaded_serialNum = NULL_SERIAL_NUM;
			
			loadedData = false;
			doFetch = true;
			
			fireECUEvent(ECUEvent.TYPE_DATASOURCE_RESET);
		}
		
		/// <summary>
		/// With fromECU false and a file loaded, returns the file's ID without connecting;
		/// otherwise connects if needed and returns the live ID.
		/// </summary>
		public virtual int getECUID(bool fromECU)
		{
			if (!fromECU && loadedData)
				return loaded_ecuID;
			else
			{
				setOnline(true);
				return ecuID;
			}
		}
		
		public virtual int getSerialNum(bool fromECU)
		{
			if (!fromECU && loadedData)
				return loaded_serialNum;
			else
			{
				setOnline(true);
				return serialNum;
			}
		}
		
		/// <summary>
		/// Never connects: returns whichever serial number is current, which is NULL_SERIAL_NUM
		/// when neither a file nor a controller has supplied one.
		/// </summary>
		public virtual int checkSerialNum()
		{
			return (loadedData)?loaded_serialNum:serialNum;
		}
		
		/// <summary>
		/// Forces a connection, so this throws when the controller can't be reached. It is true if
		/// any bit of mask is set: mask 0x60 matches a controller with only MAF V2 (0x40).
		/// </summary>
		public virtual bool hasECUCapability(int mask)
		{
			setOnline(true);
			return (capabilities & mask) != 0; //success if non-zero
		}
		
		
		/// <summary>
		/// Never connects: returns defaultValue while offline.
		/// </summary>
		public virtual bool hasECUCapability(int mask, bool defaultValue)
		{
			if (!isOnline())
				return defaultValue;
			else
				return (capabilities & mask) != 0; //success if non-zero
		}
		
		/// <summary>
		/// Answers from the file while one is loaded and from the controller otherwise.
		/// </summary>
		public virtual bool hasReadCapability(int mask)
		{
			if (loadedData)
			{
				return (loaded_capabilities & mask) != 0; //success if non-zero			
			}
			else
			{
				setOnline(true);
				return (capabilities & mask) != 0; //success if non-zero
			}
		}
		
		/// <summary>
		/// The same choice without forcing a connection: offline with no file gives defaultValue.
		/// </summary>
		public virtual bool hasReadCapability(int mask, bool defaultValue)
		{
			if (loadedData)
			{
				return (loaded_capabilities & mask) != 0; //success if non-zero			
			}
			else
			{
				return hasECUCapability(mask, defaultValue);
			}
		}
		
		/// <summary>
		/// With a file loaded, a table missing from it throws NotLoadedException rather than being
		/// fetched from the controller; without a file, controller support is required.
		/// </summary>
		internal virtual void  checkReadCapability(int mask)
		{
			if (loadedData)
			{
				if ((loaded_capabilities & mask) == 0) //success if non-zero
					throw new NotLoadedException("Not in loaded file.  Close file to access ECU.");
			}
			else
			{
				checkECUCapability(mask);
			}
		}
		
		/// <summary>
		/// Connects first so capabilities are current, then throws NotSupportedException when no
		/// bit of mask is set.
		/// </summary>
		internal virtual void  checkECUCapability(int mask)
		{
			setOnline(true);
			if ((capabilities & mask) == 0) //success if non-zero
			{
				throw new NotSupportedException("Operation not supported by ECU.");
			}
		}
		
		/// <summary>
		/// Writes always go to the controller, so it must support the table even with a file
		/// loaded. The masked bits must then also match exactly: for mask 0x60, a file with MAF V1
		/// (0x20) and a controller with MAF V2 (0x40) compare 0x20 with 0x40 and throw
		/// IncompatibleException, since the two layouts differ in length.
		/// </summary>
		public virtual void  checkWriteCapability(int mask)
		{
			checkECUCapability(mask);
			
			if (!loadedData)
				return ;
			
			//check to make sure loaded data is compatible with ECU
			if ((capabilities & mask) != (loaded_capabilities & mask))
				throw new IncompatibleException("Loaded data not compatible with ECU");
		}
		
		/// <summary>
		/// Returns a fresh array, so callers can't change a cache through the returned reference;
		/// null becomes an empty array rather than null.
		/// </summary>
		internal static int[] makeCopy(int[] copyMe)
		{
			int[] copy = null;
			if (copyMe == null)
				copy = new int[0]; //forces empty table
			else
			{
				copy = new int[copyMe.Length];
				Array.Copy(copyMe, 0, copy, 0, copyMe.Length);
			}
			return copy;
		}
		
		/// <summary>
		/// Checks only the live link and the capability bit; like the other has methods below, it
		/// never connects and ignores loaded data.
		/// </summary>
		protected internal virtual bool hasFuelTable()
		{
			return isOpen() & ((capabilities & FUEL_TABLE_V1_CAPABILITY_MASK) != 0);
		}
		
		/// <summary>
		/// Pattern shared by the table getters: check read rights, serve the cache or read the
		/// controller, then in the finally store the result unless a file is loaded. A failed read
		/// leaves fuelTable null, so the finally clears the cache and the next call reads again.
		/// Callers always get a copy.
		/// </summary>
		public int[] getFuelTable()
		{
			checkReadCapability(FUEL_TABLE_V1_CAPABILITY_MASK);
			int[] fuelTable = null;
			try
			{
				if (cachedFuelTable != null)
					fuelTable = cachedFuelTable;
				else
					fuelTable = _getFuelTable();
			}
			finally
			{
				if (!loadedData)
					cachedFuelTable = fuelTable;
			}
			return makeCopy(fuelTable);
		}
		
		/// <summary>
		/// True only when no file is loaded, both arrays exist and every element matches; setters
		/// use it to skip rewriting a table the controller already holds. Different lengths throw
		/// instead of counting as different. The loop's update step does the comparison, and the
		/// loop stops after the first mismatch.
		/// </summary>
		internal virtual bool checkSameCache(int[] left, int[] right)
		{
			bool same = false;
			if ((!loadedData) && (left != null) && (right != null))
			{
				if (left.Length != right.Length)
					throw new System.IO.IOException("Internal error: Table size mismatch");
				
				same = true;
				for (int i = 0; same && (i < left.Length); same = (left[i] == right[i]), i++)
					;
			}
			return same;
		}
		
		/// <summary>
		/// Pattern shared by the table setters: check write rights, skip unchanged data, write,
		/// then cache a copy of what was sent. If the write throws, valToCache is still null and
		/// the finally clears the cache, so the next read fetches the controller's real contents.
		/// With a file loaded the cache, which holds the file, is left untouched.
		/// </summary>
		public void  setFuelTable(int[] newTable)
		{
			checkWriteCapability(FUEL_TABLE_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedFuelTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setFuelTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedFuelTable = valToCache;
			}
		}
		
		/// <summary>
		/// Reads 19 bytes and skips byte 0. Bytes 1 to 16 lose a 128 offset, so 144 becomes 16 and
		/// 112 becomes -16, and bytes 17 and 18 are copied as they are. The result has 18 entries,
		/// the value of N2O_V2_CAPABILITY_ID.
		/// </summary>
		protected internal virtual int[] _getFuelTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & FUEL_TABLE_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList result = getLocs(fuelTblAddr, 19);
				values = new int[N2O_V2_CAPABILITY_ID];
				for (int i = 0; i < 16; i++)
					values[i] = ((int) result[i + 1]) - 128; //gets rid of sign bit and offset
				values[16] = (int) result[17];
				values[17] = (int) result[18];
			}
			else
				throw new System.IO.IOException("Unsupported operation: Fuel Table");
			return values;
		}
		
		/// <summary>
		/// Inverse of _getFuelTable: requires exactly 18 entries, sends a fixed 128 as byte 0, adds
		/// 128 to the 16 signed cells and sends the last two as given, 19 bytes in all.
		/// </summary>
		protected internal virtual void  _setFuelTable(int[] newTable)
		{
			setOnline(true);
			if ((capabilities & FUEL_TABLE_V1_CAPABILITY_MASK) != 0)
			{
				if (newTable.Length != N2O_V2_CAPABILITY_ID)
					throw new System.IO.IOException("Internal error: invalid fuel table");
				
				ArrayList locs = new ArrayList(19);
				locs.Add(128);
				for (int i = 0; i < 16; i++)
					locs.Add((newTable[i] + 128));
				locs.Add(newTable[16]);
				locs.Add(newTable[17]);
				setLocs(fuelTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Fuel Table");
		}
		
		protected internal virtual bool hasIgnAdvTable()
		{
			return isOpen() && ((capabilities & IGN_TABLE_V1_CAPABILITY_MASK) != 0);
		}
		
		
		public int[] getIgnAdvTable()
		{
			checkReadCapability(IGN_TABLE_V1_CAPABILITY_MASK);
			int[] ignAdvTable = null;
			try
			{
				if (cachedIgnAdvTable != null)
					ignAdvTable = cachedIgnAdvTable;
				else
					ignAdvTable = _getIgnAdvTable();
			}
			finally
			{
				if (!loadedData)
					cachedIgnAdvTable = ignAdvTable;
			}
			return makeCopy(ignAdvTable);
		}
		
		public void  setIgnAdvTable(int[] newTable)
		{
			checkWriteCapability(IGN_TABLE_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedIgnAdvTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setIgnAdvTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedIgnAdvTable = valToCache;
			}
		}
		
		/// <summary>
		/// Reads 17 bytes and skips byte 0; each of the 16 cells is stored offset by 128, so a byte
		/// of 138 means 10.
		/// </summary>
		protected internal virtual int[] _getIgnAdvTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & IGN_TABLE_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList result = getLocs(ignAdvTblAddr, 17);
				values = new int[16];
				for (int i = 0; i < 16; i++)
					values[i] = ((int) result[i + 1]) - 128; //gets rid of sign bit and offset
			}
			else
				throw new System.IO.IOException("Unsupported operation: Ignition Advance Table");
			return values;
		}
		
		/// <summary>
		/// Requires 16 cells. Byte 0 is always sent as 128 and each cell as value + 128, so -5 goes
		/// out as 123.
		/// </summary>
		protected internal virtual void  _setIgnAdvTable(int[] newTable)
		{
			setOnline(true);
			if ((capabilities & IGN_TABLE_V1_CAPABILITY_MASK) != 0)
			{
				if (newTable.Length != 16)
					throw new System.IO.IOException("Internal error: invalid ignAdv table");
				
				ArrayList locs = new ArrayList(17);
				locs.Add(128);
				for (int i = 0; i < 16; i++)
					locs.Add((newTable[i] + 128));
				setLocs(ignAdvTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Ignition Advance Table");
		}
		
		protected internal virtual bool hasMAFComp()
		{
			return isOpen() && (((capabilities & MAF_COMP_V1_CAPABILITY_MASK) != 0) || ((capabilities & MAF_COMP_V2_CAPABILITY_MASK) != 0));
		}
		
		public int[] getMAFCompTable()
		{
			checkReadCapability(MAF_COMP_V1_CAPABILITY_MASK | MAF_COMP_V2_CAPABILITY_MASK);
			int[] mafTable = null;
			try
			{
				if (cachedMAFCompTable != null)
					mafTable = cachedMAFCompTable;
				else
					mafTable = _getMAFCompTable();
			}
			finally
			{
				if (!loadedData)
					cachedMAFCompTable = mafTable;
			}
			return makeCopy(mafTable);
		}
		
		/// <summary>
		/// Unlike the other table setters, this one holds the instance lock across the whole check,
		/// compare, write and cache sequence.
		/// </summary>
		public void  setMAFCompTable(int[] newTable)
		{
			lock (this)
			{
				checkWriteCapability(MAF_COMP_V1_CAPABILITY_MASK | MAF_COMP_V2_CAPABILITY_MASK);
				if (checkSameCache(cachedMAFCompTable, newTable))
					return ;
				
				int[] valToCache = null;
				try
				{
					_setMAFCompTable(newTable);
					valToCache = makeCopy(newTable);
				}
				finally
				{
					if (!loadedData)
						cachedMAFCompTable = valToCache;
				}
			}
		}
		
		/// <summary>
		/// V1 is 9 cells offset by 128; V2 adds a tenth byte returned without the offset. V1 is
		/// tested first, so a controller reporting both is read as V1.
		/// </summary>
		protected internal virtual int[] _getMAFCompTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & MAF_COMP_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(mafCompTblAddr, 9);
				values = new int[9];
				for (int i = 0; i < 9; i++)
					values[i] = ((int) locs[i]) - 128;
			}
			else if ((capabilities & MAF_COMP_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(mafCompTblAddr, 10);
				values = new int[10];
				for (int i = 0; i < 9; i++)
					values[i] = ((int) locs[i]) - 128;
				values[9] = (int) locs[9];
			}
			else
				throw new System.IO.IOException("Unsupported operation: MAF Comp Table");
			return values;
		}
		
		/// <summary>
		/// The length must match the variant _getMAFCompTable reads: 9 for V1, 10 for V2.
		/// </summary>
		protected internal virtual void  _setMAFCompTable(int[] newTable)
		{
			setOnline(true);
			if ((capabilities & MAF_COMP_V1_CAPABILITY_MASK) != 0)
			{
				if (newTable.Length != 9)
					throw new System.IO.IOException("Internal error: invalid MAF Comp table");
				
				ArrayList locs = new ArrayList(9);
				for (int i = 0; i < 9; i++)
					locs.Add((newTable[i] + 128));
				setLocs(mafCompTblAddr, locs);
			}
			else if ((capabilities & MAF_COMP_V2_CAPABILITY_MASK) != 0)
			{
				if (newTable.Length != 10)
					throw new System.IO.IOException("Internal error: invalid MAF Comp table");
				
				ArrayList locs = new ArrayList(10);
				for (int i = 0; i < 9; i++)
					locs.Add((newTable[i] + 128));
				locs.Add(newTable[9]);
				setLocs(mafCompTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: MAF Comp Table");
		}
		
		protected internal virtual bool hasSD()
		{
			return isOpen() && ((capabilities & SPEED_DENSITY_V1_CAPABILITY_MASK) != 0);
		}
		
		public int[] getSDTable()
		{
			checkReadCapability(SPEED_DENSITY_V1_CAPABILITY_MASK);
			int[] sdTable = null;
			try
			{
				if (cachedSDTable != null)
					sdTable = cachedSDTable;
				else
					sdTable = _getSDTable();
			}
			finally
			{
				if (!loadedData)
					cachedSDTable = sdTable;
			}
			return makeCopy(sdTable);
		}
		
		public void  setSDTable(int[] newTable)
		{
			checkWriteCapability(SPEED_DENSITY_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedSDTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setSDTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedSDTable = valToCache;
			}
		}
		
		/// <summary>
		/// Reads 20 bytes: the first 17 are signed cells offset by 128, the last 3 are raw bytes.
		/// </summary>
		protected internal virtual int[] _getSDTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & SPEED_DENSITY_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(sdTblAddr, 20);
				values = new int[20];
				int i = 0;
				for (; i < 17; i++)
					values[i] = ((int) locs[i]) - 128;
				for (; i < 20; i++)
					values[i] = (int) locs[i];
			}
			else
				throw new System.IO.IOException("Unsupported operation: SD Table");
			return values;
		}
		
		/// <summary>
		/// Requires 20 entries and applies the same 17/3 split in reverse.
		/// </summary>
		protected internal virtual void  _setSDTable(int[] newTable)
		{
			setOnline(true);
			if ((capabilities & SPEED_DENSITY_V1_CAPABILITY_MASK) != 0)
			{
				if (newTable.Length != 20)
					throw new System.IO.IOException("Internal error: invalid SD table");
				
				ArrayList locs = new ArrayList(20);
				int i = 0;
				for (; i < 17; i++)
					locs.Add((newTable[i] + 128));
				for (; i < 20; i++)
					locs.Add(newTable[i]);
				setLocs(sdTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: SD Table");
		}

		protected internal virtual bool hasMiscBitsControl()
		{
			return isOpen() && ((capabilities & MISC_BITS_V1_CAPABILITY_MASK) != 0 || (capabilities & MISC_BITS_V2_CAPABILITY_MASK) != 0);
		}

		/// <summary>
		/// Misc bits share the fan control byte, so these two accessors forward to the fan methods
		/// and use the same cache.
		/// </summary>
		public int getMiscBitsControl()
		{
			return getFanControlBits();
		}
		
		public void setMiscBitsControl(int val)
		{
			setFanControlBits(val);
		}
		
		protected internal virtual bool hasFanControl()
		{
			return isOpen() && (((capabilities & FAN_CONTROL_V1_CAPABILITY_MASK) != 0) || ((capabilities & MISC_BITS_V1_CAPABILITY_MASK) != 0) || (capabilities & MISC_BITS_V2_CAPABILITY_MASK) != 0);
		}
		
		public int getFanControlBits()
		{
			return getFanControlBits(true);
		}

		/// <summary>
		/// With a file loaded and useLoaded false, it skips the cache, reads the controller
		/// directly and stores nothing. Every other call uses and refreshes the cache as the table
		/// getters do, and the byte itself is returned.
		/// </summary>
		public virtual int getFanControlBits(bool useLoaded)
		{
			bool doCache = true;

			if (loadedData && !useLoaded)
				doCache = false;

			checkReadCapability(FAN_CONTROL_V1_CAPABILITY_MASK | MISC_BITS_V1_CAPABILITY_MASK | MISC_BITS_V2_CAPABILITY_MASK);
			int fanBits = - 1;
			try
			{
				if (doCache && (cachedFanBits != - 1))
					fanBits = cachedFanBits;
				else
					fanBits = _getFanControlBits();
			}
			finally
			{
				if (!loadedData && doCache)
					cachedFanBits = fanBits;
			}
			return fanBits;
		}

		
		/// <summary>
		/// Skips the write when the byte equals the cached one. A cached -1 never matches a real
		/// byte, so an empty cache always writes.
		/// </summary>
		public void  setFanControlBits(int newVal)
		{
			checkWriteCapability(FAN_CONTROL_V1_CAPABILITY_MASK | MISC_BITS_V1_CAPABILITY_MASK | MISC_BITS_V2_CAPABILITY_MASK);
			if ((!loadedData) && (cachedFanBits == newVal))
				return ;
			int valToCache = - 1;
			try
			{
				_setFanControlBits(newVal);
				valToCache = newVal;
			}
			finally
			{
				if (!loadedData)
					cachedFanBits = valToCache;
			}
		}
		
		/// <summary>
		/// Reads the single byte at fanCtlAddr, the address of whichever fan or misc bits
		/// capability the version reply listed last.
		/// </summary>
		protected internal virtual int _getFanControlBits()
		{
			setOnline(true);
			int fanBits = - 1;
			if ((capabilities & FAN_CONTROL_V1_CAPABILITY_MASK) != 0 || (capabilities & MISC_BITS_V1_CAPABILITY_MASK) != 0 || (capabilities & MISC_BITS_V2_CAPABILITY_MASK) != 0)
			{
				fanBits = getLoc8(fanCtlAddr);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Fan Control");
			return fanBits;
		}
		
		protected internal virtual void  _setFanControlBits(int newVal)
		{
			setOnline(true);
			if ((capabilities & FAN_CONTROL_V1_CAPABILITY_MASK) != 0 || (capabilities & MISC_BITS_V1_CAPABILITY_MASK) != 0 || (capabilities & MISC_BITS_V2_CAPABILITY_MASK) != 0)
			{
				setLoc8(fanCtlAddr, newVal);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Fan Control");
		}
		
		protected internal virtual bool hasRPMTable()
		{
			return isOpen() && (((capabilities & RPM_CONTROL_V1_CAPABILITY_MASK) != 0) || ((capabilities & RPM_CONTROL_V2_CAPABILITY_MASK) != 0));
		}
		
		public int[] getRPMTable()
		{
			checkReadCapability(RPM_CONTROL_V1_CAPABILITY_MASK | RPM_CONTROL_V2_CAPABILITY_MASK);
			int[] rpmTable = null;
			try
			{
				if (cachedRPMTable != null)
					rpmTable = cachedRPMTable;
				else
					rpmTable = _getRPMTable();
			}
			finally
			{
				if (!loadedData)
					cachedRPMTable = rpmTable;
			}
			return makeCopy(rpmTable);
		}
		
		public void  setRPMTable(int[] newTable)
		{
			checkWriteCapability(RPM_CONTROL_V1_CAPABILITY_MASK | RPM_CONTROL_V2_CAPABILITY_MASK);
			if (checkSameCache(cachedRPMTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setRPMTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedRPMTable = valToCache;
			}
		}
		
		/// <summary>
		/// V1 reads 5 bytes: byte 0 times 8, then two 16-bit values high byte first, each turned
		/// into 3750000 / value and truncated, e.g. 0x03E8 = 1000 gives 3750. V2 reads 9 bytes:
		/// three such 16-bit values, rounded by adding 0.5, plus two raw bytes.
		/// </summary>
		protected internal virtual int[] _getRPMTable()
		{
			setOnline(true);
			int[] srcTable = null;
			if ((capabilities & RPM_CONTROL_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(rpmTblAddr, 5);
				srcTable = new int[3];
				srcTable[0] = (int) locs[0];
				srcTable[1] = (int) locs[1] * 256 + (int) locs[2];
				srcTable[2] = (int) locs[3] * 256 + (int) locs[4];
				srcTable[0] = srcTable[0] * 8;
				srcTable[1] = (int) (3750000f / srcTable[1]);
				srcTable[2] = (int) (3750000f / srcTable[2]);
			}
			else if ((capabilities & RPM_CONTROL_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(rpmTblAddr, 9);
				srcTable = new int[6];
				srcTable[0] = (int) locs[0];
				srcTable[1] = (int) locs[1] * 256 + (int) locs[2];
				srcTable[2] = (int) locs[3] * 256 + (int) locs[4];
				srcTable[3] = (int) locs[5] * 256 + (int) locs[6];
				srcTable[4] = (int) locs[7];
				srcTable[5] = (int) locs[8];
				srcTable[0] = srcTable[0] * 8;
				srcTable[1] = (int) (3750000f / srcTable[1] + 0.5f);
				srcTable[2] = (int) (3750000f / srcTable[2] + 0.5f);
				srcTable[3] = (int) (3750000f / srcTable[3] + 0.5f);
			}
			else
				throw new System.IO.IOException("Unsupported operation: RPM Table");
			return srcTable;
		}
		
		/// <summary>
		/// Inverse conversion: entry 0 is divided by 8 (800 becomes 100, remainder dropped), and
		/// each speed goes back to 3750000 / rpm, split into high and low bytes, e.g. 3750 gives
		/// 1000 = 0x03, 0xE8. V2 also rounds and appends two single bytes, 9 bytes in all.
		/// </summary>
		protected internal virtual void  _setRPMTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & RPM_CONTROL_V1_CAPABILITY_MASK) != 0)
			{
				int[] memStrct = new int[3];
				memStrct[0] = srcTable[0] / 8;
				memStrct[1] = (int) (3750000f / srcTable[1]);
				memStrct[2] = (int) (3750000f / srcTable[2]);
				
				ArrayList locs = new ArrayList(5);
				// & Byte.MaxValue keeps the low 8 bits, and URShift of the 0xFF00 part gives the
				// high byte.
				locs.Add((memStrct[0] & Byte.MaxValue));
				locs.Add(URShift((memStrct[1] & 65280), 8));
				locs.Add((memStrct[1] & Byte.MaxValue));
				locs.Add(URShift((memStrct[2] & 65280), 8));
				locs.Add((memStrct[2] & Byte.MaxValue));
				
				setLocs(rpmTblAddr, locs);
			}
			else if ((capabilities & RPM_CONTROL_V2_CAPABILITY_MASK) != 0)
			{
				int[] memStrct = new int[6];
				memStrct[0] = srcTable[0] / 8;
				memStrct[1] = (int) (3750000f / srcTable[1] + 0.5f);
				memStrct[2] = (int) (3750000f / srcTable[2] + 0.5f);
				memStrct[3] = (int) (3750000f / srcTable[3] + 0.5f);
				memStrct[4] = srcTable[4];
				memStrct[5] = srcTable[5];
				
				ArrayList locs = new ArrayList(8);
				locs.Add((memStrct[0] & Byte.MaxValue));
				locs.Add(URShift((memStrct[1] & 65280), 8));
				locs.Add((memStrct[1] & Byte.MaxValue));
				locs.Add(URShift((memStrct[2] & 65280), 8));
				locs.Add((memStrct[2] & Byte.MaxValue));
				locs.Add(URShift((memStrct[3] & 65280), 8));
				locs.Add((memStrct[3] & Byte.MaxValue));
				locs.Add((memStrct[4] & Byte.MaxValue));
				locs.Add((memStrct[5] & Byte.MaxValue));
				
				setLocs(rpmTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: RPM Table");
		}
		
		protected internal virtual bool hasDashTable()
		{
			return isOpen() && ((capabilities & DASH_V1_CAPABILITY_MASK) != 0);
		}
		
		public int[] getDashTable()
		{
			checkReadCapability(DASH_V1_CAPABILITY_MASK);
			int[] dashTable = null;
			try
			{
				if (cachedDashTable != null)
					dashTable = cachedDashTable;
				else
					dashTable = _getDashTable();
			}
			finally
			{
				if (!loadedData)
					cachedDashTable = dashTable;
			}
			return makeCopy(dashTable);
		}
		
		public void  setDashTable(int[] newTable)
		{
			checkWriteCapability(DASH_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedDashTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setDashTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedDashTable = valToCache;
			}
		}
		
		/// <summary>
		/// 8 bytes become 6 values. Bytes 1-2 and 3-4 form 16-bit values high byte first, e.g.
		/// 0x01, 0x2C gives 300; the others are single bytes.
		/// </summary>
		protected internal virtual int[] _getDashTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & DASH_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(dashTblAddr, 8);
				values = new int[6];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1] * 256 + (int) locs[2];
				values[2] = (int) locs[3] * 256 + (int) locs[4];
				values[3] = (int) locs[5];
				values[4] = (int) locs[6];
				values[5] = (int) locs[7];
			}
			else
				throw new System.IO.IOException("Unsupported operation: Dash Table");
			return values;
		}
		
		/// <summary>
		/// Splits entries 1 and 2 into high and low bytes and cuts the rest to one byte, so values
		/// above 65535 or 255 lose their upper bits.
		/// </summary>
		protected internal virtual void  _setDashTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & DASH_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(8);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add(URShift((srcTable[1] & 65280), 8));
				locs.Add((srcTable[1] & Byte.MaxValue));
				locs.Add(URShift((srcTable[2] & 65280), 8));
				locs.Add((srcTable[2] & Byte.MaxValue));
				locs.Add((srcTable[3] & Byte.MaxValue));
				locs.Add((srcTable[4] & Byte.MaxValue));
				locs.Add((srcTable[5] & Byte.MaxValue));
				setLocs(dashTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Dash Table");
		}
		
		/// <summary>
		/// Unsigned right shift on an int. Non-negative values use the normal shift. For negative
		/// ones, 2 &lt;&lt; ~bits is added to the sign-filled result; C# uses only the low 5 bits
		/// of a shift count, so this is 2 &lt;&lt; (31 - bits), which cancels the copied sign bits,
		/// e.g. -1 &gt;&gt; 8 plus 2^24 gives 0x00FFFFFF. Callers here mask with 0xFF00 first, so
		/// 0x1234 takes the first branch as 0x1200 and yields 0x12.
		/// </summary>
		public static int URShift(int number, int bits)
		{
			if (number >= 0)
				return number >> bits;
			else
				return (number >> bits) + (2 << ~bits);
		}
		
		public static int URShift(int number, long bits)
		{
			return URShift(number, (int) bits);
		}
		
		protected internal virtual bool hasTPSTable()
		{
			return isOpen() && ((capabilities & TPS_V1_CAPABILITY_MASK) != 0);
		}
		
		public int[] getTPSTable()
		{
			checkReadCapability(TPS_V1_CAPABILITY_MASK);
			int[] tpsTable = null;
			try
			{
				if (cachedTPSTable != null)
					tpsTable = cachedTPSTable;
				else
					tpsTable = _getTPSTable();
			}
			finally
			{
				if (!loadedData)
					cachedTPSTable = tpsTable;
			}
			return makeCopy(tpsTable);
		}
		
		public void  setTPSTable(int[] newTable)
		{
			checkWriteCapability(TPS_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedTPSTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setTPSTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedTPSTable = valToCache;
			}
		}
		
		/// <summary>
		/// Byte 0 is read as a signed byte and negated: 251 is above 127, becomes -5, and is
		/// returned as 5. Byte 1 is offset by 128 and byte 2 is raw.
		/// </summary>
		protected internal virtual int[] _getTPSTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & TPS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(tpsTblAddr, 3);
				values = new int[3];
				values[0] = (int) locs[0];
				if (values[0] > 127) values[0] -= 256;
				values[0] = 0 - values[0];
				values[1] = ((int) locs[1]) - 128; //gets rid of sign bit
				values[2] = (int) locs[2];
			}
			else
				throw new System.IO.IOException("Unsupported operation: TPS Table");
			return values;
		}
		
		/// <summary>
		/// Reverses _getTPSTable: entry 0 of 5 is sent as (0 - 5) &amp; 0xFF = 251, and entry 1 as
		/// value + 128 cut to 8 bits.
		/// </summary>
		protected internal virtual void  _setTPSTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & TPS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(3);
				locs.Add(((0 - srcTable[0]) & Byte.MaxValue));
				locs.Add(((srcTable[1] + 128) & Byte.MaxValue));
				locs.Add((srcTable[2] & Byte.MaxValue));
				setLocs(tpsTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: TPS Table");
		}
		
		protected internal virtual bool hasKnockTable()
		{
			return isOpen() && ((capabilities & KNOCK_V1_CAPABILITY_MASK) != 0);
		}
		
		public int[] getKnockTable()
		{
			checkReadCapability(KNOCK_V1_CAPABILITY_MASK);
			int[] knockTable = null;
			try
			{
				if (cachedKnockTable != null)
					knockTable = cachedKnockTable;
				else
					knockTable = _getKnockTable();
			}
			finally
			{
				if (!loadedData)
					cachedKnockTable = knockTable;
			}
			return makeCopy(knockTable);
		}
		
		public void  setKnockTable(int[] newTable)
		{
			checkWriteCapability(KNOCK_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedKnockTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setKnockTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedKnockTable = valToCache;
			}
		}
		
		/// <summary>
		/// Two raw bytes with no conversion.
		/// </summary>
		protected internal virtual int[] _getKnockTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & KNOCK_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(knockTblAddr, 2);
				values = new int[2];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
			}
			else
				throw new System.IO.IOException("Unsupported operation: Knock Table");
			return values;
		}
		
		protected internal virtual void  _setKnockTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & KNOCK_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(2);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				setLocs(knockTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Knock Table");
		}
		
		protected internal virtual bool hasN2OTable()
		{
			return isOpen() && (((capabilities & N2O_V1_CAPABILITY_MASK) != 0) || ((capabilities & N2O_V2_CAPABILITY_MASK) != 0));
		}
		
		/// <summary>
		/// Same useLoaded rule as getFanControlBits: with a file loaded and useLoaded false, the
		/// controller is read and nothing is cached.
		/// </summary>
		public virtual int[] getN2OTable(bool useLoaded)
		{
			bool doCache = true;
			if (loadedData && !useLoaded)
				doCache = false;

			checkReadCapability(N2O_V1_CAPABILITY_MASK | N2O_V2_CAPABILITY_MASK);
			int[] n2oTable = null;
			try
			{
				if (doCache && (cachedN2OTable != null))
					n2oTable = cachedN2OTable;
				else
					n2oTable = _getN2OTable();
			}
			finally
			{
				if (!loadedData && doCache)
					cachedN2OTable = n2oTable;
			}
			return makeCopy(n2oTable);
		}

		public int[] getN2OTable()
		{
			return getN2OTable(true);
		}
		/// <summary>
		/// V1 is 6 raw bytes and V2 is 7; V1 is tested first.
		/// </summary>
		protected internal virtual int[] _getN2OTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & N2O_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(n2oTblAddr, 6);
				values = new int[6];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
				values[2] = (int) locs[2];
				values[3] = (int) locs[3];
				values[4] = (int) locs[4];
				values[5] = (int) locs[5];
			}
			else if ((capabilities & N2O_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(n2oTblAddr, 7);
				values = new int[7];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
				values[2] = (int) locs[2];
				values[3] = (int) locs[3];
				values[4] = (int) locs[4];
				values[5] = (int) locs[5];
				values[6] = (int) locs[6];
			}
			else
				throw new System.IO.IOException("Unsupported operation: N2O Table");
			return values;
		}


		public void setN2OTable(int[] newTable)
		{
			checkWriteCapability(N2O_V1_CAPABILITY_MASK | N2O_V2_CAPABILITY_MASK);
			if (checkSameCache(cachedN2OTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setN2OTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedN2OTable = valToCache;
			}
		}
		/// <summary>
		/// Needs at least 6 entries for V1 or 7 for V2; each entry is cut to its low 8 bits.
		/// </summary>
		protected internal virtual void _setN2OTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & N2O_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(6);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				locs.Add((srcTable[2] & Byte.MaxValue));
				locs.Add((srcTable[3] & Byte.MaxValue));
				locs.Add((srcTable[4] & Byte.MaxValue));
				locs.Add((srcTable[5] & Byte.MaxValue));
				setLocs(n2oTblAddr, locs);
			}
			else if ((capabilities & N2O_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(7);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				locs.Add((srcTable[2] & Byte.MaxValue));
				locs.Add((srcTable[3] & Byte.MaxValue));
				locs.Add((srcTable[4] & Byte.MaxValue));
				locs.Add((srcTable[5] & Byte.MaxValue));
				locs.Add((srcTable[6] & Byte.MaxValue));
				setLocs(n2oTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: N2O Table");
		}

		protected internal virtual bool hasALSTable()
		{
			return isOpen() && ((capabilities & ALS_V1_CAPABILITY_MASK) != 0);
		}
		
		public int[] getALSTable()
		{
			checkReadCapability(ALS_V1_CAPABILITY_MASK);
			int[] alsTable = null;
			try
			{
				if (cachedALSTable != null)
					alsTable = cachedALSTable;
				else
					alsTable = _getALSTable();
			}
			finally
			{
				if (!loadedData)
					cachedALSTable = alsTable;
			}
			return makeCopy(alsTable);
		}
		
		public void  setALSTable(int[] newTable)
		{
			checkWriteCapability(ALS_V1_CAPABILITY_MASK);
			if (checkSameCache(cachedALSTable, newTable))
				return ;
			int[] valToCache = null;
			try
			{
				_setALSTable(newTable);
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedALSTable = valToCache;
			}
		}
		
		/// <summary>
		/// Reads 7 bytes, all raw except byte 2, which is offset by 128, so 118 reads as -10.
		/// </summary>
		protected internal virtual int[] _getALSTable()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & ALS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(alsTblAddr, 7);
				values = new int[7];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
				values[2] = ((int) locs[2]) - 128; //gets rid of sign bit
				values[3] = (int) locs[3];
				values[4] = (int) locs[4];
				values[5] = (int) locs[5];
				values[6] = (int) locs[6];
			}
			else
				throw new System.IO.IOException("Unsupported operation: ALS Table");
			return values;
		}
		
		/// <summary>
		/// Entry 2 goes out as value + 128 masked to 8 bits; the rest are only masked.
		/// </summary>
		protected internal virtual void  _setALSTable(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & ALS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(7);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				locs.Add(((srcTable[2] + 128) & Byte.MaxValue));
				locs.Add((srcTable[3] & Byte.MaxValue));
				locs.Add((srcTable[4] & Byte.MaxValue));
				locs.Add((srcTable[5] & Byte.MaxValue));
				locs.Add((srcTable[6] & Byte.MaxValue));
				setLocs(alsTblAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: ALS Table");
		}

		protected internal virtual bool hasMiscTools()
		{
			return isOpen() && ((capabilities &(MISC_TOOLS_V1_CAPABILITY_MASK | MISC_TOOLS_V2_CAPABILITY_MASK)) != 0);
		}

		public int[] getMiscTools()
		{
			return getMiscTools(true);
		}

		public virtual int[] getMiscTools(bool useLoaded)
		{
			bool doCache = true;
			if (loadedData && !useLoaded)
				doCache = false;

			checkReadCapability(MISC_TOOLS_V1_CAPABILITY_MASK | MISC_TOOLS_V2_CAPABILITY_MASK);
			int[] miscTools = null;
			try
			{
				if (doCache && (cachedMiscTools != null))
					miscTools = cachedMiscTools;
				else
					miscTools = _getMiscTools();
			}
			finally
			{
				if (!loadedData && doCache)
					cachedMiscTools = miscTools;
			}
			return makeCopy(miscTools);
		}

		public void setMiscTools(int[] newTable)
		{
			checkWriteCapability(MISC_TOOLS_V1_CAPABILITY_MASK | MISC_TOOLS_V2_CAPABILITY_MASK);
			
			// Under V2, a 0 in entry 0 or 2 is sent to the controller as 128, except when no file
			// is loaded and the cache already has 0 there; then it stays 0.
			if((capabilities & MISC_TOOLS_V2_CAPABILITY_MASK) != 0)
			{
				//For V2 Logic -- 0 is a valid field
				//Force differences between cache and user for 0's -- will disable write/cache purge at the end.
				if(newTable[0] == 0)
				{
					// Replaced when a file is loaded, nothing is cached, or the cached entry isn't
					// 0. The caller's array is changed in place.
					if(loadedData || (cachedMiscTools == null) || (cachedMiscTools[0] != 0))					
						newTable[0] = 128;
						
				}
				//3rd Option -- 0 is a valid value for V2
				if(newTable[2] == 0)
				{
					if(loadedData || (cachedMiscTools == null) || (cachedMiscTools[2] != 0))
						newTable[2] = 128;
						
				}
			}
			
			
			//if not forced valid or different, no change to write
			if (checkSameCache(cachedMiscTools, newTable))  
				return ;
			
			int[] valToCache = null;
			try
			{
				_setMiscTools(newTable);
				// After the write, entries 0 and 2 with bit 7 set are turned back to 0 in the
				// caller's array and in the cached copy; any such value, e.g. 200, becomes 0 here.
				if((capabilities & MISC_TOOLS_V2_CAPABILITY_MASK) != 0)
				{
					//For V2 Logic -- 0 is a valid field
					if((newTable[0] & 128) == 128)
						newTable[0] = 0;
					if((newTable[2] & 128) == 128)
						newTable[2] = 0;
				}
				valToCache = makeCopy(newTable);
			}
			finally
			{
				if (!loadedData)
					cachedMiscTools = valToCache;
			}
		}
		/// <summary>
		/// V1 has 2 raw bytes and V2 has 3.
		/// </summary>
		protected internal virtual int[] _getMiscTools()
		{
			setOnline(true);
			int[] values = null;
			if ((capabilities & MISC_TOOLS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(miscToolsAddr, 2);
				values = new int[2];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
				
			}
			else if ((capabilities & MISC_TOOLS_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = getLocs(miscToolsAddr, 3);
				values = new int[3];
				values[0] = (int) locs[0];
				values[1] = (int) locs[1];
				values[2] = (int) locs[2];
			}
			else
				throw new System.IO.IOException("Unsupported operation: Misc Tools");
			return values;
		}
		protected internal virtual void  _setMiscTools(int[] srcTable)
		{
			setOnline(true);
			if ((capabilities & MISC_TOOLS_V1_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(2);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				setLocs(miscToolsAddr, locs);
			}
			else if ((capabilities & MISC_TOOLS_V2_CAPABILITY_MASK) != 0)
			{
				ArrayList locs = new ArrayList(3);
				locs.Add((srcTable[0] & Byte.MaxValue));
				locs.Add((srcTable[1] & Byte.MaxValue));
				locs.Add((srcTable[2] & Byte.MaxValue));
				setLocs(miscToolsAddr, locs);
			}
			else
				throw new System.IO.IOException("Unsupported operation: Misc Tools");
		}

		/// <summary>
		/// A socket link counts as open while TcpClient.Connected is true; otherwise the serial
		/// port decides, and no port means closed.
		/// </summary>
		protected bool isOpen()
		{
			lock (this)
			{
				if (socket != null)
					return socket.Connected;
				if (port == null)
					return false;
				if (port.IsOpen)
					return true;
				return false;
			}
		}
		
		/// <summary>
		/// False whenever the link is closed, since eis is null then.
		/// </summary>
		public bool isStreaming()
		{
			if (eis != null)
				return eis.isStreaming();
			else
				return false;
		}

		/// <summary>
		/// Write command 1 carries the address, then at most 32 values of one byte each; any
		/// further values are dropped. It connects first if needed.
		/// </summary>
		public virtual void  setLocs(int loc, ArrayList valuesVec)
		{
			lock (this)
			{
				setOnline(true);
				//this should throw error if servicing outstanding server
				
				ECUCmd inCmd = new ECUCmd(1);
				inCmd.addAddrBits(loc);
				
				System.Collections.IEnumerator e = valuesVec.GetEnumerator();
				for (int i = 0; i < 32 && e.MoveNext(); i++)
				{
					inCmd.add8Bits((int) e.Current);
				}
				eos.writeCmd(inCmd, true);
			}
		}
		
		public virtual void  setLoc8(int loc, int value)
		{
			lock (this)
			{
				ArrayList aryVal = new ArrayList(1);
				aryVal.Add(value);
				setLocs(loc, aryVal);
			}
		}
		
		/// <summary>
		/// Read command 2 carries the address and byte count; the reply's data bytes come back as
		/// boxed ints. A null reply gives an empty list, and callers that index into it then get
		/// ArgumentOutOfRangeException.
		/// </summary>
		public virtual ArrayList getLocs(int loc, int length)
		{
			lock (this)
			{
				setOnline(true);
				//this should throw error if servicing outstanding server
				ECUCmd inCmd = new ECUCmd(2);
				inCmd.addAddrBits(loc);
				inCmd.add8Bits(length);
				ECUCmd outCmd = eos.writeCmd(inCmd, true);
				
				if (outCmd == null)
					return new ArrayList();
				
				int len = outCmd.getLength();
				ArrayList locs = new ArrayList(len);
				for (int i = 0; i < len; i++)
				{
					locs.Add(outCmd.getData(i));
				}
				
				return locs;
			}
		}
		
		/// <summary>
		/// Returns the first byte of a one-byte read.
		/// </summary>
		public virtual int getLoc8(int loc)
		{
			lock (this)
			{
				ArrayList locs = getLocs(loc, 1);
				int ret = (int) locs[0];
				return ret;
			}
		}
		
		/// <summary>
		/// Command 3 with up to 16 addresses from the list; entries past 16 are ignored.
		/// </summary>
		public void  setTable(ArrayList addrsVec)
		{
			lock (this)
			{
				setOnline(true);
				//this should throw error if servicing outstanding server
				ECUCmd inCmd = new ECUCmd(3);
				
				System.Collections.IEnumerator e = addrsVec.GetEnumerator();
				for (int i = 0; e.MoveNext() & i < 16; i++)
				{
					inCmd.addAddrBits((int) e.Current);
				}
				eos.writeCmd(inCmd, true);
			}
		}
		/// <summary>
		/// Command 4. Values are decoded with getAddrData, and a value above 255 moves the index
		/// one extra place, so it takes two positions in the reply.
		/// </summary>
		public ArrayList getTable()
		{
			lock (this)
			{
				setOnline(true);
				//this should throw error if servicing outstanding server
				ECUCmd inCmd = new ECUCmd(4);
				ECUCmd outCmd = eos.writeCmd(inCmd, true);
				
				if (outCmd == null)
				{
					return new ArrayList();
				}
				
				int len = outCmd.getLength();
				ArrayList locs = new ArrayList(len);
				for (int i = 0; i < len; i++)
				{
					int temp = outCmd.getAddrData(i);
					if (temp > 255) i++; //advance 1 on ref26
					locs.Add(temp);
				}
				return locs;
			}
		}
		
		/// <summary>
		/// Command 5, decoded the same way as getTable.
		/// </summary>
		public ArrayList getBase()
		{
			lock (this)
			{
				setOnline(true);
				//this should throw error if servicing outstanding server
				ECUCmd inCmd = new ECUCmd(5);
				ECUCmd outCmd = eos.writeCmd(inCmd, true);
				
				if (outCmd == null)
					return new ArrayList();
				
				int len = outCmd.getLength();
				ArrayList locs = new ArrayList(len);
				for (int i = 0; i < len; i++)
				{
					int temp = outCmd.getAddrData(i);
					if (temp > 255) i++; //advance 1 on ref26
					locs.Add(temp);
				}
				return locs;
			}
		}
		
		
		/// <summary>
		/// Start is command 6 and stop is command 7, with on passed as writeCmd's second argument.
		/// Stop gets three tries, with random 250 to 500 ms pauses after IOExceptions, while start
		/// gets one; after a failure one more attempt runs, and its exception propagates. The
		/// stream events and the input stream's flag change only after the command goes through.
		/// </summary>
		public void  setStreamState(bool on)
		{
			lock (this)
			{
				Random rand = new Random();
				
				setOnline(true);
				
				ECUCmd inCmd = null;
				if (on)
					inCmd = new ECUCmd(6);
				else
					inCmd = new ECUCmd(7);
				
				bool success = false;
				int attempts = 1;
				if (!on)
					attempts = 3; //do it up to 3 times if failures for multiple users
				
				for (int i = 0; !success && i < attempts; i++)
				{
					try
					{
						eos.writeCmd(inCmd, on);
						success = true;
					}
					catch (System.IO.IOException e)
					{
						try
						{
							Thread.Sleep(250 + (int) (rand.NextDouble() * 250));
						}
						catch (System.Threading.ThreadStateException e2)
						{
						}
					}
				}
				if (!success)
					eos.writeCmd(inCmd, on); //retry if we failed to start last time
				
				if (on)
					fireECUEvent(ECUEvent.ECU_STREAM_START);
				else
					fireECUEvent(ECUEvent.ECU_STREAM_STOP);
				
				eis.setStreaming(on);
			}
		}
		
		/// <summary>
		/// Command 9 with argument 0 returns codes as byte pairs, high byte first: 0x01, 0x33 gives
		/// 307. A null reply yields an empty list.
		/// </summary>
		public ArrayList getDTCs()
		{
			lock (this)
			{
				setOnline(true);
				
				ECUCmd inCmd = new ECUCmd(9);
				inCmd.add8Bits(0);
				
				ECUCmd outCmd = eos.writeCmd(inCmd, true);
				
				if (outCmd == null)
					return new ArrayList();
				int length = outCmd.getLength();
				ArrayList locs = new ArrayList(length / 2);
				
				for (int i = 0; i < length; i += 2)
				{
					locs.Add(((outCmd.getData(i) * 256) + outCmd.getData(i + 1)));
				}
				
				return locs;
			}
		}
		
		/// <summary>
		/// Command 9 with argument 255; the reply is not read.
		/// </summary>
		public void  clearDTCs()
		{
			lock (this)
			{
				setOnline(true);
				
				ECUCmd inCmd = new ECUCmd(9);
				inCmd.add8Bits(255);
				
				eos.writeCmd(inCmd, true);
			}
		}
		
		/// <summary>
		/// Attaches to the current input stream only. Each connection builds new streams in
		/// startReadThread, so listeners must be added again after reconnecting, and calls made
		/// while closed do nothing. Removal works with a new delegate because delegates compare
		/// equal by target and method.
		/// </summary>
		public virtual void  addCmdInputListener(ECUCmdInputStreamListener obj)
		{
			lock (this)
			{
				if (eis != null)
					eis.gotStreamEvt += new gotStreamHandler(obj.gotStreamData);
			}
		}
		public virtual void  removeCmdInputListener(ECUCmdInputStreamListener obj)
		{
			lock (this)
			{
				if (eis != null)
					eis.gotStreamEvt -= new gotStreamHandler(obj.gotStreamData);
			}
		}
		
		/// <summary>
		/// Bound to the current output stream, with the same reconnect rule as the input listeners.
		/// </summary>
		public virtual void  addCmdOutputListener(ECUCmdOutputStreamListener obj)
		{
			lock (this)
			{
				if (eos != null)
					eos.addECUCmdOutputStreamListener(obj);
			}
		}
	
		public virtual void  removeCmdOutputListener(ECUCmdOutputStreamListener obj)
		{
			lock (this)
			{
				if (eos != null)
					eos.removeECUCmdOutputStreamListener(obj);
			}
		}
		
		// Open the communication port.
		protected internal virtual void openCommPort(String commPort)
		{
			lock (this)
			{
				try{
                                       
				port = new SerialPort(commPort);
				
				
                // 9600 baud when the selected controller ID shares a bit with ALL_2G_ECU_IDS,
                // otherwise 1952. Both use 8 data bits, no parity, one stop bit, no handshake and
                // reads that wait with no timeout.
                if ((Environment.getSelectedECUID() & ECUMap.ALL_2G_ECU_IDS) != 0)
				{
					port.BaudRate = 9600;
					port.DataBits = 8;
					port.Parity = System.IO.Ports.Parity.None;
					port.StopBits = StopBits.One;
					port.ReadBufferSize = 1024;
					port.ReadTimeout = -1;
					port.Handshake = Handshake.None;
				}
				else
				{
					port.BaudRate = 1952;
					port.DataBits = 8;
					port.Parity = System.IO.Ports.Parity.None;
					port.StopBits = StopBits.One;
					port.ReadBufferSize = 1024;
					port.ReadTimeout = -1;
					port.Handshake = Handshake.None;			
					
				}
					// Opening starts the reader thread on the port's base stream. On any failure
					// the port is closed and set to null, and the error is rethrown as an
					// IOException carrying only its message.
					port.Open();
					startReadThread(port.BaseStream);
					
				}
				catch (System.Exception ioe)
				{
					if (port != null)
					{
						try
						{
							port.Close();
						}
						catch (System.Exception e)
						{
						}
						port = null;
					}
					throw new System.IO.IOException(ioe.Message);
				}
			}
		}

		/// <summary>
		/// Builds the command input stream on the raw stream, then the output stream linked to that
		/// input stream and to this instance. The input loop runs on a background thread at
		/// above-normal priority, so it doesn't keep the process alive.
		/// </summary>
		private void startReadThread(Stream stream)
		{
			eis = new ECUCmdInputStream(stream);
			eos = new ECUCmdOutputStream(eis, stream, this);
			readthread = new System.Threading.Thread(new System.Threading.ThreadStart(eis.Run));
			readthread.Name = "read thread";
			readthread.IsBackground = true;
			readthread.Priority = System.Threading.ThreadPriority.AboveNormal;
			readthread.Start();
			
			fireECUEvent(drarono.event1.ECUEvent.ECU_READ_THREAD_OPENED);
		}

		/// <summary>
		/// Connects to localhost on portNum; any failure is rethrown as an IOException with the
		/// caught exception's message.
		/// </summary>
		protected internal virtual void  openSocket(int portNum)
		{
			lock (this)
			{
				try
				{
					socket = new System.Net.Sockets.TcpClient("localhost", portNum);
					startReadThread(socket.GetStream());
				}
				catch (System.Exception ioe)
				{
					throw new System.IO.IOException(ioe.Message);
				}
			}
		}

		/// <summary>
		/// True when at least one table cache is set or fan bits are cached.
		/// </summary>
		public virtual bool hasCacheData()
		{
			lock (this)
			{
				return !((cachedIgnAdvTable == null && cachedFuelTable == null && cachedMAFCompTable == null && cachedSDTable == null && cachedRPMTable == null && cachedTPSTable == null && cachedKnockTable == null && cachedN2OTable == null && cachedALSTable == null && cachedDashTable == null) && cachedMiscTools == null && cachedFanBits == - 1);
			}
		}
		private void  InitBlock()
		{
			versionInd = LATEST_VERSION_IND;
			capabilities = 0;
			ecuID = 0;
			serialNum = NULL_SERIAL_NUM;
			loaded_versionInd = LATEST_VERSION_IND;
			loaded_capabilities = 0;
			loaded_ecuID = 0;
			loaded_serialNum = NULL_SERIAL_NUM;
			cloneList = new ArrayList();
			listenerList = new ArrayList();
		}

		/// <summary>
		/// Sends every cached table to the controller through the public setters. With no file
		/// loaded, each setter compares the cache with itself and returns early, so writes happen
		/// only while loaded data is present. A setter that throws, for example for a table the
		/// controller lacks, stops the remaining pushes.
		/// </summary>
		public virtual void  pushAllCache()
		{
			lock (this)
			{
				if (cachedIgnAdvTable != null)
					setIgnAdvTable(cachedIgnAdvTable);
				if (cachedFuelTable != null)
					setFuelTable(cachedFuelTable);
				if (cachedMAFCompTable != null)
					setMAFCompTable(cachedMAFCompTable);
				if (cachedSDTable != null)
					setSDTable(cachedSDTable);
				if (cachedFanBits != - 1)
					setFanControlBits(cachedFanBits);
				if (cachedRPMTable != null)
					setRPMTable(cachedRPMTable);
				if (cachedTPSTable != null)
					setTPSTable(cachedTPSTable);
				if (cachedKnockTable != null)
					setKnockTable(cachedKnockTable);
				if (cachedN2OTable != null)
					setN2OTable(cachedN2OTable);
				if (cachedALSTable != null)
					setALSTable(cachedALSTable);
				if (cachedDashTable != null)
					setDashTable(cachedDashTable);
				if (cachedMiscTools != null)
					setMiscTools(cachedMiscTools);
			}
		}
		/// <summary>
		/// For each non-null cache, ORs in that table's active capability bits. A cached MAF table
		/// with a live controller reporting V2 contributes 0x4000. Saved files store this mask as
		/// their capabilities.
		/// </summary>
		public int getCacheMask()
		{
			lock (this)
			{
				int mask = 0;
				mask |= checkMask(cachedIgnAdvTable, IGN_TABLE_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedFuelTable, FUEL_TABLE_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedMAFCompTable, MAF_COMP_V1_CAPABILITY_MASK | MAF_COMP_V2_CAPABILITY_MASK);
				mask |= checkMask(cachedSDTable, SPEED_DENSITY_V1_CAPABILITY_MASK);
				// The fan byte is credited to whichever of fan control and misc bits V1/V2 is
				// active.
				mask |= checkMask(cachedFanBits, MISC_BITS_V1_CAPABILITY_MASK | MISC_BITS_V2_CAPABILITY_MASK | FAN_CONTROL_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedRPMTable, RPM_CONTROL_V1_CAPABILITY_MASK | RPM_CONTROL_V2_CAPABILITY_MASK);
				mask |= checkMask(cachedTPSTable, TPS_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedKnockTable, KNOCK_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedN2OTable, N2O_V1_CAPABILITY_MASK | N2O_V2_CAPABILITY_MASK);
				mask |= checkMask(cachedALSTable, ALS_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedDashTable, DASH_V1_CAPABILITY_MASK);
				mask |= checkMask(cachedMiscTools, MISC_TOOLS_V1_CAPABILITY_MASK | MISC_TOOLS_V2_CAPABILITY_MASK);
				return mask;
			}
		}
		internal virtual int checkMask(int[] table, int mask)
		{
			// Capabilities come from the file while loaded, so the mask describes where the cached
			// data came from.
			int cap = capabilities;
			if (loadedData)
				cap = loaded_capabilities;
			
			if (table == null)
				return 0;
			else
				return cap & mask;
		}
		
		/// <summary>
		/// Overload for the fan byte, where -1 stands for no value.
		/// </summary>
		internal virtual int checkMask(int value, int mask)
		{
			int cap = capabilities;
			if (loadedData)
				cap = loaded_capabilities;
			
			if (value == - 1)
				return 0;
			else
				return cap & mask;
		}
		
		/// <summary>
		/// Opens the file read-only and closes the reader even when readData throws.
		/// </summary>
		public virtual void  load(System.String _filename)
		{
			lock (this)
			{
				BinaryReader reader = new BinaryReader(new FileStream(_filename, FileMode.Open, FileAccess.Read));
				try
				{
					readData(reader);
				}
				finally
				{
					reader.Close();
				}
			}
		}

		public virtual void  saveAs(System.String _filename)
		{
			lock (this)
			{
				// FileMode.Create replaces any existing file of that name.
				BinaryWriter os = new BinaryWriter(new FileStream(_filename,FileMode.Create));
				writeData(os);
				os.Close();
			}
		}
		
		/// <summary>
		/// File layout: magic number, version and a has-data flag, then the cache mask, controller
		/// ID and serial number. Then come the twelve cached values in fixed order, with the fan
		/// byte as a plain int between the SD and RPM tables. Each int passes through
		/// Dataset.ConvertEndianInt, and _readData must read in exactly this order.
		/// </summary>
		public virtual void  writeData(BinaryWriter os)
		{
			lock (this)
			{
				os.Write(Dataset.ConvertEndianInt(magicNum));
				os.Write(Dataset.ConvertEndianInt(versionInd));
				if (!hasCacheData())
				{
					// A file with no cache data ends after three ints; this 0 skips conversion,
					// and zero has the same bytes in either order.
					os.Write(0); //no cache data
					return ;
				}
				else
					os.Write(Dataset.ConvertEndianInt(1)); //yes, has cache data
				
				os.Write(Dataset.ConvertEndianInt(getCacheMask()));
				// ID and serial come from the file while one is loaded, so re-saving a loaded file
				// keeps its identity.
				os.Write(Dataset.ConvertEndianInt((loadedData)?loaded_ecuID:ecuID));
				os.Write(Dataset.ConvertEndianInt(checkSerialNum()));
				
				writeArray(os, cachedIgnAdvTable);
				writeArray(os, cachedFuelTable);
				writeArray(os, cachedMAFCompTable);
				writeArray(os, cachedSDTable);
				os.Write(Dataset.ConvertEndianInt(cachedFanBits));
				writeArray(os, cachedRPMTable);
				writeArray(os, cachedTPSTable);
				writeArray(os, cachedKnockTable);
				writeArray(os, cachedN2OTable);
				writeArray(os, cachedALSTable);
				writeArray(os, cachedDashTable);
				writeArray(os, cachedMiscTools);
			}
		}
		
		/// <summary>
		/// On success, loadedData becomes whether the file had cache data, so a file without data
		/// leaves loaded mode off. Any exception closes the controller link. TYPE_DATASOURCE_RESET
		/// fires in both cases.
		/// </summary>
		public virtual void  readData(BinaryReader reader)
		{
			lock (this)
			{
				bool cleanClose = false;
				bool hasCacheData = false;
				try
				{
					hasCacheData = _readData(reader);
					cleanClose = true;
				}
				finally
				{
					if (cleanClose)
						loadedData = hasCacheData;
					else
						closePorts();
					fireECUEvent(ECUEvent.TYPE_DATASOURCE_RESET);
				}
			}
		}
		/// <summary>
		/// Reads in writeData's order. Tables go straight into the caches, so a read that fails
		/// partway leaves the earlier caches replaced.
		/// </summary>
		internal virtual bool _readData(BinaryReader reader)
		{
			lock (this)
			{
				int mn = Dataset.ConvertEndianInt(reader.ReadInt32());
				if (mn != magicNum)
					throw new System.IO.IOException("Not an ECU config file");
				int ecuver = Dataset.ConvertEndianInt(reader.ReadInt32());
				int has_data = Dataset.ConvertEndianInt(reader.ReadInt32());
				
				// Returns before touching any cache or loaded_ field, so a file without data
				// leaves the current data in place.
				if (has_data == 0)
					return false;
				
				int cp = Dataset.ConvertEndianInt(reader.ReadInt32());
				int id = Dataset.ConvertEndianInt(reader.ReadInt32());
				int sn = Dataset.ConvertEndianInt(reader.ReadInt32());
				
				loaded_versionInd = ecuver;
				loaded_capabilities = cp;
				loaded_ecuID = id;
				loaded_serialNum = sn;
				
				cachedIgnAdvTable = readArray(reader);
				cachedFuelTable = readArray(reader);
				cachedMAFCompTable = readArray(reader);
				cachedSDTable = readArray(reader);
				cachedFanBits = Dataset.ConvertEndianInt(reader.ReadInt32());
				cachedRPMTable = readArray(reader);
				cachedTPSTable = readArray(reader);
				cachedKnockTable = readArray(reader);
				cachedN2OTable = readArray(reader);
				cachedALSTable = readArray(reader);
				cachedDashTable = readArray(reader);
				cachedMiscTools = readArray(reader);

				return true;
			}
		}
		
		/// <summary>
		/// Writes the length first, then the elements; -1 encodes null so readArray can restore it.
		/// </summary>
		internal static void  writeArray(BinaryWriter os, int[] arry)
		{
			if (arry == null)
			{
				os.Write(Dataset.ConvertEndianInt(- 1));
				return ;
			}
			os.Write(Dataset.ConvertEndianInt(arry.Length));
			for (int i = 0; i < arry.Length; i++)
			{
				os.Write(Dataset.ConvertEndianInt(arry[i]));
			}
		}
		
		/// <summary>
		/// Any negative length gives null. On a seekable stream the length is checked against the
		/// remaining bytes before allocating, computed as long so a huge count can't overflow:
		/// length 1000 needs 4000 bytes, so with 40 left it throws EndOfStreamException.
		/// </summary>
		internal static int[] readArray(BinaryReader reader)
		{
			int length = Dataset.ConvertEndianInt(reader.ReadInt32());
			
			if (length < 0)
				return null;
			
			Stream baseStream = reader.BaseStream;
			if (baseStream.CanSeek && ((long) length * 4) > (baseStream.Length - baseStream.Position))
				throw new System.IO.EndOfStreamException("Invalid table length in file");
			
			int[] arry = new int[length];
			for (int i = 0; i < length; i++)
			{
				arry[i] = Dataset.ConvertEndianInt(reader.ReadInt32());
			}
			return arry;
		}
	}
}
