/*
 * Formats and parses numbers as text: rounding, two- and four-digit uppercase hex, hex parsing
 * with 32-bit wraparound, and left padding.
 */
using System;

namespace drarono.data
{
	/// <summary>
	/// Summary description for Formatter.
	/// </summary>
	public class Formatter
	{
		public Formatter()
		{
		}

		public static string format(float val, int prec)
		{
			return Math.Round(val,prec).ToString();
		}

		public static string toHex2(int val)
		{
			// Only the low eight bits are used, so 0x1AB gives "AB".
			return new System.Text.StringBuilder().Append(hexDigits[((val & 0xF0) >> 4)]).Append(hexDigits[val & 0x0F]).ToString();
		}
		
		public static int fromHex(string value)
		{
		    value = value.ToUpper();

			// A leading "0x" or "0X" is stripped after uppercasing, provided the string is longer
			// than two characters.
			if((value.Length > 2) && (value[1] == 'X'))
				value = value.Substring(2);

			long scale = 1;
			long sum = 0;
			// Digits are read from the rightmost one. After eight digits the masked scale becomes
			// 0, so only the last eight digits count.
			for(int x = value.Length, i = 0; i < x; i++, scale = (scale * 16) & 0xFFFFFFFF)
			{
				sum += (scale * fromHex(value[x-i-1]));

				sum &= 0xFFFFFFFF;
			}

			// Unsigned 32-bit results are mapped to two's complement, so "FFFFFFFF" gives
			// 4294967295 − 4294967296 = −1.
			if(sum > Int32.MaxValue)
				sum -= ((long) Int32.MaxValue + 1) - Int32.MinValue;
			return (int)sum;
		}

		public static readonly char[] hexDigits = new char[]{'0','1','2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'};

		public static int fromHex(char digit)
		{
			if((digit >= '0') && (digit <= '9'))
				return digit - '0';
			else if((digit >= 'A') && (digit <= 'F'))
				return digit - 'A' + 10;

			// Any character outside 0–9 and A–F counts as 0.
			return 0;
		}

		public static string pad(int val,int digits)
		{
			return doPad(val,digits,' ');
		}

		public static string padZero(int val,int digits)
		{
			return doPad(val,digits,'0');
		}

		public static string doPad(int val,int digits,char padVal)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(Convert.ToString(val));
			if(sb.Length < digits)
			{
				// Pad characters go in front until the length reaches digits; longer strings are
				// left unchanged.
				for(int x = (digits - sb.Length),i = 0; i < x; i++)
					sb.Insert(0,padVal);
			}
			return sb.ToString();
		}

		static public string toHex4(int val)
		{
			// Uses the low 16 bits, with the high byte first.
			return toHex2((val & 0xFF00) >> 8) + toHex2(val & 0xFF);
		}
	}
}
