using System;
using System.IO;

namespace drarono.data
{
	/// <summary>Properties kept in a file: loaded from its path when made, saved back on every put.</summary>
	public class PersistedCaseProps : Properties
	{
		private string path;

		public PersistedCaseProps(string _path)
		{
			path = _path;
			if (File.Exists(path))
				load(new StreamReader(path));
		}

		public void put(string key, string val)
		{
			setProperty(key, val);
			// Each put rewrites the whole file with every property, so a missing file is created
			// on the first put.
			StreamWriter sw = new StreamWriter(path, false);
			store(sw, "DSMLink");
			sw.Close();
		}
	}
}
