/*
 * Runs one ECU job on a worker thread in a fixed order: Run disables the main window through
 * Invoke, then calls getData, then doGet if getData returned true, then Looping, and finally
 * disposes the progress form and re-enables the main window. Any exception thrown along the way is
 * stored in failureException and sent through cleanuprun and failurerun. Those restore the same UI
 * and show a message chosen by handleECUException. CaptureThread and the MenuJobThread subclasses
 * fill in the hooks for single menu actions. Properties is a string table read and written in the
 * Java-style key=value text format, with an optional chain of defaults.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using drarono.data;
using drarono.ecucomm;


namespace drarono
{
   // common for all ECU calls
   public abstract class CommandThread
   {
      public Form parentFrame=null;// form should get killed with progress one it done
      public Form mainframe=null;  // form to disable when this is run
      /// <summary>
      /// Set true on the failure path and when getData returns false; the normal path through doGet
      /// does not set it in this class.
      /// </summary>
      public bool gotevent;
      /// <summary>
      /// Read by cleanuprun, which does nothing while this is null.
      /// </summary>
      internal Exception failureException=null;

      /// <summary>
      /// Run calls only getData, doGet and Looping, in that order, and ignores doGet's return
      /// value; doUIupdate and pushData are not called from this class.
      /// </summary>
      public abstract void doUIupdate();
      public abstract void pushData();
      public abstract Boolean getData();
      public abstract Boolean doGet();
      public abstract void Looping();

      public CommandThread()
      {
         gotevent = false;
      }

      /// <summary>
      /// Runs off the UI thread, so every form change goes through Invoke. If getData, doGet or
      /// Looping throws, the skipped restore steps are done by failurerun instead.
      /// </summary>
      internal virtual void Run() 
      {           
         // MainDisable walks mainframe.Menu, so a main form given here must have a menu.
         if(mainframe!=null)
            mainframe.Invoke(new System.EventHandler(MainDisable));

         try
         {
            // When getData reports false, doGet is skipped, but Looping still runs and the UI is
            // still restored below.
            if (getData())
            {
               doGet();
            }
            else
            {
               cleanuprun();
               gotevent = true;
            }
            Looping();
            if (parentFrame!=null)
               parentFrame.Invoke(new System.EventHandler(KillFrame));
         
            if(mainframe!=null)	
               mainframe.Invoke(new System.EventHandler(MainEnable));
         }
         catch (Exception e)
         {
            // Must be stored before cleanuprun, which reads it to decide whether to run
            // failurerun.
            failureException = e;
            cleanuprun();
            gotevent = true;
         }
         
      }

      /// <summary>
      /// Only the KillFrame Invoke is guarded, so a progress form that cannot be disposed does not
      /// stop the main window from being re-enabled.
      /// </summary>
      public void failurerun(Exception e)
      {
         try
         {
            if(parentFrame!=null)
            {
               parentFrame.Invoke(new System.EventHandler(KillFrame));
            }
         }
         catch (Exception) {}
         
         if(mainframe!=null)	
         {
            mainframe.Invoke(new System.EventHandler(MainEnable));
         }
         // Called on the worker thread; MessageBox.Show blocks that thread until the user closes
         // the message.
         handleECUException(e);
      }

      public void cleanuprun()
      {
         if (failureException != null)
            failurerun(failureException);
      }

      /// <summary>
      /// Runs on the UI thread through Invoke; parentFrame keeps its reference after disposal.
      /// </summary>
      public void KillFrame(Object o, EventArgs e)
      {
         if(parentFrame!=null)
            parentFrame.Dispose();
      }

      /// <summary>
      /// Visits only top-level menu items, not their submenus, and throws if mainframe or its Menu
      /// is null.
      /// </summary>
      public void MainEnable(Object o, EventArgs e)
      {
         for(int i=0;i < mainframe.Menu.MenuItems.Count;i++)
            mainframe.Menu.MenuItems[i].Enabled=true;
         mainframe.Enabled=true;
      }

      public void MainDisable(Object o, EventArgs e)
      {
         for(int i=0;i < mainframe.Menu.MenuItems.Count;i++)
            mainframe.Menu.MenuItems[i].Enabled=false;
         mainframe.Enabled=false;
      }

      /// <summary>
      /// Order matters: drarono.data.NotSupportedException derives from IOException, so testing
      /// IOException first would give it the generic IO text.
      /// </summary>
      internal static void handleECUException(Exception e)
      {
         // display an appropriate message.
         // Catch the most specific type first and work down.
         if (e is NotLoadedException)
         {
            MessageBox.Show(
               "Loaded file does not contain requested data.\nClose data file first to access ECU.");
         } 
        else if (e is drarono.data.IncompatibleException)
         {
            // ECU problem
            MessageBox.Show(
               "Loaded data is not compatible with ECU feature set.",
               "FAILED");
      }
         else if (e is drarono.data.NotSupportedException)
      {
         // ECU issue
         MessageBox.Show(
               "ECU does not support requested operation.",
            "FAILED");
         }
         else if (e is System.IO.IOException)
         {
         MessageBox.Show(
               "IO failed: " + e.Message,
            "FAILED");
         }
         else if (e is ObjectDisposedException)
         {
         // its possible that some things fail later because things have been disposed with some programs.
         // do not notify user of these
            return;
         }
         else
         {
            // The concatenation uses e.ToString(), so the box shows the exception type and stack
            // trace as well as the message.
            MessageBox.Show(
               "Failed: " + e, 
               "FAILED");
      }
   }

   }

   /// <summary>
   /// Starts a data capture into a new file in the last save directory. Because getData always
   /// returns true, Run always reaches doGet.
   /// </summary>
   class CaptureThread : CommandThread
   {
      public Form testform;

      public override Boolean doGet()
      {
         //generate new Capture filename
         String[] captureDT;
         char[] splitter={'/',':',' '};
         String NewCaptureFile = data.Environment.getLastSaveDirectory();
         // Both parts follow the current culture's short formats. The time is appended with no
         // separator, but since every piece is rejoined without separators, pieces that merge here
         // do not change the result.
         String NewCaptureDT = DateTime.Now.ToShortDateString();
         NewCaptureDT += DateTime.Now.ToShortTimeString();
         captureDT = NewCaptureDT.Split(splitter);
         NewCaptureDT = "";
         // The last split piece is left out; for a time ending in an AM/PM marker, that piece is
         // the marker.
         for (int ii=0; ii < captureDT.Length-1; ii++)
            NewCaptureDT += captureDT[ii]; //construct run date/time (mm/dd/yy hh:mm -> mmddyyhhmm)
         
         String rnn = "run" + NewCaptureDT + "-1.dat";

         data.Environment.setAutoFilenameOnCapture(true);
         FileInfo fi1 = new FileInfo(Path.Combine(NewCaptureFile,rnn));

         // Each pass splits off the extension (using .dat when there is no dot) and rewrites the
         // text after the last '-'. A trailing '-' gets '1', a name with no '-' gets '-2', and a
         // numeric suffix is incremented, so run…-1.dat becomes run…-2.dat, then run…-3.dat.
         while(fi1.Exists)
         {
            int ccode =rnn.LastIndexOf('.');
            String ccode2=".dat";
            if(ccode!=-1)
            {
               ccode2=rnn.Substring(ccode);
               rnn=rnn.Substring(0,ccode);
            }
            ccode=rnn.LastIndexOf('-');

            if(ccode==(rnn.Length-1))
               rnn=rnn+"1";
            else if(ccode==-1)
               rnn=rnn+"-2";
            else
            {
               int cnbr=1;
               try
               {
                  // A non-numeric or out-of-range suffix throws here before cnbr or rnn change, so
                  // '-1' is appended to the whole stem, e.g. run-x becomes run-x-1.
                  cnbr=Convert.ToInt32(rnn.Substring(ccode+1));
                  cnbr=cnbr+1;
                  rnn=rnn.Substring(0,ccode);
               }
               catch (Exception ) {}
               rnn = rnn + "-" + Convert.ToString(cnbr);
            }
            rnn+=ccode2;
            fi1 = new FileInfo(Path.Combine(NewCaptureFile,rnn));
         }
         //new capture filename = runmmddyyhhmm-n - always >1
         data.Dataset ds=data.Dataset.getInstance();
         ds.startCapture(fi1.FullName);

         return true;
      }
      public override void doUIupdate()
      {
      }

      public override void pushData()
      {
      
      }

      public override Boolean getData()
      {
         return true;
      }

      public override void Looping()
      {
      }
   }

   // a menu job done in one step on its thread (doGet), with no screen of its own
   abstract class MenuJobThread : CommandThread
   {
      public override void doUIupdate() {}
      public override void pushData() {}
      /// <summary>
      /// Returning true sends Run straight to the subclass's doGet.
      /// </summary>
      public override Boolean getData() { return true; }
      public override void Looping() {}
   }

   // ECU > Online / Offline, as the menu item's text says
   class DoOnlineThread : MenuJobThread
   {
      public String text;

      public override Boolean doGet()
      {
         // Any text other than exactly "Online", null included, sets the ECU offline.
         data.Environment.getECU().setOnline(text == "Online");
         return true;
      }
   }

   // Stream > Stream On / Stream Off, as the menu item's text says
   class StreamCommandThread : MenuJobThread
   {
      public String input;

      public override Boolean doGet()
      {
         // Exact match only; any other input, null included, turns streaming off.
         if (input == "Stream On")
            data.Dataset.getInstance().startCapture(null);   // into memory: a capture's or loaded file's name goes
         else
            data.Environment.getECU().setStreamState(false);
         return true;
      }
   }

   // Stream > Capture Stop
   class doStopThread : MenuJobThread
   {
      public override Boolean doGet()
      {
         data.Dataset.getInstance().stopCapture();
         return true;
      }
   }

   // Load/Save > Load From ECU: reads every table the ECU has into its cache
   class LoadAllThread : MenuJobThread
   {
      public override Boolean doGet()
      {
         data.Environment.getECU().fetchAll();
         return true;
      }
   }

   public class Properties : Hashtable
   {
      /// <summary>
      /// Used only for lookups; load, setProperty and store read and write this table alone.
      /// </summary>
      protected Properties defaults;
 
      public Properties()
      {
         defaults = null;
      }
 
      public Properties(Properties defaults)
      {
         this.defaults = defaults;
      }
 
      /// <summary>
      /// Hashtable.Add throws on an existing key, hence the Remove; the net effect equals assigning
      /// through the indexer.
      /// </summary>
      public void setProperty(String key, String val)
      {
         if ( this.ContainsKey(key) )  Remove(key);  
         this.Add(key, val);
      }
 
      //inputstream is kind of a pain here, so will use streamreader
      public void load(StreamReader reader)
      {
         // Reads to the end of the stream and then closes the reader, so the caller must not reuse
         // it. A later line with the same key overwrites an earlier one.
         while (true)
         {
            String str = reader.ReadLine();//apparently there isn't a "read in newline sequence", so we'll deal with
            if (str == null)
            {
               reader.Close();
               return;
            }
            if (str.Length > 0)
            {
               char firstChar = str[0];
               // Only '#' or a space in the first column skips the line, so a space-indented entry
               // is ignored whole while a tab-indented one is parsed.
               if ((firstChar != '#') && (firstChar != ' '))		//skip comments
               {
                  // An odd number of trailing backslashes joins the next line: the last backslash
                  // is dropped and the next line's leading whitespace is removed, so a=1\ followed
                  // by '   2' gives a=12.
                  while(continueLine(str))
                  {
                     String nextLine = reader.ReadLine();
                     if (nextLine == null) nextLine = String.Empty;
                     String loppedLine = str.Substring(0, str.Length-1);
	     
                     // Advance beyond whitespace on new line
                     int startIndex=0;
                     for (startIndex=0; startIndex<nextLine.Length; startIndex++)
                        if (whiteSpaceChars.IndexOf(nextLine[startIndex]) == -1)
                           break;
                     nextLine = nextLine.Substring(startIndex);
	     
                     str = loppedLine+nextLine;
                  }
                  //Find start of key
                  int len = str.Length;
                  int keyStart;
                  for (keyStart=0; keyStart<len; keyStart++)
                     if (whiteSpaceChars.IndexOf(str[keyStart]) == -1)
                        break;
     
                  //Find separation between key and value
                  int separatorIndex;
                  // Stops at the first '=', ':' or whitespace. A backslash skips the next
                  // character, so an escaped separator stays in the key. With no separator, the
                  // whole line is the key and the value is empty.
                  for (separatorIndex=keyStart; separatorIndex<len; separatorIndex++)
                  {
                     char currentChar = str[separatorIndex];
                     if (currentChar == '\\') separatorIndex++;
                     else if (keyValueSeparators.IndexOf(currentChar) != -1)
                        break;
                  }
	  
                  //Skip over whitespace after key if any
                  int valueIndex;
                  // Skips whitespace, then at most one '=' or ':', then more whitespace. For 'name
                  // = Bob' the separator is the space at 4, the '=' at 5 is skipped, and the value
                  // starts at 7.
                  for (valueIndex=separatorIndex+1; valueIndex<len; valueIndex++)
                     if (whiteSpaceChars.IndexOf(str[valueIndex]) == -1) break;
                  if (valueIndex < len)
                     if (strictKeyValueSeparators.IndexOf(str[valueIndex]) != -1)
                        valueIndex++;
	  
                  //Skip over whitespace after value if any
                  for (; valueIndex<len; valueIndex++)
                     if (whiteSpaceChars.IndexOf(str[valueIndex]) == -1)
                        break;
	  
                  String key = str.Substring(keyStart, separatorIndex - keyStart);
                  String value = (separatorIndex < len) ? str.Substring(valueIndex, len-valueIndex) : "";
	  
                  //Convert then Store key and value
                  key = loadConvert(key);
                  value = loadConvert(value);
                  this[key] = value;
               }
            }
         }
      }
 
      /// <summary>
      /// Two trailing backslashes are one escaped backslash and do not continue the line; one or
      /// three do.
      /// </summary>
      private Boolean continueLine(String line)
      {
         int slashCount = 0;
         int index = line.Length - 1;
         while ((index >= 0) && (line[index--]=='\\')) slashCount++;
             	
         return (slashCount % 2 == 1);
      }
 
      //JAVA comments: Converts encoded &#92;uxxxx to unicode chars
      //and changes special saved chars to their original forms
      private String loadConvert (String theString)
      {
         // Hex digits may be in either case. Any other escaped character is kept without its
         // backslash. A non-hex digit throws a plain Exception, and an escape cut off at the end
         // of the string indexes past it and throws.
         char aChar;
         int len = theString.Length;
         StringBuilder outBuffer = new StringBuilder(len);
 
         for (int x=0; x<len; )
         {
            aChar = theString[x++];
            if (aChar == '\\')
            {
               aChar = theString[x++];
               if(aChar == 'u') 
               {
                  // Read the xxxx
                  int value=0;
                  for (int qq=0; qq<4; qq++)
                  {
                     aChar = theString[x++];
                     switch (aChar)
                     {
                        case '0': case '1': case '2': case '3': case '4':
                        case '5': case '6': case '7': case '8': case '9':
                           value = (value << 4) + aChar - '0';
                           break;
                        case 'a': case 'b': case 'c':
                        case 'd': case 'e': case 'f':
                           value = (value << 4) + 10 + aChar - 'a';
                           break;
                        case 'A': case 'B': case 'C':
                        case 'D': case 'E': case 'F':
                           value = (value << 4) + 10 + aChar - 'A';
                           break;
                        default:
                           throw new Exception();
                     }
                  }
                  outBuffer.Append((char)value);
               }
               else
                  {
                  if (aChar == 't') aChar = '\t';
                  else if (aChar == 'r') aChar = '\r';
                  else if (aChar == 'n') aChar = '\n';
                  else if (aChar == 'f') aChar = '\f';
                  outBuffer.Append(aChar);
               }
            }
            else outBuffer.Append(aChar);
         }
         return outBuffer.ToString();
      }

      private String saveConvert (String theString)
      {
         char aChar;
         int len = theString.Length;
         StringBuilder outBuffer = new StringBuilder(len*2);
 
         for(int x=0; x<len; )
         {
            aChar = theString[x++];
            switch(aChar)
            {
               case '\\':
                outBuffer.Append('\\'); outBuffer.Append('\\');	break;
               case '\t':
                outBuffer.Append('\\'); outBuffer.Append('t');	break;
               case '\n':
                outBuffer.Append('\\'); outBuffer.Append('n');	break;
               case '\r':
                outBuffer.Append('\\'); outBuffer.Append('r');	break;
               case '\f':
                outBuffer.Append('\\'); outBuffer.Append('f');	break;
               default:
               if ((aChar < 20) || (aChar > 127))
               {                  
                  outBuffer.Append('\\');
                  outBuffer.Append('u');
                  outBuffer.Append(toHex((aChar >> 12) & 0xF));
                  outBuffer.Append(toHex((aChar >>  8) & 0xF));
                  outBuffer.Append(toHex((aChar >>  4) & 0xF));
                  outBuffer.Append(toHex( aChar        & 0xF));
               }
               else
               {
                  if (specialSaveChars.IndexOf(aChar) != -1)
                     outBuffer.Append('\\');
                  outBuffer.Append(aChar);
               }
               break;
            }
         }         
         return outBuffer.ToString();
      }

      /// <summary>
      /// Same as store, but every exception is swallowed and the caller gets no sign of a failed
      /// write.
      /// </summary>
      public void save(StreamWriter writer, String header)
      {
         try
         {
            store(writer, header);
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Writes an optional '#' header and a '#' line with the current short date, then one
      /// key=value line per entry in unsorted Hashtable order. Every key and value must be a String
      /// or the casts throw. The writer is flushed but left open.
      /// </summary>
      public void store(StreamWriter awriter, String header)
      {
         if (header != null)
            writeln(awriter, "#" + header);
         writeln(awriter, "#" + DateTime.Now.ToLocalTime().ToShortDateString());
         foreach (String item in Keys)
         {
            String key = (String)item;
            String val = (String)this[key];
            key = saveConvert(key);
            val = saveConvert(val);
            writeln(awriter, key + "=" + val);
         }
         awriter.Flush();
      }
 

      private static void writeln(StreamWriter bw, String s)
      {
         bw.WriteLine(s);
      }

      /// <summary>
      /// Any of these ends a key, so whitespace alone can separate key from value.
      /// </summary>
      public static String keyValueSeparators = "=: \t\r\n\f";
      public static String strictKeyValueSeparators="=:";
      public static String specialSaveChars = "=: \t\r\n\f#!";
      public static String whiteSpaceChars= " \t\r\n\f";
 
      /// <summary>
      /// A missing key or a non-string value counts as absent and is looked up down the defaults
      /// chain; the result is null if no table has it.
      /// </summary>
      public String getProperty(String key)
      {
         Object oval = this[key];
         String sval = (oval is String) ? (String)oval : null;
         return ((sval == null) && (defaults != null)) ? defaults.getProperty(key) : sval;
      }

      /// <summary>
      /// An empty string also yields defaultValue, unlike the one-argument form.
      /// </summary>
      public String getProperty(String key, String defaultValue)
      {
         String val = getProperty(key);
         return (val == null || val == String.Empty) ? defaultValue : val;
      }
 
      /// <summary>
      /// Returns the keys of a new merged Hashtable, so each name appears once and later changes to
      /// the tables do not show in it.
      /// </summary>
      public  System.Collections.ICollection propertyNames()
      {
         Hashtable h = new Hashtable();
         enumerate(h);
         return h.Keys;
      }

      /// <summary>
      /// The deepest defaults are copied first so that nearer tables overwrite them.
      /// </summary>
      private void enumerate(Hashtable h)
      {
         if (defaults != null)
         {
            defaults.enumerate(h);
         }
         
         foreach (String key in Keys)
            h[key] = this[key];
      }

      private static char[] hexDigit = 
         {'0', '1', '2', '3', '4', '5', '6', '7',
		 '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

      /// <summary>
      /// Only the low four bits are used; 11 gives 'B'.
      /// </summary>
      private static char toHex(int nibble)
      {
         int qq= nibble & 0xF;
         return hexDigit[qq];
      }
   }
}
