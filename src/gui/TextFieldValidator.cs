using System;
using System.Globalization;
using System.Windows.Forms;

namespace drarono.gui
{
	/// <summary>
	/// Keeps a text box's value valid: on focus loss and on Enter the text is put back inside
	/// the range, and text that is not a number goes back to the last good value.
	/// </summary>
	public abstract class TextFieldValidator
	{
		protected TextBox field;
		private float lastGood;

		protected TextFieldValidator(TextBox _field, float initial)
		{
			field = _field;
			lastGood = initial;
		}

		/// <summary>The nearest valid value to val.</summary>
		protected abstract float correct(float val);

		protected virtual string format(float val)
		{
			// By default only whole numbers are shown; FloatRangeValidator overrides this to keep
			// decimals.
			return Convert.ToString((int)Math.Round(val), CultureInfo.InvariantCulture);
		}

		protected float validate()
		{
			float val;
			// The invariant culture makes '.' the decimal mark whatever the locale. Text that does
			// not parse keeps the last good value, and the box is rewritten either way.
			if (float.TryParse(field.Text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out val))
				lastGood = correct(val);
			field.Text = format(lastGood);
			return lastGood;
		}

		public void focusGained(object sender, EventArgs e)
		{
			field.SelectAll();
		}

		public void focusLost(object sender, EventArgs e)
		{
			validate();
		}

		public void actionPerformed(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				validate();
				e.Handled = true;
			}
		}

		public int ValueInt
		{
			// Reading validates, so the box text is rewritten as well.
			get { return (int)Math.Round(validate()); }
			set
			{
				lastGood = correct(value);
				field.Text = format(lastGood);
			}
		}
	}

	public class IntRangeValidator : TextFieldValidator
	{
		private int min;
		private int max;

		/// <summary>
		/// Starts at 0 pulled into range; for example, 10..20 starts at 10 and -5..-1 starts at -1.
		/// </summary>
		public IntRangeValidator(TextBox _field, int _min, int _max) : base(_field, Math.Max(_min, Math.Min(0, _max)))
		{
			min = _min;
			max = _max;
		}

		protected override float correct(float val)
		{
			return Math.Max(min, Math.Min(max, (float)Math.Round(val)));
		}
	}

	/// <summary>A vehicle speed in mph, as one ECU byte holds it.</summary>
	public class SpeedValidator : IntRangeValidator
	{
		public SpeedValidator(TextBox _field) : base(_field, 0, 255) {}
	}

	public class FloatRangeValidator : TextFieldValidator
	{
		private float min;
		private float max;

		public FloatRangeValidator(TextBox _field, float _min, float _max) : base(_field, _min)
		{
			min = _min;
			max = _max;
		}

		protected override float correct(float val)
		{
			return Math.Max(min, Math.Min(max, val));
		}

		protected override string format(float val)
		{
			return Convert.ToString(val, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>An RPM the ECU keeps in one byte of 32 rpm steps, above OffsetRPM.</summary>
	public class RPM32Validator : TextFieldValidator
	{
		private int offsetRPM = 0;

		public RPM32Validator(TextBox _field) : base(_field, 0) {}

		public int OffsetRPM
		{
			// Setting the offset does not correct the value already shown.
			set { offsetRPM = value; }
		}

		protected override float correct(float val)
		{
			// Snaps to the nearest 32 rpm step above the offset, kept to 0..255 steps. For
			// example, offset 500 and input 1000 give round(15.625) = 16 steps, so 1012.
			float steps = (float)Math.Round((val - offsetRPM) / 32f);
			return offsetRPM + Math.Max(0, Math.Min(255, steps)) * 32;
		}
	}
}
