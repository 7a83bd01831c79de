using System;
using System.Reflection;
using System.IO;
using drarono.data;
namespace drarono
{
	internal class Debug
	{
		public static int DBG_PORTS_MASK = 0x01;
		public static int DBG_IO_MASK = 0x02;
		public static int DBG_PREFS_MASK = 0x04;
		
		/// <summary>
		/// True only when every bit of mask is set in the debug setting, so a combined mask needs
		/// all of its flags on.
		/// </summary>
		public static bool doDebug(int mask)
		{
			return (drarono.data.Environment.getDebug() & mask) == mask;
		}
		
		/// <summary>
		/// writer kept open for appending to debug.txt
		/// </summary>
		private static System.IO.StreamWriter writer = null;
		private static bool triedwriting = false;
		public static void  logLine(System.String line)
		{
			logLine(line, false);
		}
		
		public static void  logErr(System.String line)
		{
			logLine(line, true);
		}
		
		public static void  logLine(System.String line, bool doErr)
		{
			//get the location of the program
			System.String curdir = System.Reflection.Assembly.GetCallingAssembly().Location;
			
			//get the parent folder
			System.String parentFolder = System.IO.Path.GetDirectoryName(curdir);
			System.String debugfile = System.IO.Path.Combine(parentFolder, "debug.txt");
			
			//print it to the console first
			if (doErr)
				System.Console.WriteLine(line);
			
			//if writer exists use it
			//in the event it hasn't been created yet, try to create it and print the message
			//if it has been tried already and failed don't try again
			//if we can't make the writer just return
			if (writer == null)
			{
				// The file is opened at most once per run; after a failed open, every later call
				// skips the file.
				if (triedwriting)
					return ;
				triedwriting = true;
				try
				{
					writer = new System.IO.StreamWriter(debugfile, true);
				}
				catch (System.Exception)
				{
					return ;
				}
			}
			
			// Write errors are swallowed so that logging never throws into the caller.
			try
			{
				writer.WriteLine(line);
				// Flushing each line keeps the file complete even if the writer is never closed.
				writer.Flush();
			}
			catch
			{
			}
		}
	}
}
