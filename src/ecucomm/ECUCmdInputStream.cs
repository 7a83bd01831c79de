using System;
using System.IO;
using System.Threading;

namespace drarono.ecucomm
{
	/// <summary>
	/// The ECU's side of the link: its read thread hands stream frames to gotStreamEvt while
	/// streaming, and replies to the command that ECUCmdOutputStream is waiting on.
	/// </summary>
	public class ECUCmdInputStream
	{
		public event gotStreamHandler gotStreamEvt;

		private Stream input;
		private volatile bool stopRequested = false;
		private volatile bool streaming = false;
		private bool closed = false;
		private ECUCmd reply = null;

		public ECUCmdInputStream(Stream _input)
		{
			input = _input;
		}

		/// <summary>The read thread.</summary>
		public void Run()
		{
			try
			{
				while (!stopRequested)
				{
					ECUCmd frame;
					try
					{
						frame = ECUCmd.readFrame(input);
					}
					catch (InvalidDataException e)
					{
						// one frame spoiled by line noise: its bytes are read, so the next one starts clean
						Console.WriteLine(e.Message);
						continue;
					}
					if (frame.getKind() == ECUCmd.STREAM)
					{
						// The delegate is copied to a local so that an unsubscribe between the
						// null check and the call cannot leave a null to invoke.
						gotStreamHandler handler = gotStreamEvt;
						if (streaming && handler != null)
							handleStream(handler, frame);
					}
					else
					{
						lock (this)
						{
							reply = frame;
							Monitor.PulseAll(this);
						}
					}
				}
			}
			catch (Exception)
			{
				// the link closed
			}
			finally
			{
				// Waking waiters here lets waitReply return null right away when the link closes,
				// instead of running out its timeout.
				lock (this)
				{
					closed = true;
					Monitor.PulseAll(this);
				}
			}
		}

		private static void handleStream(gotStreamHandler handler, ECUCmd frame)
		{
			int[] buf = new int[frame.getLength()];
			for (int i = 0; i < buf.Length; i++)
				buf[i] = frame.getData(i);
			// Without this catch, a throwing handler would reach the outer catch and end the read
			// loop.
			try
			{
				handler(buf, 0, buf.Length);
			}
			catch (Exception e)
			{
				Console.WriteLine("Stream data not handled: " + e.Message);
			}
		}

		/// <summary>Forgets any reply that came too late for its command.</summary>
		internal void clearReply()
		{
			lock (this)
			{
				reply = null;
			}
		}

		/// <summary>Waits for the reply to command cmd; null if none comes in time.</summary>
		internal ECUCmd waitReply(int cmd, int timeoutMs)
		{
			DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
			lock (this)
			{
				// A reply for a different command does not end the wait. Monitor.Wait releases the
				// lock so the read thread can store the awaited reply.
				while (!closed && (reply == null || reply.getCmd() != cmd))
				{
					// The remaining time is recomputed on every pass, because any PulseAll, such
					// as a reply to another command, wakes the wait early.
					int left = (int)(end - DateTime.Now).TotalMilliseconds;
					if (left <= 0)
						return null;
					Monitor.Wait(this, left);
				}
				// The loop can also end because the link closed, with no matching reply stored;
				// that case returns null.
				ECUCmd got = (reply != null && reply.getCmd() == cmd) ? reply : null;
				reply = null;
				return got;
			}
		}

		public void requestStop()
		{
			stopRequested = true;
		}

		public void close()
		{
			input.Close();
		}

		public bool isStreaming()
		{
			return streaming;
		}

		public void setStreaming(bool on)
		{
			streaming = on;
		}
	}
}
