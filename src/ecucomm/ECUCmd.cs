using System;
using System.Collections;
using System.IO;

namespace drarono.ecucomm
{
	/// <summary>
	/// A command to the ECU, or a frame from it.
	/// </summary>
	/// <remarks>
	/// Wire format, both ways, one frame:  KIND|CMD, N, DATA[0..N-1], SUM
	///   KIND|CMD  the command number (1-63), with KIND in the top two bits:
	///             0x00 a command to the ECU, 0x80 the ECU's reply to that command,
	///             0xC0 the ECU's refusal of it (unknown command, location or length), 0x40 a stream frame.
	///   N         how many data bytes follow (0-255)
	///   SUM       the low byte of the sum of every byte before it in the frame
	/// A location is one data byte when it is below 0xF0 (RAM and DSMLink's option tables); a location
	/// from 0xF000 up (registers) is two, high byte first: a first byte of 0xF0 or more starts a two byte location.
	///
	/// Commands (data sent / data replied):
	///   1 write locations   LOC, VALUE... (up to 32)          / nothing
	///   2 read locations    LOC, COUNT                         / COUNT values from LOC on
	///   3 set extra table   LOC... (up to 16)                  / nothing
	///   4 get extra table   nothing                            / the extra table's LOCs
	///   5 get base table    nothing                            / the base table's LOCs (always logged)
	///   6 stream on         nothing                            / nothing, then stream frames
	///   7 stream off        nothing                            / nothing
	///   8 setup             nothing                            / ECU ID, serial high, serial low, then one capability
	///                                                            ID per option table, the first at ECUMap.getOptLocStart
	///   9 DTCs              0 to read, 255 to clear            / two bytes a stored code, high byte first
	/// Stream frames (about every 50 ms while on): clock high, clock low (4 us ticks), then the value of each
	/// base table location and each extra table location, in order, one or two bytes by the location's width.
	/// </remarks>
	public class ECUCmd
	{
		public const int COMMAND = 0x00;
		public const int STREAM = 0x40;
		public const int REPLY = 0x80;
		public const int ERROR = 0xC0;

		private int cmd;
		private int kind = COMMAND;
		private ArrayList data = new ArrayList();

		public ECUCmd(int _cmd)
		{
			cmd = _cmd;
		}

		public int getCmd()
		{
			return cmd;
		}

		public int getKind()
		{
			return kind;
		}

		public int getLength()
		{
			return data.Count;
		}

		public int getData(int i)
		{
			return (int)data[i];
		}

		/// <summary>The location starting at data slot i; one above 255 takes slots i and i+1.</summary>
		public int getAddrData(int i)
		{
			int hi = getData(i);
			// A first byte of 0xF0 or more joins the next byte, so 0xF1 0x23 gives 0xF123. If that
			// byte is the last slot, it is returned alone.
			if (hi >= 0xF0 && i + 1 < data.Count)
				return hi * 256 + getData(i + 1);
			return hi;
		}

		public void addAddrBits(int addr)
		{
			// The high byte goes first, as getAddrData expects.
			if (addr > 0xFF)
				add8Bits(addr >> 8);
			add8Bits(addr);
		}

		public void add8Bits(int value)
		{
			// Data slots only ever hold 0-255, so getFrame's byte casts lose nothing.
			data.Add(value & 0xFF);
		}

		/// <summary>This command as a frame of the given kind.</summary>
		public byte[] getFrame(int _kind)
		{
			byte[] frame = new byte[data.Count + 3];
			frame[0] = (byte)(_kind | cmd);
			frame[1] = (byte)data.Count;
			for (int i = 0; i < data.Count; i++)
				frame[i + 2] = (byte)getData(i);
			int sum = 0;
			for (int i = 0; i < frame.Length - 1; i++)
				sum += frame[i];
			// Casting keeps only the low byte of the sum. For example, a read of 4 values from
			// location 0x10 is 0x02 0x02 0x10 0x04 with sum 0x18.
			frame[frame.Length - 1] = (byte)sum;
			return frame;
		}

		/// <summary>Reads one frame; throws at the end of the stream or on a bad checksum.</summary>
		public static ECUCmd readFrame(Stream input)
		{
			int head = readByte(input);
			int len = readByte(input);
			// The low six bits are the command number and the top two are the kind, so one byte
			// carries both.
			ECUCmd frame = new ECUCmd(head & 0x3F);
			frame.kind = head & 0xC0;
			int sum = head + len;
			for (int i = 0; i < len; i++)
			{
				int b = readByte(input);
				frame.data.Add(b);
				sum += b;
			}
			// Every byte before the checksum (head, length and data) is summed and masked to its
			// low byte, matching how getFrame builds it.
			if ((sum & 0xFF) != readByte(input))
				throw new InvalidDataException("Bad checksum from ECU");
			return frame;
		}

		private static int readByte(Stream input)
		{
			int b = input.ReadByte();
			// Stream.ReadByte returns -1 at the end of the stream.
			if (b == -1)
				throw new EndOfStreamException("ECU connection closed");
			return b;
		}

		public override string ToString()
		{
			return "ECUCmd " + cmd;
		}
	}
}
