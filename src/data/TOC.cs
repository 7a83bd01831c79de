/*
 * Holds an ECU id and the ordered names of the values that ECU reports. It supports lookup by
 * name, merging in another name list, and stripping names that contain a parenthesised part.
 */
using System;
using System.Collections;
using System.Text;

namespace drarono.data
{

	/**
	   Stores the names of the values reported by an Ecu, in the order
	   in which they are reported.
	*/
	public class TOC {

		/** Unique ID of this particular Ecu */
		private int ecuid;
		/** The Enumeration of the parameters */
		private String[] vals;



		public TOC( int _ecuid, String[] _vals )
		{
			ecuid = _ecuid;
			vals = _vals;
		}



		public TOC( TOC _srcTOC )
		{
			ecuid = _srcTOC.getECUID();
			vals = _srcTOC.getValsCopy();
		}




		/**
		 * N.B. - INDEX started at 1!
		 */
		public int indexOf( String name )
		{
			// Positions start at 1, so the first name gives 1. The result -1 means the name is
			// absent or there are no names at all.
			if ( vals == null )
				return -1;

			for ( int i = 0; i < vals.Length; i++ ) if ( vals[i].Equals( name ) ) return i + 1;
			return -1;
		}



		/// <summary>
		/// Keeps existing names in order and appends only names not already present. For example,
		/// {A,B} merged with {B,C} gives {A,B,C}. The array is replaced only when something was
		/// added.
		/// </summary>
		public void merge( TOC newTOC )
		{
			ArrayList tocVect = new ArrayList();
			for ( int i = 0; i < vals.Length; i++ )
			{
				tocVect.Add( vals[i] );
			}

			for ( int j = 0; j < newTOC.vals.Length; j++ )
			{
				if ( !tocVect.Contains( newTOC.vals[j] ) )
				{
					tocVect.Add( newTOC.vals[j] );
				}
			}

			if ( tocVect.Count != vals.Length )
			{
				vals = new String[tocVect.Count];//reset
				vals = (String[])tocVect.ToArray(typeof(String));
			}		
		}



		public void setValueAt( int indx, String name )
		{
			vals[indx] = name;
		}





		public TOC getTOCCopy()
		{
			return new TOC(this);
		}



		public String[] getValsCopy()
		{
			String[] _vals = new String[vals.Length];
			Array.Copy( vals, 0, _vals, 0, vals.Length );
			return _vals;
		}



		public ArrayList getValsVector()
		{
			ArrayList tocVect = new ArrayList();
			for ( int i = 0; i < vals.Length; i++ ) tocVect.Add( vals[i] );
			return tocVect;
		}



		public String[] getVals()
		{
			// Returns the internal array itself, so changes made through it alter this TOC.
			// getValsCopy gives an independent array.
			return vals;
		}



		public void stripToAlias()
		{
			if ( vals == null || vals.Length == 0 ) return;
			for ( int i = 0; i < vals.Length; i++ )
			{
				vals[i] = stripToAlias( vals[i] );
			}
		}



		public static String stripToAlias( String val )
		{
			// Keeps the text before the first '(', so "abc(def)" becomes "abc". Names without '('
			// come back unchanged.
			int pos = val.IndexOf( "(" );
			if ( pos != -1 ) val = val.Substring( 0, pos );
			return val;
		}



		public void stripToReal()
		{
			if ( vals == null || vals.Length == 0 ) return;
			for ( int i = 0; i < vals.Length; i++ )
			{
				vals[i] = stripToReal( vals[i] );
			}
		}



		public static String stripToReal( String val )
		{
			int pos = val.IndexOf( "(" );
			// Takes what lies between the first '(' and the final character. For "abc(def)", pos
			// is 3, and the substring of 3 characters starting at 4 gives "def".
			if ( pos != -1 ) val = val.Substring( pos + 1, val.Length - 2 - pos );
			return val;
		}



		public bool isAlias( int index )
		{
			return vals[index].IndexOf( "(" ) != -1;
		}



		public int getECUID()
		{
			return ecuid;
		}






		/**
		 * @return String representation.
		 */
		public String toString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( "TOC ecuid=" );
			sb.Append( Convert.ToString( ecuid ) );
			sb.Append( " cnt=" );
			sb.Append( Convert.ToString( vals.Length ) );
			sb.Append( " vals={" );
			for ( int i = 0; i < vals.Length; i++ )
			{
				if ( i > 0 ) sb.Append( ", " );
				sb.Append( vals[i] );
			}
			sb.Append( "}" );
			return sb.ToString();
		}



	} // class
} // namespace
