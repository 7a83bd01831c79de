// STAND-IN: this program stands in for the DSM ECU running DSMLink firmware, a device these machines
// lack. It listens on 127.0.0.1:PORT and answers the DSMLink protocol of ECUCmd (framing, commands,
// stream frames) from its own memory image, seeded with plausible values, while a short engine run
// (idle, a pull through the gears, coast down) moves the sensor values.
//   mono ECUStandIn.exe PORT 1G|2G [V1|V2]     (V2 tables by default; a 2G V1 ECU reports ID 0x01)
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using drarono.ecucomm;

namespace drarono.standin
{
	public class ECUStandIn
	{
		private int ecuID;
		private int serialNum = 0x1234;
		private Hashtable tables = new Hashtable();   // option location -> its table's bytes
		private Hashtable values = new Hashtable();   // location -> its value
		private ArrayList baseLocs = new ArrayList();
		private ArrayList extraLocs = new ArrayList();
		private ArrayList dtcs = new ArrayList();
		private ArrayList capabilityIDs = new ArrayList();
		private DateTime startTime = DateTime.Now;
		private TcpListener listener;

		public static void Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: ECUStandIn PORT 1G|2G [V1|V2]");
				System.Environment.Exit(2);
			}
			ECUStandIn ecu = new ECUStandIn(args[1] == "1G", args.Length < 3 || args[2] != "V1");
			ecu.start(Convert.ToInt32(args[0]));
			Console.WriteLine("ECU stand-in (" + ECUMap.getECUDisplayName(ecu.ecuID) + ") on 127.0.0.1:" + ecu.getPort());
			Thread.Sleep(Timeout.Infinite);
		}

		public ECUStandIn(bool oneG, bool v2)
		{
			ecuID = oneG ? ECUMap.ECU_93_V1_ID : (v2 ? ECUMap.ECU_95_V2_ID : ECUMap.ECU_95_V1_ID);
			int loc = ECUMap.getOptLocStart(ecuID);
			// one option table a capability, laid out as ECU.setOnline reads them
			addTable(loc++, ECU.FUEL_TABLE_V1_CAPABILITY_ID, new int[] { 128, 128, 130, 132, 134, 128, 128, 128, 126, 124, 128, 128, 128, 128, 128, 128, 128, 0, 0 });
			addTable(loc++, ECU.IGN_TABLE_V1_CAPABILITY_ID, new int[] { 128, 128, 128, 127, 126, 125, 124, 123, 122, 128, 128, 128, 128, 128, 128, 128, 128 });
			if (v2)
				addTable(loc++, ECU.RPM_CONTROL_V2_CAPABILITY_ID, new int[] { 106, 536 >> 8, 536 & 255, 937 >> 8, 937 & 255, 750 >> 8, 750 & 255, 0, 0 });
			else
				addTable(loc++, ECU.RPM_CONTROL_V1_CAPABILITY_ID, new int[] { 106, 536 >> 8, 536 & 255, 937 >> 8, 937 & 255 });
			addTable(loc++, v2 ? ECU.MISC_TOOLS_V2_CAPABILITY_ID : ECU.MISC_TOOLS_V1_CAPABILITY_ID, v2 ? new int[] { 0x02, 0, 0 } : new int[] { 0x02, 0 });
			int[] maf = { 128, 128, 130, 132, 128, 128, 126, 128, 128, 3 };
			addTable(loc++, v2 ? ECU.MAF_COMP_V2_CAPABILITY_ID : ECU.MAF_COMP_V1_CAPABILITY_ID, v2 ? maf : slice(maf, 9));
			addTable(loc++, ECU.ALS_V1_CAPABILITY_ID, new int[] { 0, 100, 128, 50, 20, 0, 0 });
			addTable(loc++, ECU.SPEED_DENSITY_V1_CAPABILITY_ID, new int[] { 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 128, 0, 0, 0x40 });
			addTable(loc++, ECU.DASH_V1_CAPABILITY_ID, new int[] { 0, 0x1F, 0x40, 0x0B, 0xB8, 100, 150, 0 });
			addTable(loc++, ECU.TPS_V1_CAPABILITY_ID, new int[] { 0, 128, 0 });
			addTable(loc++, v2 ? ECU.MISC_BITS_V2_CAPABILITY_ID : ECU.MISC_BITS_V1_CAPABILITY_ID, new int[] { 0 });
			addTable(loc++, ECU.KNOCK_V1_CAPABILITY_ID, new int[] { 20, 40 });
			int[] n2o = { 94, 156, 80, 30, 4, 0, 3 };
			addTable(loc++, v2 ? ECU.N2O_V2_CAPABILITY_ID : ECU.N2O_V1_CAPABILITY_ID, v2 ? n2o : slice(n2o, 6));

			string timing = oneG ? ECUMap.LOC_ToolIgnDelay : ECUMap.LOC_AdjToolIgnDelay;
			string hwBits = oneG ? ECUMap.LOC_AlteredHwBits1 : ECUMap.LOC_SavedHwBits1;
			foreach (string name in new string[] { ECUMap.LOC_RawMPR, ECUMap.LOC_LatestSpeed, ECUMap.LOC_RawThrotPos, timing,
				ECUMap.LOC_KnockRetard, ECUMap.LOC_RawCoolantTemp, ECUMap.LOC_TBCrctdAirVolPerRev, ECUMap.LOC_InjOnTime, hwBits })
				baseLocs.Add(addr(name));
			set(ECUMap.LOC_RawCoolantTemp, 28);
			set(ECUMap.LOC_RawIntakeTemp, 60);
			set(ECUMap.LOC_RawBatVolts, 190);
			set(ECUMap.LOC_RawBaroPress, 100);
			set(ECUMap.LOC_LTFuelTrim1, 128);
			set(ECUMap.LOC_LTFuelTrim2, 130);
			set(ECUMap.LOC_LTFuelTrim3, 127);
			set(ECUMap.LOC_STFuelTrim, 128);
			set(ECUMap.LOC_RawMDPSensor, 80);
			if (oneG)
				dtcs.AddRange(new int[] { 0x11, 0x24 });
			else
				dtcs.AddRange(new int[] { 0x0130, 0x0420, 0x1400 });
			run(0);
		}

		private static int[] slice(int[] a, int len)
		{
			int[] s = new int[len];
			Array.Copy(a, s, len);
			return s;
		}

		private void addTable(int loc, int capabilityID, int[] table)
		{
			capabilityIDs.Add(capabilityID);
			tables[loc] = table;
		}

		private int addr(string name)
		{
			return ECUMap.getLocByName(ecuID, name).getAddress();
		}

		private void set(string name, int value)
		{
			values[addr(name)] = value;
		}

		private int get(int loc)
		{
			object v = values[loc];
			return v == null ? 0 : (int)v;
		}

		/// <summary>The engine at t seconds into a 20 s run: idle, a pull to 6500 rpm, then coasting down.</summary>
		private void run(double t)
		{
			t = t % 20;
			double rpm = 800, mph = 0, throttle = 0, gPerRev = 0.35;
			if (t >= 5 && t < 15)
			{
				double pull = (t - 5) / 10;
				rpm = 2500 + 4000 * ((pull * 3) % 1);
				mph = 70 * pull;
				throttle = 95;
				gPerRev = 2.2;
			}
			else if (t >= 15)
			{
				double coast = (t - 15) / 5;
				rpm = 3000 - 2200 * coast;
				mph = 70 * (1 - coast);
				gPerRev = 0.3;
			}
			double timing = throttle > 0 ? 14 : 10;
			set(ECUMap.LOC_RawMPR, (int)(3750000 / rpm));
			set(ECUMap.LOC_LatestSpeed, (int)(mph / 1.2425));
			set(ECUMap.LOC_RawThrotPos, (int)(32 + throttle * 223 / 100));
			set(ECUMap.LOC_AdjToolIgnDelay, (int)((61.5 - timing) * 255 / 90));
			set(ECUMap.LOC_KnockRetard, throttle > 0 && t % 3 < 0.5 ? 17 : 0);
			set(ECUMap.LOC_TBCrctdAirVolPerRev, (int)(gPerRev * 256));
			set(ECUMap.LOC_InjOnTime, (int)(1500 + gPerRev * 3500));
			set(ECUMap.LOC_RawFrO2Volts, (int)(100 + 80 * Math.Sin(t * 6)));
			int hw = throttle > 0 ? 0 : 128;
			if (ecuID == ECUMap.ECU_93_V1_ID)
			{
				set(ECUMap.LOC_ToolIgnDelay, get(addr(ECUMap.LOC_AdjToolIgnDelay)));
				set(ECUMap.LOC_AlteredHwBits1, hw);
			}
			else
				set(ECUMap.LOC_SavedHwBits1, hw);
		}

		public void start(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread t = new Thread(new ThreadStart(accept));
			t.IsBackground = true;
			t.Start();
		}

		public int getPort()
		{
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void stop()
		{
			listener.Stop();
		}

		private void accept()
		{
			try
			{
				while (true)
				{
					TcpClient client = listener.AcceptTcpClient();
					Thread t = new Thread(new ParameterizedThreadStart(serve));
					t.IsBackground = true;
					t.Start(client);
				}
			}
			catch (SocketException)
			{
				// stopped
			}
		}

		/// <summary>Answers one connection's commands, and streams while asked to.</summary>
		private void serve(object o)
		{
			TcpClient client = (TcpClient)o;
			Stream stream = client.GetStream();
			Timer streamer = null;
			try
			{
				while (true)
				{
					ECUCmd cmd = ECUCmd.readFrame(stream);
					ECUCmd reply = new ECUCmd(cmd.getCmd());
					int kind = ECUCmd.REPLY;
					lock (this)
					{
						if (!answer(cmd, reply))
							kind = ECUCmd.ERROR;
					}
					if (kind == ECUCmd.REPLY && cmd.getCmd() == 7 && streamer != null)
					{
						streamer.Dispose();
						streamer = null;
					}
					send(stream, reply.getFrame(kind));
					if (kind == ECUCmd.REPLY && cmd.getCmd() == 6 && streamer == null)
						streamer = new Timer(new TimerCallback(streamFrame), stream, 50, 50);
				}
			}
			catch (Exception)
			{
				// the program went offline, or sent a spoiled frame
			}
			finally
			{
				if (streamer != null)
					streamer.Dispose();
				client.Close();
			}
		}

		private static void send(Stream stream, byte[] frame)
		{
			lock (stream)
			{
				stream.Write(frame, 0, frame.Length);
				stream.Flush();
			}
		}

		private void streamFrame(object o)
		{
			ECUCmd frame = new ECUCmd(0);
			lock (this)
			{
				double seconds = (DateTime.Now - startTime).TotalSeconds;
				run(seconds);
				int clock = (int)(seconds * 250000) & 0xFFFF;	// 4 us ticks
				frame.add8Bits(clock >> 8);
				frame.add8Bits(clock);
				ArrayList locs = new ArrayList(baseLocs);
				locs.AddRange(extraLocs);
				foreach (int loc in locs)
				{
					if (ECUMap.getLocByAddr(ecuID, loc).getWidth() == 2)
						frame.add8Bits(get(loc) >> 8);
					frame.add8Bits(get(loc));
				}
			}
			try
			{
				send((Stream)o, frame.getFrame(ECUCmd.STREAM));
			}
			catch (Exception)
			{
				// the connection closed
			}
		}

		/// <summary>Carries out cmd, filling reply; false to refuse it.</summary>
		private bool answer(ECUCmd cmd, ECUCmd reply)
		{
			int len = cmd.getLength();
			switch (cmd.getCmd())
			{
				case 1:
				case 2:
				{
					if (len < 1)
						return false;
					int loc = cmd.getAddrData(0);
					int first = loc > 255 ? 2 : 1;
					int[] table = (int[])tables[loc];
					if (cmd.getCmd() == 2)
					{
						int count = len > first ? cmd.getData(first) : 0;
						if (table != null && count > table.Length)
							return false;
						for (int i = 0; i < count; i++)
							reply.add8Bits(table != null ? table[i] : get(loc + i));
						return true;
					}
					if (table != null && len - first > table.Length)
						return false;
					for (int i = first; i < len; i++)
					{
						if (table != null)
							table[i - first] = cmd.getData(i);
						else
							values[loc + i - first] = cmd.getData(i);
					}
					return true;
				}
				case 3:
					extraLocs = readLocs(cmd);
					return extraLocs.Count <= 16;
				case 4:
				case 5:
					foreach (int loc in (cmd.getCmd() == 4 ? extraLocs : baseLocs))
						reply.addAddrBits(loc);
					return true;
				case 6:
				case 7:
					return true;
				case 8:
					reply.add8Bits(ecuID);
					reply.add8Bits(serialNum >> 8);
					reply.add8Bits(serialNum);
					foreach (int id in capabilityIDs)
						reply.add8Bits(id);
					return true;
				case 9:
					if (len == 1 && cmd.getData(0) == 255)
						dtcs.Clear();
					else if (len == 1 && cmd.getData(0) == 0)
					{
						foreach (int dtc in dtcs)
						{
							reply.add8Bits(dtc >> 8);
							reply.add8Bits(dtc);
						}
					}
					else
						return false;
					return true;
			}
			return false;
		}

		private static ArrayList readLocs(ECUCmd cmd)
		{
			ArrayList locs = new ArrayList();
			for (int i = 0; i < cmd.getLength(); i++)
			{
				int loc = cmd.getAddrData(i);
				if (loc > 255)
					i++;
				locs.Add(loc);
			}
			return locs;
		}

		/// <summary>The table of a capability, for tests to look at.</summary>
		public int[] getTable(int capabilityID)
		{
			lock (this)
			{
				int loc = ECUMap.getOptLocStart(ecuID) + capabilityIDs.IndexOf(capabilityID);
				return (int[])((int[])tables[loc]).Clone();
			}
		}

		public int getDTCCount()
		{
			lock (this)
			{
				return dtcs.Count;
			}
		}
	}
}
