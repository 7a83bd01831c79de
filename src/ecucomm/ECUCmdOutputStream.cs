using System;
using System.Collections;
using System.IO;

namespace drarono.ecucomm
{
	/// <summary>Sends commands to the ECU and waits for their replies.</summary>
	public class ECUCmdOutputStream
	{
		internal const int REPLY_TIMEOUT_MS = 3000;
		internal const int NO_WAIT_TIMEOUT_MS = 1000;

		private ECUCmdInputStream eis;
		private Stream output;
		private ArrayList listeners = new ArrayList();

		public ECUCmdOutputStream(ECUCmdInputStream _eis, Stream _output, ECU ecu)
		{
			eis = _eis;
			output = _output;
		}

		/// <summary>
		/// Sends cmd and returns the ECU's reply. When waitForReply is set, a missing reply throws;
		/// otherwise a short wait that finds none returns null. A refusal always throws.
		/// </summary>
		public ECUCmd writeCmd(ECUCmd cmd, bool waitForReply)
		{
			// Commands are serialised because the input side holds only one reply slot for one
			// waiter.
			lock (this)
			{
				foreach (ECUCmdOutputStreamListener l in listeners)
					l.sendingECUCmd();
				// Any leftover reply is dropped before sending, so a late reply to an earlier
				// command with the same code is not taken as this one's.
				eis.clearReply();
				byte[] frame = cmd.getFrame(ECUCmd.COMMAND);
				output.Write(frame, 0, frame.Length);
				output.Flush();
				foreach (ECUCmdOutputStreamListener l in listeners)
					l.wroteECUCmdOutputData(frame.Length);

				ECUCmd reply = eis.waitReply(cmd.getCmd(), waitForReply ? REPLY_TIMEOUT_MS : NO_WAIT_TIMEOUT_MS);
				// A frame with the matching command code but any kind other than REPLY is reported
				// as a refusal and throws below.
				bool good = reply != null && reply.getKind() == ECUCmd.REPLY;
				foreach (ECUCmdOutputStreamListener l in listeners)
					l.gotReply(good);
				if (reply == null)
				{
					if (waitForReply)
						throw new IOException("No reply from ECU to " + cmd);
					return null;
				}
				if (!good)
					throw new IOException("ECU refused " + cmd);
				return reply;
			}
		}

		public void close()
		{
			output.Close();
		}

		public void addECUCmdOutputStreamListener(ECUCmdOutputStreamListener l)
		{
			listeners.Add(l);
		}

		public void removeECUCmdOutputStreamListener(ECUCmdOutputStreamListener l)
		{
			listeners.Remove(l);
		}
	}
}
