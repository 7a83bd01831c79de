/*
 * Integer counterpart of the float property description. It carries a display name, stored
 * property key, integer range, default and units. It lays out a label, a range-validated text box
 * and an optional units label in one panel row, and it writes the box text back to CalcProps in
 * persistValues.
 */
using System;
using System.Windows.Forms;
using drarono.gui;

/// <summary> Help class that describes a Calculation instance of User properties.
/// 
/// </summary>
namespace drarono.data
{
	
	
	public class IntPropertyDesc:PropertyDesc
	{
		public virtual System.String DisplayName
		{
			get
			{
				return displayName;
			}
			
			set
			{
				displayName = value;
			}
			
		}
		public virtual System.String PropName
		{
			get
			{
				return propName;
			}
			
			set
			{
				propName = value;
			}
			
		}
		/// <summary>
		/// Re-read from CalcProps on each access, with DefaultValue passed along with PropName.
		/// </summary>
		public virtual int PropValue
		{
			get
			{
				return data.CalcProps.getIntProperty(PropName, DefaultValue);
			}
			
		}
		public virtual int MaxLength
		{
			get
			{
				return maxPropLength;
			}
			
			set
			{
				maxPropLength = value;
			}
			
		}
		public virtual System.String Units
		{
			get
			{
				return units;
			}
			
			set
			{
				units = value;
			}
			
		}
		public virtual System.String UnitsPropName
		{
			get
			{
				return unitsPropName;
			}
			
			set
			{
				unitsPropName = value;
			}
			
		}
        public virtual System.Int32 MaxValue
        {
            get
            {
                return maxValue;
            }

            set
            {
                maxValue = value;
            }

        }
        public virtual System.Int32 MinValue
        {
            get
            {
                return minValue;
            }

            set
            {
                minValue = value;
            }

        }
        public virtual System.Int32 DefaultValue
        {
            get
            {
                return defaultValue;
            }

            set
            {
                defaultValue = value;
            }

        }
		public virtual System.String UnitsPropDefault
		{
			get
			{
				return unitsPropDefault;
			}
			
			set
			{
				unitsPropDefault = value;
			}
			
		}



		internal System.String displayName;
		internal System.String propName;
		internal int maxPropLength = 5;
		internal System.String units = null;
		internal System.String unitsPropName = null;
		internal System.Int32 minValue;
        internal System.Int32 maxValue;
		internal System.Int32 defaultValue;
		internal System.String unitsPropDefault = null;

		private System.Windows.Forms.Label nameLabel;
		/// <summary>
		/// Created together with the object, so the text box exists before initialize. Calling
		/// persistValues earlier stores its empty text.
		/// </summary>
		private System.Windows.Forms.TextBox textField = new System.Windows.Forms.TextBox();
		private System.Windows.Forms.Label unitsLabel;

		private IntRangeValidator validator;

		public System.Windows.Forms.Panel panel;



		/// <summary>
		/// Bounds default to the full Int32 range and the default value to Int32.MaxValue.
		/// initialize clamps whatever PropValue gives into the bounds.
		/// </summary>
		public IntPropertyDesc( System.String _displayName, System.String _propName ):base()
		{
			minValue = Int32.MinValue;
			maxValue = Int32.MaxValue;
			defaultValue = Int32.MaxValue;
			DisplayName = _displayName;
			PropName = _propName;
		}



		/// <summary>
		/// Row y goes at top 5 + 30*y, with the panel resized to 30*(y+1) high. The units label
		/// starts at x 180, five pixels past the end of the 50-wide text box at 125.
		/// </summary>
		public virtual void  initialize(System.Windows.Forms.Panel panel, int y)
		{
			panel.Height = 30 * (y + 1);
			panel.Width = 245;
			panel.Left = 0;
			panel.Top = 0;

			nameLabel = new System.Windows.Forms.Label();
			nameLabel.Text = DisplayName;

			panel.Controls.Add(nameLabel);
			nameLabel.Top = panel.Top + 5 + 30 * y;
			nameLabel.Left = panel.Left + 5;
			nameLabel.Height = 20;
			nameLabel.Width = 120;

			// The validator is bound to the text box's focus and key events with the range as it
			// stands now.
			IntRangeValidator validator = new IntRangeValidator(textField, MinValue, MaxValue);
			textField.GotFocus += new System.EventHandler(validator.focusGained);
			textField.LostFocus += new System.EventHandler(validator.focusLost);
			textField.KeyPress += new System.Windows.Forms.KeyPressEventHandler(validator.actionPerformed);
			int val = PropValue;
			// Clamp for display: with range 1..10 and a stored 0, the box shows 1.
			if ( val < MinValue ) val = MinValue;
			if ( val > MaxValue ) val = MaxValue;

			textField.Text = Convert.ToString( val );
			panel.Controls.Add(textField);
			textField.Top = panel.Top + 5 + 30 * y;
			textField.Left = panel.Left + 125;
			textField.Width = 50;
			textField.Height = 20;

			System.String uVal = null;
			// Fixed Units win over the units property, which is read only when Units is null. No
			// label is made when both are null.
			if ( Units != null ) uVal = Units;
			if ( uVal == null && UnitsPropName != null ) uVal = data.CalcProps.getProperty( UnitsPropName, UnitsPropDefault );
			if ( uVal != null )
			{
				unitsLabel = new System.Windows.Forms.Label();
				unitsLabel.Text = uVal;
				panel.Controls.Add( unitsLabel );
				unitsLabel.Width = 70;
				unitsLabel.Height = 20;
				unitsLabel.Left = panel.Left + 180;
				unitsLabel.Top = panel.Top + 5 + 30 * y;
			}
		} // initialize



		public virtual void  setPropValue(System.String value, bool retainLocally)
		{
			data.CalcProps.SetProperty(PropName, value, retainLocally);
		}



		public virtual void  persistValues(bool retainLocally)
		{
			// Stores the text exactly as typed, through the overridable setPropValue.
			setPropValue(textField.Text, retainLocally);
		}



	} // class
} // namespace
